using System;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Net;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using FusionComponent;

namespace AmazingAlex
{
	public partial class App : Application
	{
		/// <summary>
		/// Set true by Launching and Activated, false by Deactivated and Closing; nothing in the app
		/// reads it.
		/// </summary>
		public Boolean m_activated;
		/// <summary>
		/// Engine instance shared with MainPage through its fusionMain property; it is null before
		/// Launching and after Closing.
		/// </summary>
		public FusionMain m_fusionMain;

		public PhoneApplicationFrame RootFrame { get; private set; }

		// Js code to open Input
		private void MyOpenInput(String init)
		{
			// FusionMain may raise its events off the UI thread, so the page call is marshalled
			// onto the frame's dispatcher; if the frame holds no MainPage by then, the request is
			// dropped.
			RootFrame.Dispatcher.BeginInvoke(() =>
			{
				// Call the code from the MainPage
				if (RootFrame != null && RootFrame.Content != null)
				{
					MainPage mainPage = RootFrame.Content as MainPage;
					if (mainPage != null)
					{
						mainPage.fusionMain_OpenInput(init);
					}
				}
			});
		}

		// Js code to close Input
		private void MyCloseInput()
		{
			RootFrame.Dispatcher.BeginInvoke(() =>
			{
				// Call the code from the MainPage
				if (RootFrame != null && RootFrame.Content != null)
				{
					MainPage mainPage = RootFrame.Content as MainPage;
					if (mainPage != null)
					{
						mainPage.fusionMain_CloseInput();
					}
				}
			});
		}

		// Js code to Email
		private void MySendEmail(String recipient, String subject, String body)
		{
			// Marshalled like the input requests because EmailComposeTask.Show must run on the UI
			// thread.
			RootFrame.Dispatcher.BeginInvoke(() =>
			{
				// Call the code from the MainPage
				if (RootFrame != null && RootFrame.Content != null)
				{
					MainPage mainPage = RootFrame.Content as MainPage;
					if (mainPage != null)
					{
						mainPage.fusionMain_SendEmail(recipient, subject, body);
					}
				}
			});
		}

		/// <summary>
		/// Constructor for the main application
		/// </summary>
		public App()
		{
			// Global handler for uncaught exceptions. 
			UnhandledException += Application_UnhandledException;

			// Standard XAML initialization
			InitializeComponent();

			// Phone-specific initialization
			InitializePhoneApplication();

			// Prevent the screen from turning off by disabling the application's idle detection.
			// The application will continue to run and consume battery power when the user is not using the phone.
			PhoneApplicationService.Current.ApplicationIdleDetectionMode = IdleDetectionMode.Disabled;
		}

		//---------------------------------------------------------------------------------------------------------------------

		private void Application_Launching(object sender, LaunchingEventArgs e)
		{
			// Launching can run before any page is loaded, so the engine is created here and
			// DrawingSurfaceBackground_Loaded finds it ready.
			m_activated = true;

			// Reset or pass new reference of FusionMain to FusionLib
			if (m_fusionMain == null)
			{
				// Handlers are attached only once, on the new instance, so requests are never
				// forwarded twice.
				m_fusionMain = new FusionMain();
				m_fusionMain.OpenInput += MyOpenInput;
				m_fusionMain.CloseInput += MyCloseInput;
				m_fusionMain.SendEmail += MySendEmail;
			}

			// Call the code from the MainPage
			if (RootFrame != null && RootFrame.Content != null)
			{
				MainPage mainPage = RootFrame.Content as MainPage;
				if (mainPage != null)
				{
					mainPage.Launching();
				}
			}
		}

		// Code to execute when the application is activated (brought to foreground)
		// This code will not execute when the application is first launched
		private void Application_Activated(object sender, ActivatedEventArgs e)
		{
			m_activated = true;

			// Reset or pass new reference of FusionMain to FusionLib
			if (!(e.IsApplicationInstancePreserved))
			{
				// A tombstoned process comes back with the instance fields reset, so a new engine
				// and its handlers are needed; if the instance was preserved, the old engine is
				// kept.
				m_fusionMain = new FusionMain();
				m_fusionMain.OpenInput += MyOpenInput;
				m_fusionMain.CloseInput += MyCloseInput;
				m_fusionMain.SendEmail += MySendEmail;
			}

			// Call the code from the MainPage
			if (RootFrame != null && RootFrame.Content != null)
			{
				MainPage mainPage = RootFrame.Content as MainPage;
				if (mainPage != null)
				{
					mainPage.Activate();
				}
			}
		}
		
		// Code to execute when the application is deactivated (sent to background)
		// This code will not execute when the application is closing
		private void Application_Deactivated(object sender, DeactivatedEventArgs e)
		{
			m_activated = false;

			// Call the code from the MainPage
			if (RootFrame != null && RootFrame.Content != null)
			{
				MainPage mainPage = RootFrame.Content as MainPage;
				if (mainPage != null)
				{
					mainPage.Deactivate();
				}
			}
		}
		
		// Code to execute when the application is closing (eg, user hit Back)
		// This code will not execute when the application is deactivated
		private void Application_Closing(object sender, ClosingEventArgs e)
		{
			// Close currently running application
			m_activated = false;

			// Call the code from the MainPage
			if (RootFrame != null && RootFrame.Content != null)
			{
				MainPage mainPage = RootFrame.Content as MainPage;
				if (mainPage != null)
				{
					mainPage.Closing();
				}
			}

			// Release all assets and game engine
			if (m_fusionMain != null)
			{
				// Disposed only after the page has detached the drawing surface in Closing, so the
				// surface never renders with a disposed engine.
				m_fusionMain.Dispose();
				m_fusionMain = null;
			}
		}

