/*
 * Shows a single post and its comments. On load it reads the post id and an optional title from
 * the query string, binds a PostViewModel and starts its Load. Taps on a post's picture or text
 * open its Link in the phone browser. The Like and Comment buttons send a Graph API POST to the
 * post's likes or comments edge and reload the page's data once the call returns.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using GroupsForWp7.ViewModels;
using Telerik.Windows.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;
using FbGroups;

namespace GroupsForWp7
{
    public partial class Post : PhoneApplicationPage
    {
        PostViewModel viewModel;
        public Post()
        {
            InitializeComponent();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Without an id there is nothing to load, so the page falls back to the groups list.
            if (!NavigationContext.QueryString.ContainsKey("id"))
            {
                NavigationService.Navigate(new Uri("/Groups.xaml", UriKind.Relative));
                return;
            }
            string id = NavigationContext.QueryString["id"];
            string title = "FB GROUPS";
            if (NavigationContext.QueryString.ContainsKey("title"))
            {
                title = NavigationContext.QueryString["title"];
            }
            viewModel = new PostViewModel(id, title, Dispatcher);
            this.DataContext = viewModel;
            viewModel.Load();
        }

        private void listComments_DataRequested(object sender, EventArgs e)
        {

        }

		private void FbPost_Picture_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
		{
			Image image = sender as Image;
			FbPost post = image.Tag as FbPost;
			handleItemTap(post);
			// Marks the tap handled so it does not also reach the elements that contain the image.
			e.Handled = true;
		}

		private void handleItemTap(FbPost post)
		{
			try
			{
				// Any exception here, such as the Uri constructor throwing on a null or malformed
				// Link, is swallowed, so the tap does nothing.
				new WebBrowserTask() { Uri = new Uri(post.Link) }.Show();
			}
			catch
			{

			}
		}

		private void FbPost_TextBlock_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
		{
			TextBlock textBlock = sender as TextBlock;
			FbPost post = textBlock.Tag as FbPost;
			handleItemTap(post);
			e.Handled = true;
		}

		private void appBarRefresh_Click(object sender, EventArgs e)
		{
			this.viewModel.Load();
		}

		private void ApplicationBarIconButton_Click(object sender, EventArgs e)
		{

		}

		private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
		{

		}

		private void appBarLike_Click(object sender, EventArgs e)
		{	
			this.viewModel.SetPostLoading(true);
			// Liking needs no parameters. The reload runs on any result other than an OAuth
			// failure, error or not.
			GroupsForWp7.Fb.Shared.Post(viewModel.Id + "/likes", null, fh =>
			{
				this.viewModel.Load();				
			});	
			
		}

		private void appBarComment_Click(object sender, EventArgs e)
		{
			var panel = new RadDockPanel();			
			var tb = new TextBox { Height = 160, TextWrapping = TextWrapping.Wrap, AcceptsReturn = true, Width = 440 };
			panel.Children.Add(tb);
			RadMessageBox.Show("Post Comment", MessageBoxButtons.OKCancel,
				panel, null, false, true, HorizontalAlignment.Stretch, VerticalAlignment.Top, ae =>
				{
					// Only OK posts the text typed in the box; Cancel closes without a request.
					if (ae.Result == DialogResult.OK)
					{
						var parameters = new Dictionary<string,object>();
						parameters.Add("message", tb.Text);
						this.viewModel.SetPostLoading(true);
						GroupsForWp7.Fb.Shared.Post(viewModel.Id + "/comments", parameters, fh =>
						{
							this.viewModel.Load();
						});
					}
				});			
		}  
	}
}
