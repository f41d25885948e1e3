/*
 * Feeds the groups list page. LoadGroups shows any cached groups at once, then asks the Graph API
 * for the user's groups. It replaces the list with the answer, sorted by bookmark order, and
 * writes that back to the cache. Changes to the bound collection and every PropertyChanged go
 * through the UI dispatcher, since the request finishes in a callback. IsLoading and its
 * notification are set by hand once the request has answered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FbGroups;
using Facebook;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace GroupsForWp7.ViewModels
{
    public class GroupsViewModel : INotifyPropertyChanged
    {
        public GroupsViewModel(Dispatcher dispatcher)
        {
            this.Dispatcher = dispatcher;
            // IsLoading begins true and is cleared once the online fetch has answered.
            this.IsLoading = true;
            this.Groups = new ObservableCollection<FbGroup>();
        }

        public Dispatcher Dispatcher { get; private set; }
        public bool IsLoading { get; set; }        

        public bool ShowAds
        {
            get
            {
                return App.IsTrial;
            }
        }

        public ObservableCollection<FbGroup> Groups { get; set; }

        public string AppVersion
        {            
            get
            {
                var asm = System.Reflection.Assembly.GetExecutingAssembly();
                var assemblyFullName = asm.FullName;
                // gets something like : Version=1.5.0.0
                string version = assemblyFullName.Split('=')[1];
                // so we drop out the second half of the array
                version = version.Split(',')[0];
                return version;
            }
        }

        public void LoadGroups()
        {
            // load any cached feeds first
            var cachedGroups = Utility.Shared.UseCaching ? Utility.LoadCached<List<FbGroup>>("megroups") : null;
            if (cachedGroups != null)
            {
                // Sorts ascending by BookmarkOrder, so orders 3, -1, 1 become -1, 1, 3; the online
                // result below is sorted the same way.
                cachedGroups.Sort((a, b) => a.BookmarkOrder.CompareTo(b.BookmarkOrder));
                Dispatcher.BeginInvoke(() =>
                    {
                        this.Groups.Clear();
                        foreach (var item in cachedGroups)
                        {
                            this.Groups.Add(item);
                        }
                    });
            }            
            // The online result replaces the cached list; an error or a result without "data"
            // keeps the cached list.
            Fb.Shared.Get("me/groups", ae =>
            {
                var res = ae.Error == null ? ae.GetResultData() as IDictionary<string, object> : null;

                var data = res != null ? res.GetValue<List<object>>("data") : null;
                if (data == null)
                {
                    this.IsLoading = false;
                    NotifyPropertyChanged("IsLoading");
                    return;
                }
                var groups = new List<FbGroup>();
                foreach (var item in data)
                {
                    groups.Add(FbGroup.FromData(item as IDictionary<string, object>));
                }
                groups.Sort((a, b) => a.BookmarkOrder.CompareTo(b.BookmarkOrder));
                // Clear and the Adds run inside one dispatcher call, so the page never shows a mix
                // of cached and fresh groups.
                Dispatcher.BeginInvoke(() =>
                    {
                        this.Groups.Clear();
                        foreach (var grp in groups)
                        {
                            this.Groups.Add(grp);
                        }
                    });

                // cache the results                
                // The fresh list overwrites the cache only when UseCaching is true.
                if (Utility.Shared.UseCaching)
                {
                    Utility.SaveCache<List<FbGroup>>("megroups", groups);
                }

                // IsLoading is cleared on both the success path and the no-data path, so the
                // indicator stops whether or not data came back.
                this.IsLoading = false;
                NotifyPropertyChanged("IsLoading");
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                // Raised through the dispatcher so bound controls receive the change on the UI
                // thread, even when the property is set from the request callback.
                Dispatcher.BeginInvoke(() => handler(this, new PropertyChangedEventArgs(propertyName)));                
            }
        }
    }
}
