// Stand-in for the phone itself, the part of the platform that the host (the example and the tests)
// drives: it starts, leaves, brings back and closes the app, navigates its frame, and passes on what
// the user does with the keys, the screen and the keyboard.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Phone
{
	public static class PhoneHost
	{
		// The page that the app's manifest starts on.
		const String StartPage = "/MainPage.xaml";
		static Func<Application> createApp;

		public static readonly Content Screen = new Content { ActualWidth = 480, ActualHeight = 800, ScaleFactor = 150 };
		public static PhoneApplicationFrame Frame { get; internal set; }
		public static Boolean Running { get; private set; }

		static PhoneApplicationPage Page => (PhoneApplicationPage)Frame.Content;

		// The phone's own music player starts playing.
		public static void PlayMusic() => MediaPlayer.State = MediaState.Playing;

		// Starts the app in a new process and navigates it to the URI, by default the start page.
		public static void Launch(Func<Application> app, String uri = null)
		{
			createApp = app;
			StartProcess();
			PhoneApplicationService.Current.Launch();
			Open(uri ?? StartPage);
		}

		// A new process: a new App, its lifetime objects started in order.
		static void StartProcess()
		{
			Dispatcher.UI = new Dispatcher();
			FrameworkDispatcher.Updated = false;
			TextBox.Focused = null;
			Application app = createApp();
			foreach (IApplicationService service in app.ApplicationLifetimeObjects)
				service.StartService(new ApplicationServiceContext());
			Running = true;
		}

		public static void Close()
		{
			if (!Running)
				return;
			Running = false;
			PhoneApplicationService.Current.Close();
			foreach (IApplicationService service in Application.Current.ApplicationLifetimeObjects)
				service.StopService();
		}

		// The phone hands the running app a URI, as it does for a link.
		public static void Open(String uri) => Frame.Navigate(new Uri(uri, UriKind.Relative), NavigationMode.New);

		// Fast resume from the tile.
		public static void Resume()
		{
			Frame.Reset();
			Open(StartPage);
		}

		public static void Deactivate() => PhoneApplicationService.Current.Deactivate();

		// A tombstoned app comes back in a new process, on its page made anew.
		public static void Activate(Boolean tombstoned)
		{
			if (tombstoned)
				StartProcess();
			PhoneApplicationService.Current.Activate(!tombstoned);
			if (tombstoned)
				Frame.Navigate(new Uri(StartPage, UriKind.Relative), NavigationMode.Back);
		}

		public static void Lock() => Frame.Cover(true);
		public static void Unlock() => Frame.Cover(false);

		public static void Rotate(PageOrientation orientation) => Page.Rotate(orientation);

		// Unless the page cancels it, the back key goes back a page, or closes the app on its first.
		public static void Back()
		{
			if (Page.PressBack())
				return;
			if (Frame.CanGoBack)
				Frame.GoBack();
			else
				Close();
		}

		// The user types at the end of the focused box's text.
		public static void Type(String text) => TextBox.Focused?.Text += text;

		// A tap elsewhere takes the focus off the box.
		public static void Leave() => TextBox.Focused?.Unfocus();

		public static void RunDispatcher() => Dispatcher.UI.Run();
	}
}
