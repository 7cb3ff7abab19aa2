// Stand-in for the phone's own APIs (Microsoft.Phone), the XNA classes that the app calls and WinRT's
// Windows.Foundation.Size: only what the app names, plus what PhoneHost calls to play the phone.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;

namespace Microsoft.Phone.Controls
{
	public enum PageOrientation { None, Portrait, Landscape, PortraitUp, PortraitDown, LandscapeLeft, LandscapeRight }

	public class OrientationChangedEventArgs : EventArgs
	{
		public OrientationChangedEventArgs(PageOrientation orientation)
		{
			Orientation = orientation;
		}

		public PageOrientation Orientation { get; }
	}

	public class ObscuredEventArgs : EventArgs { }

	public class PhoneApplicationPage : ContentControl
	{
		public PageOrientation Orientation { get; private set; } = PageOrientation.Portrait;
		public event EventHandler<OrientationChangedEventArgs> OrientationChanged;
		public event EventHandler<CancelEventArgs> BackKeyPress;

		internal void Rotate(PageOrientation orientation)
		{
			Orientation = orientation;
			OrientationChanged?.Invoke(this, new OrientationChangedEventArgs(orientation));
		}

		// True when a handler cancelled the press.
		internal Boolean PressBack()
		{
			CancelEventArgs e = new CancelEventArgs();
			BackKeyPress?.Invoke(this, e);
			return e.Cancel;
		}
	}

	public class PhoneApplicationFrame : ContentControl
	{
		readonly Stack<JournalEntry> backStack = new Stack<JournalEntry>();
		Uri source;

		// The app's first frame is the one the phone navigates.
		public PhoneApplicationFrame()
		{
			PhoneHost.Frame = this;
		}

		public UriMapperBase UriMapper { get; set; }
		public event NavigatedEventHandler Navigated;
		public event NavigationFailedEventHandler NavigationFailed;
		public event EventHandler<ObscuredEventArgs> Obscured;
		public event EventHandler Unobscured;

		internal Boolean CanGoBack => backStack.Count > 0;

		public JournalEntry RemoveBackEntry() => CanGoBack ? backStack.Pop() : null;

		// Creates the page whose XAML the mapped URI names; a New navigation keeps the old page on
		// the back stack. Navigated carries the URI as it came, then the page loads.
		internal void Navigate(Uri uri, NavigationMode mode)
		{
			Uri mapped = UriMapper == null ? uri : UriMapper.MapUri(uri);
			Assembly assembly = Application.Current.GetType().Assembly;
			XElement xaml = Xaml.Read(assembly, mapped.OriginalString.Split('?')[0].TrimStart('/'));
			if (xaml == null)
			{
				Console.WriteLine("phone: no page for " + uri);
				NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(uri));
				return;
			}
			Object page = Activator.CreateInstance(assembly.GetType(xaml.Attribute(Xaml.X + "Class").Value, true));
			if (mode == NavigationMode.New && Content != null)
				backStack.Push(new JournalEntry(source, Content));
			Show(page, uri, mode);
			((FrameworkElement)page).Load();
		}

		internal void GoBack()
		{
			JournalEntry entry = backStack.Pop();
			Show(entry.Page, entry.Source, NavigationMode.Back);
		}

		// The first half of a fast resume: the page on screen is navigated to again.
		internal void Reset() => Navigated?.Invoke(this, new NavigationEventArgs(source, NavigationMode.Reset));

		void Show(Object page, Uri uri, NavigationMode mode)
		{
			Content = page;
			source = uri;
			Navigated?.Invoke(this, new NavigationEventArgs(uri, mode));
		}

		internal void Cover(Boolean locked)
		{
			if (locked)
				Obscured?.Invoke(this, new ObscuredEventArgs());
			else
				Unobscured?.Invoke(this, EventArgs.Empty);
		}
	}
}

namespace Microsoft.Phone.Shell
{
	public enum IdleDetectionMode { Enabled, Disabled }

	public class LaunchingEventArgs : EventArgs { }
	public class ClosingEventArgs : EventArgs { }
	public class DeactivatedEventArgs : EventArgs { }

	public class ActivatedEventArgs : EventArgs
	{
		public ActivatedEventArgs(Boolean preserved)
		{
			IsApplicationInstancePreserved = preserved;
		}

		public Boolean IsApplicationInstancePreserved { get; }
	}

	public class PhoneApplicationService : IApplicationService
	{
		public static PhoneApplicationService Current { get; private set; }

		public PhoneApplicationService()
		{
			Current = this;
		}

		public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }
		public event EventHandler<LaunchingEventArgs> Launching;
		public event EventHandler<ClosingEventArgs> Closing;
		public event EventHandler<ActivatedEventArgs> Activated;
		public event EventHandler<DeactivatedEventArgs> Deactivated;

		public void StartService(ApplicationServiceContext context) { }
		public void StopService() { }

		internal void Launch() => Launching?.Invoke(this, new LaunchingEventArgs());
		internal void Close() => Closing?.Invoke(this, new ClosingEventArgs());
		internal void Activate(Boolean preserved) => Activated?.Invoke(this, new ActivatedEventArgs(preserved));
		internal void Deactivate() => Deactivated?.Invoke(this, new DeactivatedEventArgs());
	}
}

namespace Microsoft.Phone.Tasks
{
	// The phone's mail composer: prints what it is opened with.
	public class EmailComposeTask
	{
		public String To { get; set; }
		public String Subject { get; set; }
		public String Body { get; set; }

		public void Show() => Console.WriteLine($"mail composer: To {To}, Subject {Subject}, Body {Body}");
	}
}

namespace Microsoft.Xna.Framework
{
	public static class FrameworkDispatcher
	{
		// XNA's classes work only once this has been called in the app's process.
		internal static Boolean Updated;

		public static void Update() => Updated = true;
	}
}

namespace Microsoft.Xna.Framework.Media
{
	public enum MediaState { Stopped, Playing, Paused }

	// The phone's own music player, which plays on while apps come and go.
	public static class MediaPlayer
	{
		static MediaState state;

		public static MediaState State
		{
			get
			{
				Ready();
				return state;
			}
			internal set => state = value;
		}

		public static void Stop()
		{
			Ready();
			state = MediaState.Stopped;
		}

		static void Ready()
		{
			if (!FrameworkDispatcher.Updated)
				throw new InvalidOperationException("FrameworkDispatcher.Update has not been called.");
		}
	}
}

namespace Windows.Foundation
{
	public struct Size
	{
		public Size(Single width, Single height)
		{
			Width = width;
			Height = height;
		}

		public Single Width { get; }
		public Single Height { get; }

		public override String ToString() => Width + "x" + Height;
	}
}
