/*
 * Partial view model part holding the displayed post and an observable collection of its comments.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using FbGroups;

namespace GroupsForWp7.ViewModels
{
	public partial class PostViewModel : INotifyPropertyChanged
	{
		// Post
		public FbPost Post { get; set; }

		public ObservableCollection<FbPost> Comments { get; set; }
	}
}
