/*
 * Loads a single post and then its comments for the post page. Load fetches the post by Id,
 * expands it and shows it as the one item in Posts. Only after that does it call LoadComments,
 * which fetches the comments edge, sorts the comments by creation time and replaces Comments. Both
 * loading flags start true, and each is cleared when its request answers. Because the flags are
 * plain properties, each change is announced by hand through NotifyPropertyChanged, which posts to
 * the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FbGroups;
using System.Collections.ObjectModel;
using Facebook;
using Telerik.Windows.Data;
using System.Windows.Threading;

namespace GroupsForWp7.ViewModels
{
    public partial class PostViewModel : INotifyPropertyChanged
    {
        public PostViewModel(string id, string title, Dispatcher dispatcher)
        {
            Id = id;
            Title = title;
			this.Dispatcher = dispatcher;
            isFirstLoad = true;
            // Posts holds at most the one loaded post; it is kept as a collection so the page can
            // bind it like a list.
            Posts = new ObservableCollection<FbPost>();
            Comments = new ObservableCollection<FbPost>();
            // Both flags start true so the page shows loading until Load's requests answer.
            IsPostLoading = true;
            IsCommentsLoading = true;
        }

        public bool ShowAds
        {
            get
            {
                return App.IsTrial;
            }
        }

		public Dispatcher Dispatcher { get; private set; }
        public String Id { get; set; }
        public String Title { get; set; }
        public bool HasUpdates { get; set; }
        public bool HasMoreComments { get; set; }

        bool isFirstLoad;

        public ObservableCollection<FbPost> Posts { get; set; }

        /// <summary>
        /// Every read builds a new view over Comments, sorted by CreatedTime ascending and with
        /// grouping by Date defined but switched off.
        /// </summary>
        public RadDataBoundListBoxCollectionView CommentsSource
        {
            get
            {
                var group = new GroupDescriptorCollection();
                var descriptor = new PropertyGroupDescriptor();
                descriptor.PropertyPath = "Date";
                descriptor.StringComparison = StringComparison.OrdinalIgnoreCase;
                descriptor.SortDirection = ListSortDirection.Ascending;
                group.Add(descriptor);
                var sorts = new SortDescriptorCollection();
                var sort = new SortDescriptor();
                sort.PropertyPath = "CreatedTime";
                sort.SortDirection = ListSortDirection.Ascending;
                sort.StringComparison = StringComparison.OrdinalIgnoreCase;
                sorts.Add(sort);
                var collection = new RadDataBoundListBoxCollectionView(Comments) { GroupDescriptors = group, SortDescriptors = sorts, IsGrouped = false, DeferRefresh = false };
                return collection;
            }
        } 

        public void Load()
        {
            this.IsPostLoading = true;
            this.IsCommentsLoading = true;
            Fb.Shared.Get(Id, ae =>
                {
                    var res = ae.GetResultData() as IDictionary<string, object>;
                    var post = FbPost.FromData(res);
                    post.Expand();
                    this.Post = post;
                    Dispatcher.BeginInvoke(() =>
                        {
                            this.Posts.Clear();
                            this.Posts.Add(post);
                        });
                    this.IsPostLoading = false;
                    // HasUpdates turns true when the post has at least one like.
                    if (post.Likes.Count > 0)
                    {
                        this.HasUpdates = true;
                        NotifyPropertyChanged("HasUpdates");
                    }
                    // Chained here so the comments request starts only after the post has
                    // answered.
                    this.LoadComments();
                    NotifyPropertyChanged("IsPostLoading");
                });
        }

        private void LoadComments()
        {
            Fb.Shared.Get(Id + "/comments", ae =>
                {                    
                    var res = ae.GetResultData() as IDictionary<string, object>;
                    // "paging" and its keys are each optional: the first page has no previous link,
                    // and a post without comments has no paging.
                    var paging = res.GetValue<IDictionary<string, object>>("paging");
                    string cursor = null;
                    string previous = null;
                    if (paging != null)
                    {
                        // The cursors object is turned into a string only to test for its
                        // presence; any non-empty value clears HasMoreComments.
                        cursor = Convert.ToString(paging.GetValue<object>("cursors"));
                        previous = paging.GetString("previous");
                    }
                    if (!String.IsNullOrEmpty(cursor))
                    {
                        HasMoreComments = false;
                        NotifyPropertyChanged("HasMoreComments");
                    }
                    var data = res["data"] as List<object>;
                    var comments = new List<FbPost>();
                    foreach (var item in data)
                    {
                        comments.Add(FbPost.FromData(item as IDictionary<string, object>));
                    }
                    // Sorts oldest first. Nullable.Compare puts comments without a CreatedTime
                    // ahead of all dated ones.
                    comments.Sort((a,b)=> Nullable.Compare(a.CreatedTime, b.CreatedTime));
                    Dispatcher.BeginInvoke(() =>
                        {
                            // Every load replaces the comments, so each shows once.
                            this.Comments.Clear();
                            foreach (var item in comments)
                            {
                                this.Comments.Add(item);
                            }
                        });
                    // isFirstLoad stays true only until the first comments answer arrives.
                    isFirstLoad = false;
                    IsCommentsLoading = false;
                    NotifyPropertyChanged("IsCommentsLoading");
                    // Queued after the replacement above, so listeners see the new comments by the
                    // time this notification arrives.
                    NotifyPropertyChanged("Comments");

					// More than 12 comments, for example 13, raises PropertyChanged with the name
					// ScrollListViewToEnd, which the view can listen for; 12 or fewer raise
					// nothing.
					if (comments.Count > 12)
					{
						NotifyPropertyChanged("ScrollListViewToEnd");
					}
                });
        }

		public event Action<string> ScrollListViewToIndex;
			

        // Loading property
        public bool IsPostLoading { get; set; }
        public bool IsCommentsLoading { get; set; }
        public void ChangePostLoading(bool loading)
        {
            this.IsPostLoading = loading;
            NotifyPropertyChanged("IsPostLoading");
        }
        /// <summary>
        /// Sets both flags before a like or comment is posted, without raising PropertyChanged. The
        /// Load started when the request returns announces IsPostLoading and IsCommentsLoading once
        /// they clear.
        /// </summary>
        public void SetPostLoading(bool loading)
        {
            IsCommentsLoading = loading;
            IsPostLoading = loading;
          
        }
        public void ChangeCommentsLoading(bool loading)
        {
            this.IsCommentsLoading = loading;
            NotifyPropertyChanged("IsCommentsLoading");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                // Posted to the dispatcher because callers run inside request callbacks. The
                // handler is copied first so a later unsubscribe cannot null it between the check
                // and the call.
                Dispatcher.BeginInvoke(() => handler(this, new PropertyChangedEventArgs(propertyName)));
            }
        }
    }
}
