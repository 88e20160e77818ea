// The page that holds CaptureButton beside the video player: it loads CaptureButton's App through the
// Silverlight stand-in with the initParams given, starts the player stand-in on the frame file, then
// reads the user's lines and prints, after each, what the user sees and what the player received.
using System;
using System.IO;
using System.Windows;
using CaptureButton;
using Silverlight;
using Stubs;

if (args.Length != 2)
{
    Console.WriteLine("usage: CapturePage \"<initParams>\" <frame file>");
    return 1;
}
// Load comes first: it clears the listening receivers, and the player takes its receiver names
// from the host's initParams, which Load fills.
PlugIn.Load<App>(args[0]);
var player = new VideoPlayer(File.ReadAllBytes(args[1]), Application.Current.Host.InitParams);
Console.WriteLine("seen: " + PlugIn.Seen());
string line;
while ((line = Console.ReadLine()) != null)
{
    // Splits into at most two words, so a name may hold spaces; a bare "right" leaves the name
    // null and targets the control itself.
    string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    string name = words.Length > 1 ? words[1] : null;
    switch (words.Length > 0 ? words[0] : "")
    {
        case "down":
            PlugIn.Press(name);
            break;
        case "up":
            PlugIn.Release(name);
            break;
        case "right":
            Console.WriteLine(PlugIn.RightClick(name) ? "the plug-in's menu opens" : "no plug-in menu");
            break;
        case "call":
            PlugIn.Call("CaptureButtonControl", name);
            break;
        default:
            Console.WriteLine("lines: down NAME, up NAME, right [NAME], call MEMBER");
            // An unknown line prints only the help, not the state.
            continue;
    }
    Console.WriteLine("seen: " + PlugIn.Seen());
    Console.WriteLine("player received: " + string.Join(", ", player.Received));
}
return 0;
