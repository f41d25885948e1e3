/*
 * Login page state exposing a single loading flag; each change raises PropertyChanged through the
 * given dispatcher so bindings update on the UI thread.
 */
using System.ComponentModel;
using System.Windows.Threading;

namespace GroupsForWp7.ViewModels
{
	public class LoginViewModel : INotifyPropertyChanged
	{
		public LoginViewModel(Dispatcher dispatcher)
		{
			IsPageLoading = true;
			this.Dispatcher = dispatcher;

			// Update
			NotifyPropertyChanged("IsPageLoading");
		}

		public void ChangePageLoading(bool loading)
		{
			// Change state
			IsPageLoading = loading;

			// Notify
			NotifyPropertyChanged("IsPageLoading");
		}

		//
		// Events
		//
		public event PropertyChangedEventHandler PropertyChanged;

		//
		// Properties
		//
		public Dispatcher Dispatcher { get; set; }
		public bool IsPageLoading { get; set; }
		void NotifyPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (null != handler)
			{
				// The handler is copied first and then invoked later through BeginInvoke, so
				// listeners see the change asynchronously.
				Dispatcher.BeginInvoke(() =>
					handler(this, new PropertyChangedEventArgs(propertyName)));
			}
		}
	}
}