		// Code to execute if a navigation fails
		private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
		{
			if (Debugger.IsAttached)
			{
				// A navigation has failed; break into the debugger
				Debugger.Break();
			}
		}

		/// <summary>Code to execute on unhandled exceptions</summary>
		/// <param name="sender">The sender</param>
		/// <param name="e">The <see cref="ApplicationUnhandledExceptionEventArgs"/> instance containing the event data.</param>
		private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
		{
			if (Debugger.IsAttached)
			{
				// An unhandled exception has occurred; break into the debugger
				Debugger.Break();
			}
		}

		#region Phone application initialization

		// Avoid double-initialization
		private Boolean phoneApplicationInitialized = false;

		/// <summary>
		/// Called once from the constructor; the flag guards against a second frame being created.
		/// </summary>
		private void InitializePhoneApplication()
		{
			if (phoneApplicationInitialized)
				return;

			// Create the frame but don't set it as RootVisual yet; this allows the splash
			// screen to remain active until the application is ready to render.
			RootFrame = new PhoneApplicationFrame();
			RootFrame.Obscured += RootFrame_Obscured;
			RootFrame.Unobscured += RootFrame_Unobscured;
			// The frame becomes the RootVisual only after the first navigation, which keeps the
			// splash screen up until then.
			RootFrame.Navigated += CompleteInitializePhoneApplication;

			// Handle navigation failures
			RootFrame.NavigationFailed += RootFrame_NavigationFailed;

			// Handle reset requests for clearing the backstack
			RootFrame.Navigated += CheckForResetNavigation;
			RootFrame.Navigated += RootFrame_Navigated;

			// Set before the first navigation so an aalex: launch URI is mapped to MainPage and
			// not treated as a page path.
			RootFrame.UriMapper = new AssociationUriMapper();

			// Ensure we don't initialize again
			phoneApplicationInitialized = true;
		}

		/// <summary>
		/// This runs after the mapper, and e.Uri is the URI before mapping, so the aalex: link is
		/// still readable here.
		/// </summary>
		void RootFrame_Navigated(object sender, NavigationEventArgs e)
		{
			// Call the code from the MainPage
			if (RootFrame != null && RootFrame.Content != null)
			{
				MainPage mainPage = RootFrame.Content as MainPage;

				// Request from other apps including the browser
				// New Request
				if (e.NavigationMode == NavigationMode.New || e.IsNavigationInitiator)
				{
					// Extract URI if exists
					String downloadUri = HttpUtility.UrlDecode(e.Uri.ToString());
					// Searched after URL decoding because the link arrives percent-encoded inside
					// the launch query string.
					if (downloadUri.Contains("aalex:"))
					{
						// Extract content directly from the URI
						int begin = downloadUri.IndexOf("aalex:");
						// Drops everything before the scheme; for example
						// "/Protocol?encodedLaunchUri=aalex:x" becomes "aalex:x".
						downloadUri = downloadUri.Substring(begin);

						// If the content is not yet a MainPage, the link is ignored.
						if (mainPage != null)
						{
							mainPage.GotUri(downloadUri);
						}
					}
				}
			}
		}

		void RootFrame_Unobscured(object sender, EventArgs e)
		{
			// Call the code from the MainPage
			if (RootFrame != null && RootFrame.Content != null)
			{
				MainPage mainPage = RootFrame.Content as MainPage;
				if (mainPage != null)
				{
					mainPage.Unobscured();
				}
			}
		}

		void RootFrame_Obscured(object sender, ObscuredEventArgs e)
		{
			// Call the code from the MainPage
			if (RootFrame != null && RootFrame.Content != null)
			{
				MainPage mainPage = RootFrame.Content as MainPage;
				if (mainPage != null)
				{
					mainPage.Obscured();
				}
			}
		}

		// Do not add any additional code to this method
		private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
		{
			// Set the root visual to allow the application to render
			if (RootVisual != RootFrame)
			{
				RootVisual = RootFrame;
			}

			// Remove this handler since it is no longer needed
			RootFrame.Navigated -= CompleteInitializePhoneApplication;
		}
		
		// Do not add any additional code to this method
		private void CheckForResetNavigation(object sender, NavigationEventArgs e)
		{
			// If the app has received a 'reset' navigation, then we need to check
			// on the next navigation to see if the page stack should be reset
			if (e.NavigationMode == NavigationMode.Reset)
			{
				// Attached for just one navigation; the handler removes itself when it runs.
				RootFrame.Navigated += ClearBackStackAfterReset;
			}
		}

		// Do not add any additional code to this method
		private void ClearBackStackAfterReset(object sender, NavigationEventArgs e)
		{
			// Unregister the event so it doesn't get called again
			RootFrame.Navigated -= ClearBackStackAfterReset;

			// Only a fresh navigation after a reset clears the back stack; a resumed page keeps
			// it.
			if (e.NavigationMode != NavigationMode.New)
				return;

			// Clear the page stack
			while (RootFrame.RemoveBackEntry() != null)
			{
				// Do nothing
			}
		}
		
		#endregion
	}
}
