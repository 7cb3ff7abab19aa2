/*
 * Drives the app through PhoneHost as the phone would, with the console redirected so that the
 * lines printed by the engine, the surface and the mail composer can be checked. Launch points
 * standard output and input at this test's writer and answers, then starts a new process. Step
 * clears what was captured, runs one phone action and drains the dispatcher, so work the app
 * queued shows up in the result. State such as MediaPlayer's lives in statics, so a test that
 * changes it sets it back.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AmazingAlex;
using FusionComponent;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using Windows.Foundation;
using Xunit;

// The tests share Application.Current, the phone and the console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class AppTests
	{
		/// <summary>
		/// %3A and %2F are URL escapes of ':' and '/', so the engine should receive aalex:level/3.
		/// </summary>
		const String Link = "/Protocol?encodedLaunchUri=aalex%3Alevel%2F3";
		/// <summary>
		/// xUnit makes a new instance for each test, so each test captures into its own writer.
		/// </summary>
		readonly StringWriter output = new StringWriter();

		// Starts the app as the phone does, with the user's answers to any question it asks.
		App Launch(String uri = null, String answers = "")
		{
			Console.SetOut(output);
			// MessageBox.Show reads one line per question; with no answers, ReadLine gives null,
			// which counts as Cancel.
			Console.SetIn(new StringReader(answers));
			PhoneHost.Launch(() => new App(), uri);
			return (App)Application.Current;
		}

		// What the app printed for one step of the phone's, once the dispatcher has run.
		String Step(Action step)
		{
			// Only the builder is cleared; the writer stays Console.Out for the whole test.
			output.GetStringBuilder().Clear();
			step();
			// Without this, handlers queued by BeginInvoke or due timers would not have run or
			// printed yet.
			PhoneHost.RunDispatcher();
			return output.ToString();
		}

		/// <summary>
		/// Finds the surface by its XAML name and returns its one TextBox, or null when the input
		/// is closed; SingleOrDefault throws if two boxes are ever there at once.
		/// </summary>
		static TextBox InputBox(App app) => ((Panel)((FrameworkElement)app.RootFrame.Content).FindName("DrawingSurfaceBackground")).Children.OfType<TextBox>().SingleOrDefault();

		[Fact]
		public void LaunchCreatesTheEngineAndThePageHandsItTheScreen()
		{
			App app = Launch();
			FusionMain engine = app.m_fusionMain;

			Assert.NotNull(engine);
			Assert.Equal(IdleDetectionMode.Disabled, PhoneApplicationService.Current.ApplicationIdleDetectionMode);
			Assert.IsType<MainPage>(app.RootFrame.Content);
			Assert.Same(app.RootFrame, app.RootVisual);
			// The page scales the logical screen by ScaleFactor percent: 480x800 at 150 gives
			// 720x1200 for the native and render sizes.
			Assert.Equal(new Size(480, 800), engine.WindowBounds);
			Assert.Equal(new Size(720, 1200), engine.NativeResolution);
			Assert.Equal(new Size(720, 1200), engine.RenderResolution);
			Assert.Equal(150, engine.ScaleFactor);
			Assert.Equal("", engine.m_TextInputContent);
			Assert.Equal(0, engine.Orientation);
			Assert.True(engine.m_enableMusic);
			Assert.Contains($"surface: content provider {engine} content", output.ToString());
			Assert.Contains($"surface: manipulation handler {engine}", output.ToString());
		}

		[Theory]
		[InlineData("ok", MediaState.Stopped, true)]
		[InlineData("cancel", MediaState.Playing, false)]
		public void PlayingMusicAsksWhetherToStopIt(String answer, MediaState state, Boolean gameMusic)
		{
			// Music must already be playing before launch for the app to ask about it.
			PhoneHost.PlayMusic();
			App app = Launch(answers: answer + "\n");

			Assert.Contains("Music is currently playing, do you want to stop it?", output.ToString());
			Assert.Equal(state, MediaPlayer.State);
			Assert.Equal(gameMusic, app.m_fusionMain.m_enableMusic);
			// Puts the static player back in Stopped for later tests; this works because the app
			// has already called FrameworkDispatcher.Update, as the State read shows.
			MediaPlayer.Stop();
		}

		[Fact]
		public void TurningThePhoneGivesTheEngineItsOrientationCode()
		{
			App app = Launch();

			// Expected codes: Portrait 0, Landscape and LandscapeLeft 1, PortraitDown 2,
			// LandscapeRight 3.
			foreach ((PageOrientation orientation, Int32 code) in new[] { (PageOrientation.LandscapeRight, 3), (PageOrientation.Landscape, 1), (PageOrientation.PortraitDown, 2), (PageOrientation.LandscapeLeft, 1), (PageOrientation.Portrait, 0) })
			{
				PhoneHost.Rotate(orientation);
				Assert.Equal(code, app.m_fusionMain.Orientation);
			}
		}

		[Fact]
		public void BackKeyIsCancelledUntilTheEngineIsSafeToQuit()
		{
			App app = Launch();
			FusionMain engine = app.m_fusionMain;
			engine.SafeToQuit = false;

			// The press is cancelled while the engine isn't safe to quit, so the app keeps
			// running.
			PhoneHost.Back();
			Assert.True(engine.m_backPressed);
			Assert.True(PhoneHost.Running);

			engine.SafeToQuit = true;
			// Step drains the dispatcher, so disposal done in queued work is captured too.
			Assert.Contains("Dispose()", Step(PhoneHost.Back));
			Assert.False(PhoneHost.Running);
			Assert.Null(app.m_fusionMain);
		}

		[Fact]
		public void TextInputOpensTypesLeavesAndCloses()
		{
			App app = Launch();
			FusionMain engine = app.m_fusionMain;

			output.GetStringBuilder().Clear();
			engine.RequestInput("Ada");
			// The box is built by queued work, so it doesn't exist until the dispatcher runs.
			Assert.Null(InputBox(app));
			PhoneHost.RunDispatcher();
			TextBox box = InputBox(app);
			Assert.Equal(Visibility.Visible, box.Visibility);
			Assert.Contains("TextInputVisible(True)", output.ToString());
			Assert.Equal("Ada", engine.m_TextInputContent);

			Assert.Contains("TextInputChanged()", Step(() => PhoneHost.Type("42")));
			Assert.Equal("Ada42", engine.m_TextInputContent);
			Assert.Contains("TextInputVisible(False)", Step(PhoneHost.Leave));

			String closed = Step(engine.RequestCloseInput);
			Assert.Contains("m_TextInputContent = \"Ada42\"", closed);
			Assert.Contains("TextInputChanged()", closed);
			Assert.Equal(Visibility.Collapsed, box.Visibility);
			Assert.Null(InputBox(app));
			// A second close with no box open prints nothing at all.
			Assert.Equal("", Step(engine.RequestCloseInput));
		}

		[Fact]
		public void OpenBoxIsReusedAndANewOneIsBuiltAfterClosing()
		{
			App app = Launch();
			FusionMain engine = app.m_fusionMain;
			Step(() => engine.RequestInput("one"));
			TextBox first = InputBox(app);

			Step(() => engine.RequestInput("two"));
			Assert.Same(first, InputBox(app));
			Assert.Equal("two", engine.m_TextInputContent);

			Assert.Contains("TextInputVisible(False)", Step(engine.RequestCloseInput));
			Assert.Contains("TextInputVisible(True)", Step(() => engine.RequestInput("three")));
			Assert.NotSame(first, InputBox(app));
			Assert.Equal("three", engine.m_TextInputContent);
		}

		[Fact]
		public void EmailRequestOpensTheMailComposer()
		{
			App app = Launch();

			Assert.Contains("mail composer: To a@b.example, Subject Hi, Body Level done", Step(() => app.m_fusionMain.RequestEmail("a@b.example", "Hi", "Level done")));
		}

		[Fact]
		public void LinksAtLaunchAndWhileRunningReachTheEngine()
		{
			Launch(Link);
			Assert.Contains("LoadFromUrl(aalex:level/3)", output.ToString());

			// %3F and %3D are '?' and '=', so the query reaches the engine decoded.
			Assert.Contains("LoadFromUrl(aalex:bonus?id=7)", Step(() => PhoneHost.Open("/Protocol?encodedLaunchUri=aalex%3Abonus%3Fid%3D7")));
		}

		[Fact]
		public void OtherUrisAreNotMappedAndBringNoLink()
		{
			App app = Launch();

			// Escaped or not, a link to the aalex scheme maps to the main page; other schemes come
			// back as the same Uri object.
			Assert.Equal("/MainPage.xaml", app.RootFrame.UriMapper.MapUri(new Uri("/Protocol?encodedLaunchUri=aalex:x", UriKind.Relative)).OriginalString);
			Assert.Equal("/MainPage.xaml", app.RootFrame.UriMapper.MapUri(new Uri("/Protocol?encodedLaunchUri=aalex%3Ax", UriKind.Relative)).OriginalString);
			Uri other = new Uri("/Protocol?encodedLaunchUri=other%3Ax", UriKind.Relative);
			Assert.Same(other, app.RootFrame.UriMapper.MapUri(other));

			Assert.DoesNotContain("LoadFromUrl", Step(() => PhoneHost.Open("/MainPage.xaml?level=3")));
			Object page = app.RootFrame.Content;
			// No XAML exists for this page, so navigation fails, the app keeps running and the
			// current page stays.
			Assert.DoesNotContain("LoadFromUrl", Step(() => PhoneHost.Open("/Nowhere.xaml")));
			Assert.True(PhoneHost.Running);
			Assert.Same(page, app.RootFrame.Content);
		}

		[Fact]
		public void FastResumeClearsTheBackStack()
		{
			App app = Launch();
			Object first = app.RootFrame.Content;
			PhoneHost.Open(Link);
			// Back pops the page pushed when the link opened, returning to the first one.
			PhoneHost.Back();
			Assert.Same(first, app.RootFrame.Content);
			Assert.True(PhoneHost.Running);

			PhoneHost.Open(Link);
			PhoneHost.Resume();
			// With the back entry gone after the resume, Back has no page to go to and closes the
			// app.
			PhoneHost.Back();
			Assert.False(PhoneHost.Running);
		}

		[Fact]
		public void ActivationKeepsTheEngineUnlessTombstoned()
		{
			App app = Launch();
			FusionMain engine = app.m_fusionMain;

			Assert.Contains("Deactivate()", Step(PhoneHost.Deactivate));
			Assert.Contains("Activate()", Step(() => PhoneHost.Activate(false)));
			Assert.Same(engine, app.m_fusionMain);

			PhoneHost.Deactivate();
			PhoneHost.Activate(true);
			// A tombstoned activation builds a new App, so the old app variable no longer holds
			// the live engine.
			FusionMain revived = ((App)Application.Current).m_fusionMain;
			Assert.NotSame(engine, revived);
			Assert.Equal(new Size(720, 1200), revived.NativeResolution);
			Step(() => revived.RequestInput("hi"));
			Assert.Equal("hi", revived.m_TextInputContent);
		}

		[Fact]
		public void LockScreenObscuresAndUnobscures()
		{
			Launch();

			Assert.Contains("Obscured()", Step(PhoneHost.Lock));
			Assert.Contains("Unobscured()", Step(PhoneHost.Unlock));
		}

		[Fact]
		public void ClosingDetachesTheSurfaceBeforeTheEngineCloses()
		{
			App app = Launch();

			String closing = Step(PhoneHost.Close);
			Int32 closed = closing.IndexOf("Closing()");
			// The surface's handler and provider are set to none before the engine's Closing runs,
			// and disposal comes after it.
			Assert.InRange(closing.IndexOf("manipulation handler none"), 0, closed);
			Assert.InRange(closing.IndexOf("content provider none"), 0, closed);
			Assert.True(closing.IndexOf("Dispose()") > closed);
			Assert.Null(app.m_fusionMain);
		}
	}
}
