/*
 * MainPage hosts the Direct3D drawing surface for the FusionMain engine that App owns, and passes
 * platform events on to it. When the surface loads, the page gives the engine the window size, the
 * pixel resolution, the scale factor and the orientation, then attaches the engine as the
 * surface's content provider and manipulation handler. App forwards lifecycle, obscuring and
 * aalex: URI events to the page's public methods. The engine's requests to open or close a text
 * box or to send an email come back through App's dispatcher into the fusionMain_ methods. Typed
 * text is copied into m_TextInputContent and announced with TextInputChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Windows.Foundation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using FusionComponent;
using Microsoft.Phone.Tasks;

namespace AmazingAlex
{
	public partial class MainPage : PhoneApplicationPage
	{
		private TextBox TextBoxInput;

		// Constructor
		public MainPage()
		{
			InitializeComponent();
		}

		//---------------------------------------------------------------------------------------------------------------------

		public FusionMain fusionMain => (Application.Current as App).m_fusionMain;

		// FusionLib content
		private void DrawingSurfaceBackground_Loaded(object sender, RoutedEventArgs e)
		{
			// Pass a reference of FusionLib to App
			if (fusionMain != null)
			{
				// Set resolution
				fusionMain.WindowBounds = new Windows.Foundation.Size(
					(Single)Application.Current.Host.Content.ActualWidth,
					(Single)Application.Current.Host.Content.ActualHeight
					);
				// ScaleFactor is a percentage, and adding 0.5 before Floor rounds to the nearest
				// pixel. For example, a width of 480 at scale 150 gives floor(720.5) = 720.
				fusionMain.NativeResolution = new Windows.Foundation.Size(
					(Single)Math.Floor(Application.Current.Host.Content.ActualWidth * Application.Current.Host.Content.ScaleFactor / 100.0 + 0.5),
					(Single)Math.Floor(Application.Current.Host.Content.ActualHeight * Application.Current.Host.Content.ScaleFactor / 100.0 + 0.5)
					);
				fusionMain.RenderResolution = fusionMain.NativeResolution;
				fusionMain.m_TextInputContent = "";

				// Set scale factor
				fusionMain.ScaleFactor = Application.Current.Host.Content.ScaleFactor;

				// Set orientation and handler
				MainPage_OrientationChanged(null, new OrientationChangedEventArgs(base.Orientation));
				// The handler has just been called once with the current orientation, so the
				// engine starts with a value before any change event arrives.
				base.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(MainPage_OrientationChanged);
				base.BackKeyPress += new EventHandler<CancelEventArgs>(MainPage_BackKeyPress);

				// Set Direct3D content
				DrawingSurfaceBackground.SetBackgroundContentProvider(fusionMain.CreateContentProvider());
				DrawingSurfaceBackground.SetBackgroundManipulationHandler(fusionMain);

				// Play non-repeating boot music before game
				fusionMain.m_enableMusic = true;
				// m_enableMusic is set true first, so it is cleared only when the user chooses to
				// keep their own music playing.
				if (MediaPlayer.State == MediaState.Playing)
				{
					if (MessageBox.Show("Music is currently playing, do you want to stop it?", "Currently Playing Music", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
					{
						// Stop the music player
						MediaPlayer.Stop();
					}
					else
					{
						fusionMain.m_enableMusic = false;
					}
				}
			}
		}

		//---------------------------------------------------------------------------------------------------------------------

		// Input text from Js
		public void fusionMain_OpenInput(String init)
		{
			// The box is created once per open session; fusionMain_CloseInput removes it and nulls
			// the field, so the next open builds a new one.
			if (TextBoxInput == null)
			{
				// Create TextBox
				TextBoxInput = new TextBox();
				TextBoxInput.Margin = new System.Windows.Thickness(-142, 2096, -143, -1694);
				TextBoxInput.LostFocus += new System.Windows.RoutedEventHandler(TextBoxInput_LostFocus);
				TextBoxInput.GotFocus += new System.Windows.RoutedEventHandler(TextBoxInput_GotFocus);
				TextBoxInput.TextChanged += new System.Windows.Controls.TextChangedEventHandler(TextBoxInput_TextChanged);

				DrawingSurfaceBackground.Children.Add(TextBoxInput);
			}

			TextBoxInput.Text = init;
			// Puts the caret after the initial text with nothing selected.
			TextBoxInput.Select(init.Length, 0);
			TextBoxInput.Visibility = System.Windows.Visibility.Visible;
			TextBoxInput.Focus();
		}

		// Close text from Js
		public void fusionMain_CloseInput()
		{
			if (TextBoxInput != null)
			{
				// Pushes the final text to the engine before the box goes away. The handler reads
				// the field rather than its arguments, so null arguments are fine, but this call
				// must come before the field is nulled or the engine would receive "".
				TextBoxInput_TextChanged(null, null);
				TextBoxInput.Visibility = System.Windows.Visibility.Collapsed;
				DrawingSurfaceBackground.Children.Remove(TextBoxInput);
				TextBoxInput = null;
			}
		}

		//---------------------------------------------------------------------------------------------------------------------

		// Email from Js
		public void fusionMain_SendEmail(String recipient, String subject, String body)
		{
			var email = new EmailComposeTask();
			email.To = recipient;
			email.Body = body;
			email.Subject = subject;
			email.Show();
		}

		//---------------------------------------------------------------------------------------------------------------------

		// When the textbox gets focus
		void TextBoxInput_GotFocus(object sender, RoutedEventArgs e)
		{
			// Focus changes tell the engine whether text entry is active.
			fusionMain.TextInputVisible(true);
		}

		// When the textbox is done (eg, the user presses another button)
		void TextBoxInput_LostFocus(object sender, RoutedEventArgs e)
		{
			fusionMain.TextInputVisible(false);
		}

		// While textbox is being modified
		void TextBoxInput_TextChanged(object sender, TextChangedEventArgs e)
		{
			// When the box is gone, the engine's text is reset to an empty string.
			if (TextBoxInput != null)
			{
				fusionMain.m_TextInputContent = TextBoxInput.Text;
			}
			else
			{
				fusionMain.m_TextInputContent = "";
			}

			fusionMain.TextInputChanged();
		}

		//---------------------------------------------------------------------------------------------------------------------

		void MainPage_BackKeyPress(object sender, CancelEventArgs e)
		{
			// Ignore backpress when playing and have to wait
			if (!fusionMain.IsSafeToQuit())
			{
				// When the engine reports it is not safe to quit, the back press is cancelled and
				// flagged for the engine; otherwise default back handling goes ahead.
				fusionMain.m_backPressed = true;
				e.Cancel = true;
			}
		}

		// Orientation changed
		void MainPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
		{
			// Landscape and LandscapeLeft map to 1, PortraitDown to 2, LandscapeRight to 3, and
			// every other value, including PortraitUp, maps to 0.
			switch (e.Orientation)
			{
			case PageOrientation.Landscape:
			case PageOrientation.LandscapeLeft:
				fusionMain.Orientation = 1;
				break;

			case PageOrientation.LandscapeRight:
				fusionMain.Orientation = 3;
				break;

			case PageOrientation.PortraitDown:
				fusionMain.Orientation = 2;
				break;

			default:
				fusionMain.Orientation = 0;
				break;
			}
		}

		//---------------------------------------------------------------------------------------------------------------------

		/// <summary>
		/// Event before OnNavigatedTo()
		/// </summary>
		public void Launching()
		{
			// Optimisation
			if (fusionMain != null)
			{
				// fusionMain reads App's field on each use, and that field is null after App's
				// Closing handler disposes the engine, hence these checks.
				fusionMain.Launching();
			}
		}

		public void Activate()
		{
			// Optimisation
			if (fusionMain != null)
			{
				fusionMain.Activate();
			}
		}

		public void Deactivate()
		{
			// Optimisation
			if (fusionMain != null)
			{
				fusionMain.Deactivate();
			}
		}

		public void Closing()
		{
			// Detaches the engine from the surface before its Closing call; App disposes the
			// engine after this method returns.
			DrawingSurfaceBackground.SetBackgroundManipulationHandler(null);
			DrawingSurfaceBackground.SetBackgroundContentProvider(null);

			// Optimisation
			if (fusionMain != null)
			{
				fusionMain.Closing();
			}
		}

		public void Obscured()
		{
			// Optimisation
			if (fusionMain != null)
			{
				fusionMain.Obscured();
			}
		}

		public void Unobscured()
		{
			// Optimisation
			if (fusionMain != null)
			{
				fusionMain.Unobscured();
			}
		}

		public void GotUri(String downloadUri)
		{
			// App passes the text from "aalex:" onward, so the empty case only guards other
			// callers.
			if (downloadUri.Length > 0)
			{
				// Call Js code
				fusionMain.LoadFromUrl(downloadUri);
			}
		}
	}
}
