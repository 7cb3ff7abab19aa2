using Microsoft.Xna.Framework;
using Microsoft.Phone.Shell;
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Windows.Foundation;

// This service is a replacement for the normal Silverlight dispatch service, acting instead 
// to raise frame events (such as FrameworkDispatcher.Update) as we need to process each
// frame when running application logic and drawing. Normal Silverlight does not raise
// events for each frame unless it is processing input or animations.
namespace AmazingAlex
{
	/// <summary>
	/// Registered in App.xaml as a lifetime object, so the platform starts and stops it with the
	/// application.
	/// </summary>
	public class XNADispatcherService : IApplicationService
	{
		DispatcherTimer frameworkDispatcherTimer;

		public XNADispatcherService()
		{
			frameworkDispatcherTimer = new DispatcherTimer();

			// One frame at 30 frames a second; FrameworkDispatcher.Update is what lets XNA classes
			// such as MediaPlayer run, so a longer interval delays their events.
			frameworkDispatcherTimer.Interval = TimeSpan.FromSeconds(1.0 / 30);

			frameworkDispatcherTimer.Tick += frameworkDispatcherTimer_Tick;
            
			// Pumped once right away so XNA calls made before the first tick, such as the
			// MediaPlayer.State check, do not fail.
			FrameworkDispatcher.Update();
		}

		void frameworkDispatcherTimer_Tick(object sender, EventArgs e)
		{
			FrameworkDispatcher.Update();
		}

		#region IApplicationService Members
		void IApplicationService.StartService(ApplicationServiceContext context)
		{
			frameworkDispatcherTimer.Start();
		}
		void IApplicationService.StopService()
		{
			frameworkDispatcherTimer.Stop();
		}
		#endregion
	}
}
