// Stand-in for the phone's Silverlight platform (System.Windows and the namespaces under it that the app
// uses, and System.Net.HttpUtility): only what the app and its XAML name, plus what PhoneHost calls to
// play the phone. No rendering, layout or styling.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Phone;

namespace System.Windows
{
	public class Application
	{
		public static Application Current { get; private set; }

		public Application()
		{
			Current = this;
		}

		public UIElement RootVisual { get; set; }
		public IList ApplicationLifetimeObjects { get; } = new List<Object>();
		public SilverlightHost Host { get; } = new SilverlightHost();
		// Nothing raises it here: an exception ends the host as it is.
		public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

		// Builds what the embedded XAML at "/ASSEMBLY;component/FILE.xaml" declares onto the component.
		public static void LoadComponent(Object component, Uri resourceLocator)
		{
			String[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
			Xaml.Fill(component, Xaml.Read(Assembly.Load(parts[0]), parts[1]), component);
		}
	}

	// Reads the app's embedded XAML and creates what it declares, each event wired to the root's
	// method of the name given, so a handler that isn't there breaks the load.
	static class Xaml
	{
		internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

		// The root element of an embedded .xaml file, or null when there is none.
		internal static XElement Read(Assembly assembly, String path)
		{
			using Stream stream = assembly.GetManifestResourceStream(path);
			return stream == null ? null : XDocument.Load(stream).Root;
		}

		internal static void Fill(Object target, XElement element, Object root)
		{
			foreach (XAttribute attribute in element.Attributes())
			{
				if (attribute.IsNamespaceDeclaration || attribute.Name == X + "Class")
					continue;
				if (attribute.Name == X + "Name")
				{
					((FrameworkElement)root).Names[attribute.Value] = target;
					continue;
				}
				EventInfo info = target.GetType().GetEvent(attribute.Name.LocalName);
				MethodInfo handler = root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					?? throw new MissingMethodException(root.GetType().FullName, attribute.Value);
				info.AddEventHandler(target, Delegate.CreateDelegate(info.EventHandlerType, root, handler));
			}
			foreach (XElement child in element.Elements())
			{
				// A property element such as Application.ApplicationLifetimeObjects fills that list.
				if (child.Name.LocalName.Contains('.'))
				{
					IList items = (IList)target.GetType().GetProperty(child.Name.LocalName.Split('.')[1]).GetValue(target);
					foreach (XElement item in child.Elements())
						items.Add(Create(item, root));
				}
				else if (target is Panel panel)
					panel.Children.Add((UIElement)Create(child, root));
				else
					((ContentControl)target).Content = Create(child, root);
			}
		}

		static Object Create(XElement element, Object root)
		{
			Object created = Activator.CreateInstance(TypeOf(element.Name, root.GetType().Assembly));
			Fill(created, element, root);
			return created;
		}

		// The default namespace holds the platform's controls; clr-namespace names a namespace in the
		// assembly given, or else in the component's own.
		static Type TypeOf(XName name, Assembly own)
		{
			if (name.NamespaceName == "http://schemas.microsoft.com/winfx/2006/xaml/presentation")
				return typeof(Application).Assembly.GetType("System.Windows.Controls." + name.LocalName, true);
			String[] parts = name.NamespaceName.Substring("clr-namespace:".Length).Split(";assembly=");
			return (parts.Length > 1 ? Assembly.Load(parts[1]) : own).GetType(parts[0] + "." + name.LocalName, true);
		}
	}

	public class DependencyObject
	{
		public Dispatcher Dispatcher => Dispatcher.UI;
	}

	public class UIElement : DependencyObject
	{
		public Visibility Visibility { get; set; }
	}

	public class FrameworkElement : UIElement
	{
		// The names that the XAML of this root gives its elements.
		internal readonly Dictionary<String, Object> Names = new Dictionary<String, Object>();

		public Thickness Margin { get; set; }
		public event RoutedEventHandler Loaded;

		public Object FindName(String name) => Names.GetValueOrDefault(name);

		// The phone raises Loaded on an element, then on what it holds.
		internal virtual void Load() => Loaded?.Invoke(this, new RoutedEventArgs());
	}

	public enum Visibility { Visible, Collapsed }

	public struct Thickness
	{
		public Double Left, Top, Right, Bottom;

		public Thickness(Double left, Double top, Double right, Double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}
	}

	public class RoutedEventArgs : EventArgs { }
	public delegate void RoutedEventHandler(Object sender, RoutedEventArgs e);
	public class ApplicationUnhandledExceptionEventArgs : EventArgs { }

	public interface IApplicationService
	{
		void StartService(ApplicationServiceContext context);
		void StopService();
	}

	public class ApplicationServiceContext { }

	public enum MessageBoxButton { OK, OKCancel }
	public enum MessageBoxResult { None, OK, Cancel }

	public static class MessageBox
	{
		// Prints the question and reads the user's answer, a line of standard input: "ok" is OK.
		public static MessageBoxResult Show(String messageBoxText, String caption, MessageBoxButton button)
		{
			Console.WriteLine(caption + ": " + messageBoxText);
			return Console.ReadLine()?.Trim() == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
		}
	}
}

namespace System.Windows.Interop
{
	public class SilverlightHost
	{
		public Content Content => PhoneHost.Screen;
	}

