using System;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace GroupsForWp7
{
	public partial class App : Application
	{
		public PhoneApplicationFrame RootFrame { get; private set; }

		public static bool IsTrial { get; private set; }

		private bool phoneApplicationInitialized = false;

		public App()
		{
			// Global handler for uncaught exceptions. 
			UnhandledException += Application_UnhandledException;

			// Standard Silverlight initialization
			InitializeComponent();

			// Phone-specific initialization
			InitializePhoneApplication();

			// Show graphics profiling information while debugging.
			if (Debugger.IsAttached)
			{
				// Hide the current frame rate counters.
				Application.Current.Host.Settings.EnableFrameRateCounter = false;

				// Disable the application idle detection by setting the UserIdleDetectionMode property of the
				// application's PhoneApplicationService object to Disabled.
				// Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
				// and consume battery power when the user is not using the phone.
				PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
			}
		}

		// Code to execute when the application is launching (eg, from Start)
		// This code will not execute when the application is reactivated
		private void Application_Launching(object sender, LaunchingEventArgs e)
		{
			// The trial state is read again on both launch and activation, so IsTrial is set
			// before any page reads it.
			DetermineIsTrial();
		}

		// Code to execute when the application is activated (brought to foreground)
		// This code will not execute when the application is first launched
		private void Application_Activated(object sender, ActivatedEventArgs e)
		{
			DetermineIsTrial();
		}

		// Code to execute when the application is deactivated (sent to background)
		// This code will not execute when the application is closing
		private void Application_Deactivated(object sender, DeactivatedEventArgs e)
		{

		}

		// Code to execute when the application is closing (eg, user hit Back)
		// This code will not execute when the application is deactivated
		private void Application_Closing(object sender, ClosingEventArgs e)
		{ }

		// Code to execute if a navigation fails
		private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
		{
			if (Debugger.IsAttached)
			{
				// A navigation has failed; break into the debugger
				Debugger.Break();
			}
		}

		// Code to execute on Unhandled Exceptions
		private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
		{
			// Handle the auth exception
			if (e.ExceptionObject.GetType() == typeof(FbAuthException))
			{
				// Only the exact FbAuthException type is handled this way. Subclasses and other
				// exceptions stay unhandled.
				e.Handled = true;

				// Go to login, login will handle nav
				RootFrame.Navigate(
					new Uri("/Login.xaml", UriKind.Relative));
			}

			if (Debugger.IsAttached)
			{
				// An unhandled exception has occurred; break into the debugger
				Debugger.Break();
			}
		}

		#region Phone application initialization

		private void InitializePhoneApplication()
		{
			// The guard stops a second frame and duplicate handlers from being set up.
			if (phoneApplicationInitialized)
				return;

			// Create the frame but don't set it as RootVisual yet; this allows the splash
			// screen to remain active until the application is ready to render.
			RootFrame = new TransitionFrame();

			var background = new ImageBrush {ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("Background.png", UriKind.Relative))};

			RootFrame.Background = background;

			// RootVisual is set only after the first navigation, so the splash screen stays until
			// a page is ready.
			RootFrame.Navigated += CompleteInitializePhoneApplication;

			// Handle navigation failures
			RootFrame.NavigationFailed += RootFrame_NavigationFailed;

			phoneApplicationInitialized = true;
		}

		private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
		{
			// Set the root visual to allow the application to render
			if (RootVisual != RootFrame)
				RootVisual = RootFrame;

			// Remove this handler since it is no longer needed
			RootFrame.Navigated -= CompleteInitializePhoneApplication;

			//Setup Auth required
			Fb.Shared.AuthRequired += () =>
			{
				// The refused token counts as expired, so Login shows the dialog instead of going
				// back. AuthRequired may be raised off the UI thread, so navigation is marshalled
				// through the dispatcher.
				Fb.Shared.AccessTokenExpires = DateTime.MinValue;
				RootFrame.Dispatcher.BeginInvoke(
					() =>
					RootFrame.Navigate(
						new Uri("/Login.xaml", UriKind.Relative)));
			};



			// The first launch time is stored in UTC and kept in settings, so it survives
			// restarts.
			IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

			// Restore data
			if (settings.Contains("first_launch_time") && settings["first_launch_time"] != null)
			{
				FirstLaunch = (DateTime)settings["first_launch_time"];
			}
			else
			{
				// This is the first launch

				// Save now as first launch
				settings["first_launch_time"] = DateTime.UtcNow;

				// Save
				settings.Save();

				// Set
				FirstLaunch = DateTime.UtcNow;
			}
		}

		/// <summary>
		/// Creates a fresh LicenseInformation each call and overwrites the static IsTrial.
		/// </summary>
		private void DetermineIsTrial()
		{
			var l = new Microsoft.Phone.Marketplace.LicenseInformation();
			IsTrial = l.IsTrial();
		}

		public static DateTime? FirstLaunch { get; private set; }

		public static void VisitMarketUpgrade()
		{
			// Launch the purchase experience
			var marketplaceDetailTask = new Microsoft.Phone.Tasks.MarketplaceDetailTask
				{ ContentType = Microsoft.Phone.Tasks.MarketplaceContentType.Applications, ContentIdentifier = ApplicationId };

			marketplaceDetailTask.Show();
		}

		#endregion
		public const string ApplicationId = "YOUR_APPLICATION_ID";
	}
}
