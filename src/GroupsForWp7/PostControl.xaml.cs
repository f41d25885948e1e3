/*
 * Gives the post template the same tap behaviour as the post page. A tap on a picture or text
 * takes the FbPost from the element's Tag, opens its Link in the phone browser and marks the tap
 * handled; any failure to open is ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using FbGroups;
using Telerik.Windows.Controls;
using Microsoft.Phone.Tasks;

namespace GroupsForWp7
{
    public class PostControl : UserControl
    {
        public PostControl()
        {
        }

		private void FbPost_Picture_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
		{
			Image image = sender as Image;
			FbPost post = image.Tag as FbPost;
			handleItemTap(post);
			e.Handled = true;
		}

		private void handleItemTap(FbPost post)
		{
			try
			{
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
    }
}
