/*
 * Drives the page that lists the user's groups and holds a settings pivot item. On load it checks
 * the login, picks the pivot item from the query string, starts loading groups through
 * GroupsViewModel, restores the caching checkbox and may show a one-time upgrade prompt. Selecting
 * a group opens the group page with its id and encoded name. The buttons clear local storage, log
 * out through the wbLogout browser control or open the marketplace. Both ways out of wbLogout end
 * on the login page.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using GroupsForWp7.ViewModels;
using System.IO.IsolatedStorage;
using System.Windows.Navigation;

namespace GroupsForWp7
{
    public partial class Groups : PhoneApplicationPage
    {
        GroupsViewModel viewModel;

        public Groups()
        {
            InitializeComponent();

            viewModel = new GroupsViewModel(Dispatcher);
            this.DataContext = viewModel;
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = viewModel;

            // When the check fails, removing this page's back entry once the login page is shown
            // keeps the user from returning to this page with no valid login.
            if (!Utility.Shared.CheckFbAuth(NavigationService))
            {
                NavigationService.Navigated += RemoveBackEntry;
                return;
            }

            // With no page parameter the pivot keeps its current item. "settings" in any letter
            // case selects index 1, and any other value selects index 0.
            if (NavigationContext.QueryString.ContainsKey("page"))
            {
                string page = NavigationContext.QueryString["page"];
                if (page.Equals("settings", StringComparison.OrdinalIgnoreCase))
                {
                    pivotPage.SelectedIndex = 1;
                }
                else
                {
                    pivotPage.SelectedIndex = 0;
                }
            }


            viewModel.LoadGroups();
            InitSettings();

            // should we show the notification?
            bool showReminder = true;
            IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;
            // A missing key means the reminder has never been shown.
            if (appSettings.Contains("shown_upgrade_reminder"))
            {
                bool shown = (bool)appSettings["shown_upgrade_reminder"];
                if (shown)
                {
                    showReminder = false;
                }
            }

            // remind user they can upgrade to pro after 2 hours of trial
            DateTime curTime = DateTime.UtcNow;
            // A first launch three hours ago gives an elapsed time of three hours, which passes
            // the two-hour check. If the difference is null, the lifted comparison is false and no
            // reminder appears.
            TimeSpan? timeElapsed = curTime - App.FirstLaunch;
            if (timeElapsed > TimeSpan.FromHours(2))
            {

                if (showReminder && App.IsTrial)
                {
                    if (MessageBox.Show("Thanks for trying the app out!  This is a one time friendly reminder that you can support the developer and remove ads by upgrading to pro!  This will help ensure you get new versions with more features in the future!  Would you like to go to the marketplace to upgrade now?", "Upgrade to Pro?", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            App.VisitMarketUpgrade();
                        });
                    }

                    // The flag is saved whichever button the user pressed, so the prompt appears
                    // at most once while these settings are kept.
                    appSettings["shown_upgrade_reminder"] = true;
                    appSettings.Save();
                }
            }
        }

        private void RemoveBackEntry(object sender, NavigationEventArgs e)
        {
            // Unsubscribing first means the back entry is removed only once, not on every later
            // navigation.
            NavigationService.Navigated -= RemoveBackEntry;
            NavigationService.RemoveBackEntry();
        }

        private void listGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var group = listGroups.SelectedValue as FbGroups.FbGroup;
            if (group == null)
            {
                return;
            }

            // Clearing the selection lets the same group be chosen again. The SelectionChanged
            // this raises finds no selected group and returns at the null check.
            listGroups.SelectedItem = null;
            // The group name is URL-encoded so characters such as & or spaces stay inside the
            // title parameter. For example, "A & B" is sent as "A+%26+B".
            NavigationService.Navigate(new Uri("/Group.xaml?id=" + group.Id + "&title=" + System.Net.HttpUtility.UrlEncode(group.Name), UriKind.Relative));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to Logout and Clear Cache?", "Logout?", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
                // The token is emptied and its expiry set to DateTime.MinValue before SaveSettings
                // is called.
                Fb.Shared.AccessToken = string.Empty;
                Fb.Shared.AccessTokenExpires = DateTime.MinValue;
                Utility.Shared.SaveSettings();

                // GetFileNames with no pattern lists only the files in the store's root. A file
                // that cannot be deleted is skipped, so the rest are still removed.
                foreach (string fileName in myIsolatedStorage.GetFileNames())
                {
                    try
                    {
                        myIsolatedStorage.DeleteFile(fileName);
                    }
                    catch
                    {

                    }
                }

                // Logging out continues in wbLogout_Navigated or wbLogout_NavigationFailed, and
                // both of them end on the login page.
                wbLogout.Navigate(new Uri("http://www.facebook.com/logout.php"));
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to Clear Cache?", "Clear Cache?", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();

                // This runs the same root-file deletion as logout, but the access token is kept.
                foreach (string fileName in myIsolatedStorage.GetFileNames())
                {
                    try
                    {
                        myIsolatedStorage.DeleteFile(fileName);
                    }
                    catch
                    {

                    }
                }

                // reload stuff
                viewModel.LoadGroups();
            }
        }

        private void AdControlTopPhotos_ErrorOccurred(object sender, Microsoft.Advertising.AdErrorEventArgs e)
        {
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                App.VisitMarketUpgrade();
            });
        }

        private void InitSettings()
        {
            IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;
            // Caching defaults to on when the setting has never been saved.
            if (appSettings.Contains("use_caching"))
            {
                chkCaching.IsChecked = (bool)appSettings["use_caching"];
            }
            else
            {
                chkCaching.IsChecked = true;
            }
        }
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;
            // IsChecked is a nullable bool, and comparing it with true stores false for both
            // unchecked and indeterminate.
            appSettings["use_caching"] = chkCaching.IsChecked == true;
            appSettings.Save();
        }

        private void wbLogout_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Even when the logout page cannot be loaded, the user is sent to the login page. The
            // local token and files were already cleared in Button_Click.
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Login.xaml", UriKind.Relative));
            });
        }

        private void wbLogout_Navigated(object sender, NavigationEventArgs e)
        {
            try
            {
                // The form is submitted by script only when the loaded page contains the text
                // logout_form, and in that case the token is cleared again.
                if (wbLogout.SaveToString().Contains("logout_form"))
                {
                    wbLogout.InvokeScript("eval", new String[] { "document.forms['logout_form'].submit();" });

                    Fb.Shared.AccessToken = string.Empty;
                    Fb.Shared.AccessTokenExpires = DateTime.MinValue;
                }
            }
            catch
            {

            }

            // Whether the form was found or reading and scripting the page failed, the page moves
            // on to the login page.
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Login.xaml", UriKind.Relative));
            });
        }
    }
}
