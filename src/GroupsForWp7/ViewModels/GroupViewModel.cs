/*
 * Holds the feed, members and details of one group for binding, and fills them from the cache and
 * the network. Load moves to a thread pool thread, shows any cached feed, then sends three
 * independent requests for the feed, the member list and the group itself. Each callback hands its
 * collection changes to the UI Dispatcher and clears its own loading flag. Property-change events
 * are also raised through the Dispatcher, so callbacks on other threads may call
 * NotifyPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows.Threading;
using Facebook;
using FbGroups;

namespace GroupsForWp7.ViewModels
{
    public class GroupViewModel : INotifyPropertyChanged
    {
        public GroupViewModel(Dispatcher dispatcher, string id, string title)
        {
            Dispatcher = dispatcher;
            Id = id;
            Title = title;

            // All three flags start true, and each is cleared only by the matching callback in
            // Load.
            IsFeedLoading = true;
            IsMembersLoading = true;
            IsInfoLoading = true;

            Feed = new ObservableCollection<FbPost>();
            Members = new ObservableCollection<FbUser>();
        }

        public string Id { get; private set; }
        public Dispatcher Dispatcher { get; private set; }
        public bool IsFeedLoading { get; set; }
        public bool IsMembersLoading { get; set; }
        public bool IsInfoLoading { get; set; }

        public bool ShowAds
        {
            get
            {
                return App.IsTrial;
            }
        }

        public string Title { get; set; }
        public ObservableCollection<FbPost> Feed { get; set; }
        public ObservableCollection<FbUser> Members { get; set; }

        public FbGroup GroupInfo { get; set; }

        public void Load()
        {
            IsFeedLoading = true;
            NotifyPropertyChanged("IsFeedLoading");

            ThreadPool.QueueUserWorkItem((obj) =>
            {
                // load cache first
                var cachedFeed = Utility.Shared.UseCaching ? Utility.LoadCached<List<FbPost>>(Id.Replace("_","AAA")) : null;
                // The cache key is the id with each underscore replaced by AAA, so id 123_456 uses
                // 123AAA456. With caching off or no cached list, nothing is shown before the feed
                // request returns.
                if (cachedFeed != null)
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        Feed.Clear();
                        foreach (var feed in cachedFeed)
                        {
                            Feed.Add(feed);
                        }
                    });
                }

                Fb.Shared.Get(Id + "/feed", (e) =>
                {
                    var items = e.GetResultDataList();
                    var feedItems = new List<FbPost>();
                    foreach (var item in items)
                    {
                        var post = FbGroups.FbPost.FromData(item.GetFbObject());
                        feedItems.Add(post);
                    }

                    // Feed is cleared and refilled on the UI thread, replacing any cached posts
                    // shown earlier.
                    Dispatcher.BeginInvoke(() =>
                    {
                        Feed.Clear();
                        foreach (var feed in feedItems)
                        {
                            Feed.Add(feed);
                        }
                    });

                    // save cache
                    if (Utility.Shared.UseCaching)
                    {
                        Utility.SaveCache<List<FbPost>>(Id.Replace("_", "AAA"), feedItems);
                    }
                    // The flag is cleared once the posts are queued for display, and the change
                    // event itself goes through the Dispatcher.
                    IsFeedLoading = false;
                    NotifyPropertyChanged("IsFeedLoading");
                }, null);

                // Members are cleared before the request, so a repeated Load does not append a
                // second copy of the list.
                Dispatcher.BeginInvoke(() =>
                {
                    Members.Clear();
                });
                Fb.Shared.Get(Id + "/members", (e) =>
                {
                    var items = e.GetResultDataList();
                    foreach (var item in items)
                    {
                        var user = FbUser.FromData(item.GetFbObject());
                        // Each member is added by its own dispatcher call, so the list grows one
                        // user at a time.
                        Dispatcher.BeginInvoke(() =>
                        {
                            Members.Add(user);
                        });
                    }
                    IsMembersLoading = false;
                    NotifyPropertyChanged("IsMembersLoading");
                }, null);

                Fb.Shared.Get(Id, (e) =>
                {
                    // GroupInfo is set before the notifications, so bound readers see the new
                    // value when the GroupInfo change arrives.
                    GroupInfo = FbGroup.FromData(e.GetResultObject());
                    IsInfoLoading = false;
                    NotifyPropertyChanged("IsInfoLoading");
                    NotifyPropertyChanged("GroupInfo");
                }, null);
            });
        }

        /// <summary>
        /// Lets the page set the feed flag directly, with the same dispatched notification.
        /// </summary>
        public void SetFeedLoading(bool loading)
        {
            IsFeedLoading = loading;
            NotifyPropertyChanged("IsFeedLoading");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            // The handler is copied to a local before the null check, and the dispatched call uses
            // that copy, so a handler removed in between is still not null when called.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                });
            }
        }
    }
}
