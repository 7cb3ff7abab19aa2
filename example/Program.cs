// The host's part: starts the app on the phone stand-in and passes on, one command a line from standard
// input, what a user, the phone and the engine do. Arguments: WIDTH HEIGHT SCALE of the screen.
using System;
using System.Windows;
using AmazingAlex;
using FusionComponent;
using Microsoft.Phone;
using Microsoft.Phone.Controls;

if (args.Length == 3)
{
	PhoneHost.Screen.ActualWidth = Double.Parse(args[0]);
	PhoneHost.Screen.ActualHeight = Double.Parse(args[1]);
	PhoneHost.Screen.ScaleFactor = Int32.Parse(args[2]);
}

String line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
	Console.WriteLine("> " + line);
	String[] words = line.Trim().Split(' ', 2);
	String rest = words.Length > 1 ? words[1] : null;
	FusionMain engine = PhoneHost.Running ? ((App)Application.Current).m_fusionMain : null;
	switch (words[0])
	{
	case "music":
		PhoneHost.PlayMusic();
		break;
	case "launch":
		PhoneHost.Launch(() => new App(), rest);
		break;
	case "open":
		PhoneHost.Open(rest);
		break;
	case "resume":
		PhoneHost.Resume();
		break;
	case "rotate":
		PhoneHost.Rotate(Enum.Parse<PageOrientation>(rest));
		break;
	case "back":
		PhoneHost.Back();
		break;
	case "safe-to-quit":
		engine?.SafeToQuit = rest == "yes";
		break;
	case "input":
		engine?.RequestInput(rest ?? "");
		break;
	case "type":
		PhoneHost.Type(rest);
		break;
	case "leave":
		PhoneHost.Leave();
		break;
	case "close-input":
		engine?.RequestCloseInput();
		break;
	case "email":
		String[] fields = rest.Split('|');
		engine?.RequestEmail(fields[0], fields[1], fields[2]);
		break;
	case "deactivate":
		PhoneHost.Deactivate();
		break;
	case "activate":
		PhoneHost.Activate(rest == "tombstoned");
		break;
	case "lock":
		PhoneHost.Lock();
		break;
	case "unlock":
		PhoneHost.Unlock();
		break;
	default:
		Console.WriteLine("unknown command");
		break;
	}
	PhoneHost.RunDispatcher();
}
PhoneHost.Close();
