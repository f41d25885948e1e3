/*
 * Keeps the shared settings and cache helpers. Creating the shared instance restores the saved
 * token and expiry into Fb.Shared, SaveSettings writes them back, and CheckFbAuth sends the user
 * to the login page with the current address when they are not valid. SaveCache and LoadCached
 * store any value as JSON in a per-id file in isolated storage, and UseCaching tells the view
 * models whether to use them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.IO.IsolatedStorage;
using System.IO;
using System.Net;
using ServiceStack.Text;

namespace GroupsForWp7
{
    public class Utility
    {
        public static Utility Shared { get; set; }

        static Utility()
        {
            Shared = new Utility();
        }

        public Utility()
        {
            // Runs when Shared is first used, so the stored login is in Fb.Shared before any page
            // calls CheckFbAuth.
            LoadSettings();
        }

        public bool CheckFbAuth(NavigationService navService)
        {
            if (!Fb.Shared.IsAuthOk())
            {
                // The encoded current address goes to the login page as its redirect, so the user
                // comes back here after logging in.
                string currentUrl = navService.CurrentSource.ToString();
                // For example, '/Post.xaml?id=5' is encoded so its '?' and '=' stay part of the
                // one redirect value that Login decodes.
                string encUrl = HttpUtility.UrlEncode(currentUrl);
                Uri redirectUri = new Uri("/Login.xaml?redirect=" + encUrl, UriKind.Relative);
                navService.Navigate(redirectUri);
                return false;
            }
            return true;
        }

        public void LoadSettings()
        {
            IsolatedStorageSettings iss = IsolatedStorageSettings.ApplicationSettings;
            if (iss.Contains("login_access_token") && iss["login_access_token"] != null)
            {
                Fb.Shared.AccessToken = iss["login_access_token"].ToString();
            }
            else
            {
                Fb.Shared.AccessToken = String.Empty;
            }
            // A missing or non-DateTime expiry falls back to MinValue, which makes IsAuthOk false
            // and forces a new login.
            if (iss.Contains("login_expires") && iss["login_expires"] != null && iss["login_expires"] is DateTime)
            {
                Fb.Shared.AccessTokenExpires = (DateTime)iss["login_expires"];
            }
            else
            {
                Fb.Shared.AccessTokenExpires = DateTime.MinValue;
            }
        }

        public void SaveSettings()
        {
            IsolatedStorageSettings iss = IsolatedStorageSettings.ApplicationSettings;
            iss["login_access_token"] = Fb.Shared.AccessToken;
            iss["login_expires"] = Fb.Shared.AccessTokenExpires;
            iss.Save();
        }

        public bool UseCaching
        {
            get
            {
				IsolatedStorageSettings iss = IsolatedStorageSettings.ApplicationSettings;
				if (iss.Contains("use_caching"))
				{
					// When the setting is absent, caching is on; a stored value is cast straight
					// to bool.
					return  (bool)iss["use_caching"];
				}
				else
				{
					return true;
				}
            }
        }

        public static void SaveCache<T>(string id, T data)
        {
            try
            {
                IsolatedStorageFile f = IsolatedStorageFile.GetUserStoreForApplication();
                // FileMode.Create replaces any earlier file for the same id, so the cache holds
                // only the latest data.
                using (IsolatedStorageFileStream fs = f.OpenFile(id + ".bin", FileMode.Create, FileAccess.ReadWrite))
                {
                    using (StreamWriter tw = new StreamWriter(fs))
                    {
						JsonSerializer<T> serializer = new JsonSerializer<T>();
						serializer.SerializeToWriter(data, tw);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        public static T LoadCached<T>(string id)
        {
            try
            {
				IsolatedStorageFile f = IsolatedStorageFile.GetUserStoreForApplication();
				if (!f.FileExists(id + ".bin"))
				{
					// A missing file and, through the catch below, an unreadable one both give
					// default(T). That is null for the lists used here, which callers take as no
					// cache.
					return default(T);
				}
				using (IsolatedStorageFileStream fs = f.OpenFile(id + ".bin", FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader tr = new StreamReader(fs))
                    {
						JsonSerializer<T> serializer = new JsonSerializer<T>();
						T result = serializer.DeserializeFromReader(tr);
						return result;
                    }
                }
            }
            catch
            {
                return default(T);
            }
        }
    }
}
