using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using FbGroups;
using Facebook;
using GroupsForWp7.HelperClasses;
using GroupsForWp7.ViewModels;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Telerik.Windows.Controls;

namespace GroupsForWp7
{
	public partial class Group : PhoneApplicationPage
	{
		private GroupViewModel viewModel;

		// Constructor
		public Group()
		{
			InitializeComponent();
		}

		private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
		{
			// Check for query string
			if (!NavigationContext.QueryString.ContainsKey("id"))
			{
				// No group id, waaaa??	Go back home
				NavigationService.Navigate(
					new Uri("/Groups.xaml", UriKind.Relative));
				return;
			}

			// Parse values
			string title = "FB GROUPS";
			if (NavigationContext.QueryString.ContainsKey("title"))
			{
				title = NavigationContext.QueryString["title"];
			}

			// The id is required and the title is optional, falling back to "FB GROUPS".
			string id = NavigationContext.QueryString["id"];

			// Create
			viewModel = new GroupViewModel(this.Dispatcher, id, title);

			// Set
			this.DataContext = viewModel;

			// Load me up
			viewModel.Load();
		}

		private void appBarPostStatus_Click(object sender, EventArgs e)
		{
			// Create the panel
			var panel = new RadDockPanel();

			// Show the new dialog
			var tb = new TextBox()
			{
				Height = 160,
				TextWrapping = TextWrapping.Wrap,
				AcceptsReturn = true,
				Width = 440
			};

			panel.Children.Add(tb);

			// Show the dialog
			RadMessageBox.Show(
				"Post Status",
				MessageBoxButtons.OKCancel,
				panel,
				null,
				false,
				true,
				HorizontalAlignment.Stretch,
				VerticalAlignment.Top,
				ae =>
				{
					// Only OK posts. Cancel discards the text.
					if (ae.Result == DialogResult.OK)
					{
						// Make post
						var data = new Dictionary<string, object>();

						// Add message
						data.Add("message", tb.Text);

						// Let user know posting
						viewModel.SetFeedLoading(true);

						// Post it to the group feed
						Fb.Shared.Post(viewModel.Id + "/feed", data, fh => { viewModel.Load(); });
					}
				}
				);

			// Runs right after the dialog opens. It puts the caret at the start of the empty box.
			tb.Select(0, 0);
		}

		private void appBarRefresh_Click(object sender, EventArgs e)
		{
			viewModel.Load();
		}

		private void appBarPostPhoto_Click(object sender, EventArgs e)
		{
			// Show task
			var photoChooserTask = new PhotoChooserTask();

			// Callback
			photoChooserTask.Completed += (s, r) =>
			{
				// Check for valid task result
				if (r.TaskResult == TaskResult.OK)
				{
					// The file name and MIME type are fixed, whatever format the chosen photo has.
					var myMedia = new FacebookMediaObject
					{
						FileName = "file.jpg",
						ContentType = "image/jpg"
					};

					// Get the bytes from the image
					myMedia.SetValue(ReadFully(r.ChosenPhoto));
					r.ChosenPhoto.Dispose();

					// Let the user know a post is being created, not in feed yet
					viewModel.SetFeedLoading(true);

					// Post the object
					var data = new Dictionary<string, object> { { "@file.jpg", myMedia } };

					// Hit it on the graph
					Fb.Shared.Post(viewModel.Id + "/feed", data, ae =>
						{
							// Force new feed
							ae.GetResultData();

							// Get the results
							viewModel.Load();
						});


				}
			};

			// Show camera
			photoChooserTask.ShowCamera = true;

			// Show it
			photoChooserTask.Show();
		}

		public static byte[] ReadFully(Stream input)
		{
			// Copies in 16 KB chunks until Read returns 0. The caller owns and disposes input.
			byte[] buffer = new byte[16 * 1024];
			using (MemoryStream ms = new MemoryStream())
			{
				int read;
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					ms.Write(buffer, 0, read);
				}
				return ms.ToArray();
			}
		}

		private void listFeed_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		private void FbPost_Picture_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
		{
			var image = sender as Image;
			var post = image.Tag as FbPost;
			// Setting Handled stops the tap from also triggering the list's ItemTap navigation.
			handleItemTap(post);
			e.Handled = true;
		}

		void handleItemTap(FbPost post)
		{
			try
			{
				// A null or malformed Link throws here, and the exception is swallowed, so the tap
				// does nothing.
				var uri = new Uri(post.Link);
				var webBrowser = new WebBrowserTask { Uri = uri };
				webBrowser.Show();
			}
			catch { }
		}

		private void FbPost_TextBlock_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
		{
			var textBlock = sender as TextBlock;
			var post = textBlock.Tag as FbPost;
			handleItemTap(post);
			e.Handled = true;
		}

		private void listFeed_ItemTap(object sender, ListBoxItemTapEventArgs e)
		{
			var post = e.Item.DataContext as FbPost;

			// Navigation is deferred through the dispatcher so it runs after the tap event
			// finishes.
			this.Dispatcher.BeginInvoke(() =>
			this.NavigationService.Navigate(
				new Uri("/Post.xaml?id=" + post.Id + "&title=" + System.Net.HttpUtility.UrlEncode(viewModel.Title), System.UriKind.Relative)));



			// Clearing the selection lets the same item be tapped again.
			listFeed.SelectedItem = null;
		}
	}
}
