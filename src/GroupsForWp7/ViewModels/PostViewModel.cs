using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using FbGroups;

namespace GroupsForWp7.ViewModels
{
	public class PostViewModel : INotifyPropertyChanged
	{
		public PostViewModel(string id, string title, Dispatcher dispatcher)
		{
			// Set
			Comments = new ObservableCollection<FbPost>();

			// Set dispatcher so we can fire the property changed event on the right thread
			Dispatcher = dispatcher;

			Id = id;

			// Set title (not needed anymore)
			Title = title;

			// Set is busy
			IsPostLoading = true;

		}

		//
		// Events
		//
		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(String propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (null != handler)
			{
				// PropertyChanged is always raised through the dispatcher, so callers on any
				// thread can notify safely.
				Dispatcher.BeginInvoke(() =>
					handler(this, new PropertyChangedEventArgs(propertyName)));
			}
		}

		//
		// Properties
		//
		public Dispatcher Dispatcher { get; private set; }

		public string Id { get; set; }

		public string Title { get; set; }

		// Post
		public FbPost Post { get; set; }

		public ObservableCollection<FbPost> Comments { get; set; }

		// For the ads
		public bool ShowAds
		{
			get
			{
				return App.IsTrial;
			}
		}

		public bool IsPostLoading { get; set; }

		public void SetPostLoading(bool loading)
		{
			IsPostLoading = loading;

			// Update
			NotifyPropertyChanged("IsPostLoading");
		}

		public void Load()
		{
			// Set loading
			IsPostLoading = true;

			// Update
			NotifyPropertyChanged("IsPostLoading");

			// Request me info
			Fb.Shared.Get(
				Id,
				ae =>
				{
					var d = ae.GetResultObject();

					// This runs on the request callback thread.
					FbPost post = FbPost.FromData(d);

					// Put that there
					this.Post = post;

					// The ObservableCollection is bound to the UI, so it is changed only on the
					// dispatcher thread.
					Dispatcher.BeginInvoke(() =>
					{
						// Clear out the old copy
						Comments.Clear();

						// Move new one over
						foreach (var item in this.Post.Comments.Comments)
						{
							var p = item;
							Comments.Add(p);
						}
					});

					// Update
					NotifyPropertyChanged("Comments");

					// Update
					NotifyPropertyChanged("Post");

					// Set loading
					IsPostLoading = false;

					// Update
					NotifyPropertyChanged("IsPostLoading");
				},
				null
				);
		}
	}
}
