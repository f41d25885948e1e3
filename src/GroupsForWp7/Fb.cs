/*
 * Holds the app-wide access token and its expiry in one shared instance, and wraps asynchronous
 * Graph API GET and POST calls around them. Each call builds a new client with the current token
 * and attaches a completion handler that checks for an OAuth failure first. Such a failure raises
 * AuthRequired and the caller's handler does not run, while any other result, error or not, goes
 * to the caller. Utility loads and saves the token and expiry, and the login page sets them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using Facebook;
using ServiceStack.Text;
using GroupsForWp7.ViewModels;

namespace GroupsForWp7
{
    public class Fb
    {
        public static Fb Shared { get; set; }

        static Fb()
        {
            // Created once when the class is first touched, so every page and view model shares
            // the same token.
            Shared = new Fb();
        }
        
        private String accessToken = String.Empty;

        public String AccessToken
        {
            get { return accessToken; }
            set { accessToken = value; }
        }

        private DateTime accessTokenExpires = DateTime.MinValue;

        public DateTime AccessTokenExpires
        {
            get { return accessTokenExpires; }
            set { accessTokenExpires = value; }
        }

        public event Action AuthRequired;

        public Fb()
        {

        }

        public bool IsAuthOk()
        {
            // Both checks must pass. The defaults, an empty token and DateTime.MinValue, make a
            // fresh instance report false until a token with a future expiry is set.
            return !String.IsNullOrEmpty(AccessToken) && AccessTokenExpires > DateTime.Now;
        }

        public void Get(String path, Action<FacebookApiEventArgs> handler, IDictionary<String, Object> parameters = null)
        {
            FacebookClient client = new FacebookClient(AccessToken);
            EventHandler<FacebookApiEventArgs> completed = delegate(object s, FacebookApiEventArgs e)
            {
                if (e.Error != null && e.Error.Message.Contains("OAuthException"))
                {
                    this.AuthRequired();
                    return;
                }
                handler(e);
            };
            client.GetCompleted += completed;            
            client.GetAsync(path, parameters, AccessToken);
        }

        public void Post(String path, IDictionary<String, Object> parameters, Action<FacebookApiEventArgs> handler)
        {
            FacebookClient client = new FacebookClient(AccessToken);           
            EventHandler<FacebookApiEventArgs> completed = delegate(object s, FacebookApiEventArgs e)
            {
                if (e.Error != null && e.Error.Message.Contains("OAuthException"))
                {
                    this.AuthRequired();                      
                    return;
                }
                handler(e);
            };
            client.PostCompleted += completed;
            client.PostAsync(path, parameters);

        }
    }

    public class FbAuthException : Exception
    {
        public FbAuthException()
        {

        }
    }

    public class FbObj : Dictionary<String, Object>
    {
        public FbObj()
        {

        }
    }
}
