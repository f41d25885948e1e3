// Stand-in for Telerik's phone controls (Telerik.Windows.Controls, Telerik.Windows.Data) and the ad SDK
// (Microsoft.Advertising, Microsoft.Advertising.Mobile.UI), as far as the app uses them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone;

namespace Telerik.Windows.Controls
{
    public enum MessageBoxButtons { OK, OKCancel }
    public enum DialogResult { OK, Cancel }

    public class MessageBoxClosedEventArgs : EventArgs
    {
        public DialogResult Result { get; internal set; }
    }

    public class RadDockPanel : Panel { }

    public class ListBoxItemTapEventArgs : EventArgs
    {
        public FrameworkElement Item { get; internal set; }
    }

    public class RadDataBoundListBox : ListBox
    {
        public event EventHandler<ListBoxItemTapEventArgs> ItemTap;
        public event EventHandler DataRequested;

        internal override void TapItem(object item, FrameworkElement container)
        {
            if (ItemTap != null) ItemTap(this, new ListBoxItemTapEventArgs { Item = container });
        }
    }

    // Opens a dialog on the console: "type TEXT" fills its TextBox, then ok or cancel closes it.
    public static class RadMessageBox
    {
        /// <summary>
        /// The checkBoxContent, isCheckBoxChecked, vibrate and alignment arguments are ignored in
        /// this stub, unlike Telerik's RadMessageBox, which shows the check box, vibrates and
        /// places the box by them.
        /// </summary>
        public static void Show(object title, MessageBoxButtons buttons, object content, object checkBoxContent, bool isCheckBoxChecked,
            bool vibrate, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, Action<MessageBoxClosedEventArgs> closedHandler)
        {
            var panel = content as Panel;
            var textBox = panel == null ? null : panel.Children.OfType<TextBox>().FirstOrDefault();
            ConsolePhone.Dialog = new ConsoleDialog(() => title + (textBox == null ? "" : " [" + textBox.Text + "]") + " (type TEXT, ok, cancel)", (command, argument) =>
            {
                if (command == "type" && textBox != null) textBox.Text = argument;
                if (command != "ok" && command != "cancel") return false;
                closedHandler(new MessageBoxClosedEventArgs { Result = command == "ok" ? DialogResult.OK : DialogResult.Cancel });
                return true;
            });
        }
    }
}

namespace Telerik.Windows.Data
{
    public class PropertyGroupDescriptor
    {
        public string PropertyPath { get; set; }
        public StringComparison StringComparison { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    public class SortDescriptor
    {
        public string PropertyPath { get; set; }
        public StringComparison StringComparison { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    public class GroupDescriptorCollection : List<PropertyGroupDescriptor> { }
    public class SortDescriptorCollection : List<SortDescriptor> { }

    public class RadDataBoundListBoxCollectionView
    {
        /// <summary>
        /// The source is dropped and the descriptors below do nothing here, unlike Telerik's
        /// collection view, which groups and sorts the source by them.
        /// </summary>
        public RadDataBoundListBoxCollectionView(IEnumerable source) { }

        public GroupDescriptorCollection GroupDescriptors { get; set; }
        public SortDescriptorCollection SortDescriptors { get; set; }
        public bool IsGrouped { get; set; }
        public bool DeferRefresh { get; set; }
    }
}

namespace Microsoft.Advertising
{
    public class AdErrorEventArgs : EventArgs { }
}

namespace Microsoft.Advertising.Mobile.UI
{
    // Shows as [ad] on the console; it fetches nothing.
    public class AdControl : FrameworkElement
    {
        public string ApplicationId { get; set; }
        public string AdUnitId { get; set; }
        public event EventHandler<AdErrorEventArgs> ErrorOccurred;
    }
}
