// The start, a stand-in for the phone: launches the app through the Android stand-in as Android does, then takes
// `tap N`, `back`, `deeplink URL` and `quit` from standard input, and prints the screen once it stops changing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Com.Adjust.Sdk;
using Xamarin.Essentials;
using Xamarin.Facebook.Ads;

Host.Launch(typeof(FlipFlix.plixiact).Assembly);
Show();
for (string line; (line = Console.ReadLine()) != null && line != "quit"; Show())
    Host.Run(() => Do(line));

static void Do(string line)
{
    var words = line.Split(' ', 2);
    var list = Host.Front.FindViewById<ListView>(FlipFlix.Resource.Id.mylist);
    if (line == "back")
        Host.Front.OnBackPressed();
    else if (words[0] == "deeplink" && words.Length == 2)
        Adjust.ReceiveDeferredDeeplink(words[1]);
    else if (words[0] != "tap")
        Console.WriteLine("unknown: " + line);
    else if (int.TryParse(words.Last(), out int row) && row >= 0 && row < (list?.Children.Count ?? 0))
        list.PerformItemClick(list.Children[row], row, list.Adapter.GetItemId(row));
    else
        Console.WriteLine("no such row: " + line);
}

// Waits until two seconds of looks, taken on the app's main thread, give the same screen, then prints it.
static void Show()
{
    string shown = null;
    for (int same = 0; same < 8; Thread.Sleep(250))
    {
        string now = null;
        Host.Run(() => now = Screen());
        same = now == shown ? same + 1 : 0;
        shown = now;
    }
    Console.WriteLine(shown + "\n");
}

static string Screen()
{
    var front = Host.Front;
    var lines = new List<string> { "activity: " + front.GetType().Name };
    lines.AddRange(front.Dialogs.Select(d => "dialog: " + (d is ProgressDialog p ? p.Message : string.Join(" | ", Describe(d.ContentView)))));
    if (InterstitialAd.Shown > 0)
        lines.Add("interstitial ad: shown");
    lines.AddRange(Describe(front.ContentView));
    lines.Add($"adjust: {Adjust.Resumes} resumed, {Adjust.Pauses} paused");
    lines.Add("preferences: " + (File.Exists(Preferences.File) ? string.Join(", ", File.ReadAllLines(Preferences.File)) : ""));
    return string.Join("\n", lines);
}

static IEnumerable<string> Describe(View view) => view switch
{
    ListView list => list.Children.Select((row, i) => $"row {i}: " + string.Join(" | ", Describe(row))),
    ViewGroup group => group.Children.SelectMany(Describe),
    TextView text => new[] { text.Text },
    ImageView image => new[] { image.Bitmap == null ? "no image" : $"image {image.Bitmap.Width}x{image.Bitmap.Height}" },
    AdView ad => new[] { ad.Loaded ? "banner ad: loaded" : "banner ad" },
    WebView web => new[] { "web view: " + web.Url },
    _ => new string[0]
};
