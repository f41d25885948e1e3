/*
 * Starts the console phone as a dotnet process with XDG_DATA_HOME set to a temp folder, so every
 * process a Phone starts shares one store and later runs see earlier state. Run and RunAt send a
 * whole script and return the full output, while Start and Send keep one process open and read one
 * screen per command. File, Settings and Last let tests read the store and the last printed
 * screen.
 */
using System.Diagnostics;
using Xunit;

namespace GroupsForWp7.Tests
{
    // Runs the console phone as its own process, on a fresh isolated store, as a user would.
    public class Phone
    {
        public readonly string Store = Directory.CreateTempSubdirectory("phone").FullName;
        /// <summary>
        /// When set, passed as FACEBOOK_GRAPH so the app uses this graph file.
        /// </summary>
        public string Graph;

        ProcessStartInfo StartInfo(string start)
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Phone.dll"));
            // A start page such as "/Post.xaml" is passed as the first argument; null starts at
            // the default page.
            if (start != null) info.ArgumentList.Add(start);
            info.Environment["XDG_DATA_HOME"] = Store;
            if (Graph != null) info.Environment["FACEBOOK_GRAPH"] = Graph;
            return info;
        }

        public string Run(params string[] commands)
        {
            return RunAt(null, commands);
        }

        public string RunAt(string start, params string[] commands)
        {
            using var process = Process.Start(StartInfo(start));
            // Closing stdin after the last command lets the phone run out of input and exit.
            process.StandardInput.Write(string.Join("\n", commands) + (commands.Length > 0 ? "\n" : ""));
            process.StandardInput.Close();
            // Stdout is read asynchronously before waiting, so a full pipe cannot stop the child
            // while the test waits for it.
            var output = process.StandardOutput.ReadToEndAsync();
            if (!process.WaitForExit(60000)) process.Kill();
            // On a nonzero exit code the output becomes the failure message.
            Assert.True(process.ExitCode == 0, output.Result);
            return output.Result;
        }

        // Starts the phone and answers each command with the screen that follows it, up to its bar line.
        public Process Start()
        {
            return Process.Start(StartInfo(null));
        }

        public static string Send(Process process, string command)
        {
            if (command != null) process.StandardInput.WriteLine(command);
            string line, screen = "";
            while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("bar:")) screen += line + "\n";
            return screen;
        }

        public string Login()
        {
            return Run("ok");
        }

        public string File(string name)
        {
            // Searches every subfolder; returns null if the file is missing and throws if more
            // than one file has that name.
            return Directory.GetFiles(Store, name, SearchOption.AllDirectories).SingleOrDefault();
        }

        public string Settings
        {
            // Each setting is a tab-separated line of name, type and value; the file must exist,
            // so a run must have written it first.
            get { return System.IO.File.ReadAllText(File("__ApplicationSettings")); }
            set { System.IO.File.WriteAllText(File("__ApplicationSettings"), value); }
        }

        // The screen after the last command.
        public static string Last(string output)
        {
            // Each screen begins with "== " and its page name, so the text from the last one is
            // the final screen.
            return output.Substring(output.LastIndexOf("== "));
        }
    }
}
