using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Provider;
using Android.Webkit;
using Android.Widget;
using Com.Adjust.Sdk;
using FlipFlix;
using mypclXam;
using Xamarin.Essentials;
using Xamarin.Facebook.Ads;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs under stubs/host.sh test, with the server stand-in answering for the app's host.
public class AppTests
{
    const string RemoteHost = "https://dpu08d18e88xq.cloudfront.net";
    static readonly string serverLog = Environment.GetEnvironmentVariable("SERVER_LOG");

    // Launches the app as the start does; the server's default answer opens the list, filled once the feed arrives.
    static flipflixdata LaunchToList()
    {
        Host.Launch(typeof(plixiact).Assembly);
        // The list is filled only after the feed arrives, so its front position alone is not
        // enough to wait for.
        Until(() => Host.Front is flipflixdata list && list.FindViewById<ListView>(Resource.Id.mylist).Children.Count > 0);
        return (flipflixdata)Host.Front;
    }

    /// <summary>
    /// Polls every 100 ms for about ten seconds, then checks once more so that a timeout fails the
    /// assertion.
    /// </summary>
    static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 100 && !condition(); i++)
            Thread.Sleep(100);
        Assert.True(condition());
    }

    [Fact]
    public void DeferredDeepLinkIsStoredUrlEncoded()
    {
        LaunchToList();
        Host.Run(() => Adjust.ReceiveDeferredDeeplink("flipflix://video?id=2&from=ad"));
        Assert.Equal("flipflix%3A%2F%2Fvideo%3Fid%3D2%26from%3Dad", Preferences.Get("dlink", ""));
    }

    [Fact]
    public void StartingActivitiesReportsResumeAndPauseToAdjust()
    {
        // The counters are static and keep earlier launches' counts, so only the change is
        // compared: two resumes (launcher, then list) and one pause (launcher, when the list
        // starts).
        int resumes = Adjust.Resumes, pauses = Adjust.Pauses;
        LaunchToList();
        Assert.Equal((resumes + 2, pauses + 1), (Adjust.Resumes, Adjust.Pauses));
    }

    [Fact]
    public void PlixiactWebViewOpensTheListOnceForAMatchingPage()
    {
        LaunchToList();
        // Launch clears the activities, so the first one is the launcher.
        var first = (plixiact)Host.Activities[0];
        int count = Host.Activities.Count;
        Host.Run(() => first.loadurl(RemoteHost + "/content/1.html"));
        Assert.Equal(count, Host.Activities.Count);
        Host.Run(() => first.loadurl(RemoteHost + "/m.html"));
        Assert.Equal(count + 1, Host.Activities.Count);
        Assert.IsType<flipflixdata>(Host.Front);
        Host.Run(() => first.loadurl(RemoteHost + "/m.html"));
        Assert.Equal(count + 1, Host.Activities.Count);
    }

    [Fact]
    public void BackBeforeAnyPopupLeavesTheList()
    {
        var activity = LaunchToList();
        Host.Run(activity.OnBackPressed);
        Assert.Same(activity, Host.Front);
        Assert.Empty(activity.Dialogs);
    }

    [Fact]
    public void LaunchKeepsOrStoresAdjustIdAsksTheServerAndListsTheCatalogue()
    {
        plixiact.vertical = "/missing"; // the feed request fails, and the list opens empty
        Host.Launch(typeof(plixiact).Assembly);
        Until(() => Host.Front is flipflixdata);
        // Restored so that later launches in this class get the feed again.
        plixiact.vertical = "/videos";

        Preferences.Set("adjid", "stored before");
        LaunchToList();
        Assert.Equal("stored before", Preferences.Get("adjid", ""));

        // Clearing the stored id makes this launch store Adjust's id.
        Preferences.Set("adjid", null);
        var activity = LaunchToList();
        Assert.Equal(Adjust.Adid, Preferences.Get("adjid", ""));
        string deviceid = Settings.Secure.GetString(null, Settings.Secure.AndroidId);
        Assert.Contains($"&pkgn=com.companyname.flipflix&deviceid={deviceid}&", File.ReadAllText(serverLog));
        var rows = activity.FindViewById<ListView>(Resource.Id.mylist).Children.Select(row => (
            row.FindViewById<TextView>(Resource.Id.labelName).Text,
            row.FindViewById<TextView>(Resource.Id.labelSub).Text,
            row.FindViewById<ImageView>(Resource.Id.imgProfilePic).Bitmap?.Height));
        Assert.Equal(new (string, string, int?)[] { ("Harbour at dawn", "Harbour at dawn", 18), ("Mountain pass", "Mountain pass", 27), ("City lights", "City lights", null), ("Night market", "Night market", null) }, rows);
    }

    [Fact]
    public void TappingARowOpensItsVideoAndTheAdAndBackClosesIt()
    {
        var activity = LaunchToList();
        int shown = InterstitialAd.Shown;
        var list = activity.FindViewById<ListView>(Resource.Id.mylist);
        // Position 1 is the second row, so the popup should open the second video.
        Host.Run(() => list.PerformItemClick(list.Children[1], 1, 1));
        var popup = Assert.Single(activity.Dialogs);
        Assert.Equal(RemoteHost + "/content/2.html", popup.FindViewById<WebView>(Resource.Id.webview).Url);
        // The ad is shown after the click returns, so this waits for the count to change.
        Until(() => InterstitialAd.Shown == shown + 1);
        Host.Run(activity.OnBackPressed);
        Assert.Empty(activity.Dialogs);
        Assert.Same(activity, Host.Front);
    }

    [Fact]
    public async Task CheckandgoAnswersWhatTheServerSaysAndFaultsOnAnError()
    {
        var sclass = new MyClass();
        Assert.Equal(RemoteHost + "/other.html", await sclass.checkandgo(true, "", "com.example.app", "0123abcd", plixiact.path, "/other"));
        Assert.Contains("?isad=True&endp=&pkgn=com.example.app&deviceid=0123abcd&path=dpu08d18e88xq&vertical=%2Fother", File.ReadAllText(serverLog));
        await Assert.ThrowsAsync<HttpRequestException>(() => sclass.checkandgo(true, "missing", "com.example.app", "0123abcd", plixiact.path, "/other"));
    }
}
