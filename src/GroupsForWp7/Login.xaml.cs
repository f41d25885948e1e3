/*
 * Runs the browser-based OAuth login. The page loads the authorization dialog in an embedded
 * browser and watches every navigation for a token in the address fragment. When one appears, it
 * stores the token with its expiry in Fb.Shared, persists them through Utility, and moves on to
 * the redirect page or the groups list. A redirect passed by Utility.CheckFbAuth arrives
 * URL-encoded in the query string and is decoded before use. An error in the fragment restarts the
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using GroupsForWp7.ViewModels;

namespace GroupsForWp7
{
    public partial class Login : PhoneApplicationPage
    {
        LoginViewModel viewModel;
        /// <summary>
        /// Relative page address to return to after login; it stays empty when no redirect was
        /// passed, which sends the user to /Groups.xaml.
        /// </summary>
        String redirect = String.Empty;

        // Constructor
        public Login()
        {
            InitializeComponent();
            viewModel = new LoginViewModel(Dispatcher);
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = viewModel;
            NavigateLogin();
        }

        private void NavigateLogin()
        {
            // A login that is still valid sends the user back to the previous page when there is
            // one.
            if (Fb.Shared.IsAuthOk() && NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            // Joined by commas into the scope parameter, so all these permissions are requested in
            // a single dialog.
            string[] perms = { "manage_notifications", "photo_upload", "publish_stream", "status_update", "share_item", "video_upload", "create_note", "offline_access", 
                               "read_stream", "friends_groups", "friends_likes", "friends_status", "friends_photos", "friends_checkins", "friends_videos", "friends_about_me", 
                               "friends_birthday", "friends_location", "user_about_me", "user_photos", "user_subscriptions", "user_groups", "user_likes", "user_status", 
                               "user_location", "user_birthday", "user_videos" };
            string appId = "YOUR_FACEBOOK_APP_ID";
            string display = "wap";
            if (this.NavigationContext.QueryString.ContainsKey("redirect"))
            {
                redirect = HttpUtility.UrlDecode(this.NavigationContext.QueryString["redirect"]);
            }
            string allperms = string.Join(",", perms);
            // type=user_agent requests the token in the fragment after '#' of the redirect
            // address, which is where wbLogin_Navigated looks for it.
            var url = string.Format("https://www.facebook.com/dialog/oauth?client_id={0}&redirect_uri={1}&display={2}&type=user_agent&scope={3}",
                                          appId, "http://redirect.example", display.ToLower(), allperms.TrimEnd(','));
            this.wbLogin.Navigate(new Uri(url));
        }

        private void wbLogin_Navigating(object sender, NavigatingEventArgs e)
        {
            this.viewModel.ChangePageLoading(true);
        }

        private void wbLogin_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            this.viewModel.ChangePageLoading(false);
        }

        private void wbLogin_Navigated(object sender, NavigationEventArgs e)
        {
            this.viewModel.ChangePageLoading(false);
            string requestData = string.Empty;
            string uri = e.Uri.ToString();
            if (uri.Contains('#'))
            {
                // Keeps only the part after '#': '...#access_token=abc&expires_in=3600' gives
                // 'access_token=abc&expires_in=3600'.
                requestData = uri.Substring(uri.IndexOf('#')).Trim('#');
            }
            Dictionary<string, string> viewParameters = this.ParseQueryString(requestData);
            if (viewParameters.ContainsKey("access_token"))
            {
                DateTime expire = DateTime.MinValue;
                string token = viewParameters["access_token"];
                // An expires_in of 3600 gives now plus one hour. A value of 0, or no expires_in at
                // all, is treated as never expiring (MaxValue). A value that does not parse leaves
                // MinValue, so IsAuthOk stays false.
                if (viewParameters.ContainsKey("expires_in"))
                {
                    int sec = 0;
                    if (Int32.TryParse(viewParameters["expires_in"], out sec))
                    {
                        if (sec == 0)
                        {
                            expire = DateTime.MaxValue;
                        }
                        else
                        {
                            expire = DateTime.Now.AddSeconds(sec);
                        }
                    }
                }
                else
                {
                    expire = DateTime.MaxValue;
                }
                // The shared token and expiry must be set before SaveSettings, which reads them
                // from Fb.Shared.
                Fb.Shared.AccessToken = token;
                Fb.Shared.AccessTokenExpires = expire;
                Utility.Shared.SaveSettings();
                if (!String.IsNullOrEmpty(redirect))
                {
                    NavigationService.Navigate(new Uri(redirect, UriKind.Relative));
                }
                else
                {
                    NavigationService.Navigate(new Uri("/Groups.xaml", UriKind.Relative));
                }
            }
            if (viewParameters.ContainsKey("error") && !String.IsNullOrEmpty(viewParameters["error"]))
            {
                NavigateLogin();
                System.Windows.MessageBox.Show("Login or Authorization Failed!  Please try again!");
            }
        }

        private Dictionary<string, string> ParseQueryString(string queryString)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (String.IsNullOrEmpty(queryString))
            {
                return result;
            }
            string[] parameters = queryString.Split('&');
            if (parameters != null && parameters.Length > 0)
            {
                foreach (string item in parameters)
                {
                    if (item.Contains('='))
                    {
                        // Splits at the first '=', so 'a=b' gives key 'a' and value 'b'. Items
                        // without '=' are dropped, and for a repeated key the first occurrence
                        // wins.
                        string key = item.Substring(0, item.IndexOf('=')).Trim('=');
                        string val = item.Substring(item.IndexOf('=')).Trim('=');
                        if (!result.ContainsKey(key))
                        {
                            result.Add(key, val);
                        }
                    }
                }
            }
            return result;
        }
    }
}
