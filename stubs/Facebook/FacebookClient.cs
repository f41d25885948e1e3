// Stand-in for the Facebook C# SDK: FacebookClient answers from the graph that FacebookServer holds, on a
// worker thread, through GetCompleted and PostCompleted.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Phone;

namespace Facebook
{
    public class FacebookApiException : Exception
    {
        public FacebookApiException(string message) : base(message) { }
    }

    public class FacebookOAuthException : FacebookApiException
    {
        public FacebookOAuthException(string message) : base(message) { }
    }

    public class FacebookMediaObject
    {
        byte[] value;

        public string FileName { get; set; }
        public string ContentType { get; set; }

        public void SetValue(byte[] value)
        {
            this.value = value;
        }
    }

    public class FacebookApiEventArgs : EventArgs
    {
        readonly object result;

        public FacebookApiEventArgs(Exception error, object result)
        {
            Error = error;
            this.result = result;
        }

        public Exception Error { get; private set; }

        public object GetResultData()
        {
            if (Error != null) throw Error;
            return result;
        }
    }

    public class FacebookClient
    {
        readonly string accessToken;

        public FacebookClient(string accessToken)
        {
            this.accessToken = accessToken;
        }

        public event EventHandler<FacebookApiEventArgs> GetCompleted;
        public event EventHandler<FacebookApiEventArgs> PostCompleted;

        /// <summary>
        /// The userState argument is dropped, so these event arguments carry no user state, unlike
        /// the SDK, whose completed-event arguments return it as UserState.
        /// </summary>
        public void GetAsync(string path, IDictionary<string, object> parameters, object userState)
        {
            Answer("GET", path, parameters);
        }

        public void PostAsync(string path, IDictionary<string, object> parameters)
        {
            Answer("POST", path, parameters);
        }

        void Answer(string method, string path, IDictionary<string, object> parameters)
        {
            // No HTTP request is made. FacebookServer answers in memory on a thread-pool thread.
            ConsolePhone.BeginRequest();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    FacebookApiEventArgs args;
                    try
                    {
                        args = new FacebookApiEventArgs(null, FacebookServer.Request(accessToken, method, path, parameters ?? new Dictionary<string, object>()));
                    }
                    catch (FacebookApiException e)
                    {
                        args = new FacebookApiEventArgs(e, null);
                    }
                    var completed = method == "GET" ? GetCompleted : PostCompleted;
                    if (completed != null) completed(this, args);
                }
                catch (Exception e)
                {
                    ConsolePhone.Fail(e);
                }
                finally
                {
                    ConsolePhone.EndRequest();
                }
            });
        }
    }
}