	// The screen in logical pixels, with its scale in percent, as the host sets it.
	public class Content
	{
		public Double ActualWidth { get; set; }
		public Double ActualHeight { get; set; }
		public Int32 ScaleFactor { get; set; }
	}
}

namespace System.Windows.Controls
{
	public class ContentControl : FrameworkElement
	{
		public Object Content { get; set; }

		internal override void Load()
		{
			base.Load();
			(Content as FrameworkElement)?.Load();
		}
	}

	public class Panel : FrameworkElement
	{
		public List<UIElement> Children { get; } = new List<UIElement>();

		internal override void Load()
		{
			base.Load();
			foreach (UIElement child in Children)
				(child as FrameworkElement)?.Load();
		}
	}

	// The surface the engine draws on; it shows what it is handed, drawing nothing.
	public class DrawingSurfaceBackgroundGrid : Panel
	{
		public void SetBackgroundContentProvider(Object provider) => Console.WriteLine("surface: content provider " + (provider ?? "none"));
		public void SetBackgroundManipulationHandler(Object handler) => Console.WriteLine("surface: manipulation handler " + (handler ?? "none"));
	}

	public class TextBox : FrameworkElement
	{
		// The box that has the keyboard, where typing goes.
		internal static TextBox Focused;
		String text = "";

		public event RoutedEventHandler GotFocus;
		public event RoutedEventHandler LostFocus;
		public event TextChangedEventHandler TextChanged;

		public String Text
		{
			get => text;
			set
			{
				if (value == text)
					return;
				text = value;
				TextChanged?.Invoke(this, new TextChangedEventArgs());
			}
		}

		public Int32 SelectionStart { get; private set; }
		public Int32 SelectionLength { get; private set; }

		// A collapsed box can't keep the focus.
		public new Visibility Visibility
		{
			get => base.Visibility;
			set
			{
				base.Visibility = value;
				if (value == Visibility.Collapsed && Focused == this)
					Unfocus();
			}
		}

		public void Select(Int32 start, Int32 length)
		{
			SelectionStart = start;
			SelectionLength = length;
		}

		public Boolean Focus()
		{
			if (Focused != this)
			{
				Focused?.Unfocus();
				Focused = this;
				GotFocus?.Invoke(this, new RoutedEventArgs());
			}
			return true;
		}

		internal void Unfocus()
		{
			Focused = null;
			LostFocus?.Invoke(this, new RoutedEventArgs());
		}
	}

	public class TextChangedEventArgs : RoutedEventArgs { }
	public delegate void TextChangedEventHandler(Object sender, TextChangedEventArgs e);
}

namespace System.Windows.Navigation
{
	public abstract class UriMapperBase
	{
		public abstract Uri MapUri(Uri uri);
	}

	public enum NavigationMode { New, Back, Forward, Refresh, Reset }

	public class NavigationEventArgs : EventArgs
	{
		public NavigationEventArgs(Uri uri, NavigationMode mode)
		{
			Uri = uri;
			NavigationMode = mode;
		}

		public Uri Uri { get; }
		public NavigationMode NavigationMode { get; }
		// Only the phone navigates here; the app starts no navigation of its own.
		public Boolean IsNavigationInitiator => false;
	}

	public delegate void NavigatedEventHandler(Object sender, NavigationEventArgs e);

	public class NavigationFailedEventArgs : EventArgs
	{
		public NavigationFailedEventArgs(Uri uri)
		{
			Uri = uri;
		}

		public Uri Uri { get; }
	}

	public delegate void NavigationFailedEventHandler(Object sender, NavigationFailedEventArgs e);

	public class JournalEntry
	{
		internal JournalEntry(Uri source, Object page)
		{
			Source = source;
			Page = page;
		}

		public Uri Source { get; }
		internal Object Page { get; }
	}
}

namespace System.Windows.Threading
{
	// The UI thread: work waits in order until the host runs it.
	public class Dispatcher
	{
		internal static Dispatcher UI = new Dispatcher();
		readonly Queue<Action> work = new Queue<Action>();
		internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();

		public void BeginInvoke(Action action) => work.Enqueue(action);

		// Queues the Tick of each started timer whose interval has passed, then runs all the work.
		internal void Run()
		{
			foreach (DispatcherTimer timer in Timers)
				timer.Check();
			while (work.Count > 0)
				work.Dequeue()();
		}
	}

	public class DispatcherTimer
	{
		Int64 due;

		public TimeSpan Interval { get; set; }
		public event EventHandler Tick;

		public void Start()
		{
			Schedule();
			if (!Dispatcher.UI.Timers.Contains(this))
				Dispatcher.UI.Timers.Add(this);
		}

		public void Stop() => Dispatcher.UI.Timers.Remove(this);

		internal void Check()
		{
			if (Environment.TickCount64 < due)
				return;
			Schedule();
			Dispatcher.UI.BeginInvoke(() => Tick?.Invoke(this, EventArgs.Empty));
		}

		void Schedule() => due = Environment.TickCount64 + (Int64)Interval.TotalMilliseconds;
	}
}

namespace System.Net
{
	public static class HttpUtility
	{
		public static String UrlDecode(String url) => WebUtility.UrlDecode(url);
	}
}
