// Stand-in for the game engine (FusionComponent.FusionMain), which draws the game on the page's
// surface: it runs no game, but prints a line for each member the app calls or sets, with the values,
// and lets the host raise its requests as the game would.
using System;
using System.Runtime.CompilerServices;
using Windows.Foundation;

namespace FusionComponent
{
	public sealed class FusionMain : IDisposable
	{
		static Int32 made;
		readonly Int32 number = ++made;
		Size windowBounds, nativeResolution, renderResolution;
		Single scaleFactor;
		Int32 orientation;
		String textInputContent;
		Boolean enableMusic, backPressed;

		public event Action<String> OpenInput;
		public event Action CloseInput;
		public event Action<String, String, String> SendEmail;

		public Size WindowBounds { get => windowBounds; set => Set(ref windowBounds, value); }
		public Size NativeResolution { get => nativeResolution; set => Set(ref nativeResolution, value); }
		public Size RenderResolution { get => renderResolution; set => Set(ref renderResolution, value); }
		public Single ScaleFactor { get => scaleFactor; set => Set(ref scaleFactor, value); }
		public Int32 Orientation { get => orientation; set => Set(ref orientation, value); }
		public String m_TextInputContent { get => textInputContent; set => Set(ref textInputContent, value); }
		public Boolean m_enableMusic { get => enableMusic; set => Set(ref enableMusic, value); }
		public Boolean m_backPressed { get => backPressed; set => Set(ref backPressed, value); }

		// Host side: what IsSafeToQuit answers.
		public Boolean SafeToQuit { get; set; } = true;

		public Object CreateContentProvider()
		{
			Print("CreateContentProvider()");
			return new ContentProvider(this);
		}

		public Boolean IsSafeToQuit()
		{
			Print($"IsSafeToQuit() = {SafeToQuit}");
			return SafeToQuit;
		}

		public void TextInputVisible(Boolean visible) => Print($"TextInputVisible({visible})");
		public void TextInputChanged() => Print("TextInputChanged()");
		public void Launching() => Print("Launching()");
		public void Activate() => Print("Activate()");
		public void Deactivate() => Print("Deactivate()");
		public void Closing() => Print("Closing()");
		public void Obscured() => Print("Obscured()");
		public void Unobscured() => Print("Unobscured()");
		public void LoadFromUrl(String url) => Print($"LoadFromUrl({url})");
		public void Dispose() => Print("Dispose()");

		// Host side: the game asks for text input, closes it, or asks to send an email.
		public void RequestInput(String init) => OpenInput?.Invoke(init);
		public void RequestCloseInput() => CloseInput?.Invoke();
		public void RequestEmail(String recipient, String subject, String body) => SendEmail?.Invoke(recipient, subject, body);

		public override String ToString() => "engine " + number;

		void Set<T>(ref T field, T value, [CallerMemberName] String name = null)
		{
			field = value;
			Print($"{name} = {(value is String ? "\"" + value + "\"" : value)}");
		}

		void Print(String text) => Console.WriteLine($"{this}: {text}");

		sealed class ContentProvider
		{
			readonly FusionMain engine;

			public ContentProvider(FusionMain engine)
			{
				this.engine = engine;
			}

			public override String ToString() => engine + " content";
		}
	}
}
