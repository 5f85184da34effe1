/*
 * Tests the SDK's exchanges with the server: signing in, loading and showing banners, refresh
 * timing, error handling and the debug log. SignedIn starts a phone and waits for the first
 * banner/show report, and most tests build on it. They drive the banner through UI calls and
 * static members reached by reflection, then check Server.Lines, raised events and the screen.
 * Tray comes from StartTests.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Xunit;
using static Tests.StartTests;

namespace Tests
{
    public class ServerTests
    {
        const string Sdk = "Prironor.calnoNo.WindowsPhone.";

        /// <summary>
        /// One banner/show line marks a finished sign-in with a banner on show.
        /// </summary>
        public static PhoneRun SignedIn(string[] settings = null, Action<PhoneRun> beforeStart = null)
        {
            var phone = new PhoneRun(settings, beforeStart: beforeStart);
            PhoneRun.Until(() => Server.Lines("banner/show").Length == 1);
            return phone;
        }

        [Fact]
        public void DataUpdateSavesTheMedalData()
        {
            using var phone = new PhoneRun();
            // button1 starts the data update; afterwards the saved aoyun.xml must equal the
            // server's file byte for byte.
            phone.Do("tap button1");
            PhoneRun.Until(() => phone.Do("screen").Contains("数据更新完成"));
            Assert.Contains("[umeng] onEvent dataupdate", phone.Output);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var file = store.OpenFile("aoyun.xml", FileMode.Open))
            {
                var saved = new MemoryStream();
                file.CopyTo(saved);
                Assert.Equal(File.ReadAllBytes(Path.Combine(Server.Www, "data.example/aoyun/aoyun.xml")), saved.ToArray());
            }
            // After 5.5 seconds the tray must be hidden again.
            phone.Do("wait 5.5");
            Assert.Contains("visible=False", Tray(phone.Do("screen")));
        }

        [Fact]
        public void DataUpdateFailureLetsTheUserTryAgain()
        {
            // With the data folder removed the update fails, and button1 must not remain disabled.
            using var phone = new PhoneRun(www: Server.WwwWithout("data.example"));
            phone.Do("tap button1");
            PhoneRun.Until(() => phone.Do("screen").Contains("数据更新失败,请重试"));
            Assert.DoesNotContain("name=button1 enabled=False", phone.Do("screen"));
        }

        [Fact]
        public void BannerSignsInLoadsItsPageAndReportsTheView()
        {
            using var phone = SignedIn();
            Assert.Contains("\"AI\":\"1388883d-9178-46d9-b5cd-fa99ee278171\"", Server.Lines("rest/online").Single());
            Assert.Single(Server.Lines("rest/ads"));
            Assert.Contains("source=http://ad.adservice.example/banners/1001.html", phone.Do("screen"));
            Assert.True(phone.Raised("new AD"));
            Assert.True(phone.Raised("ADLoadCompleted"));
            PhoneRun.Until(() => (int)phone.Get(Sdk + "Tools.LogTools", "BannerShowCount") == 1);
        }

        [Fact]
        public void RefreshIsAutomaticThrottledAndStopsInManualMode()
        {
            using var phone = SignedIn();
            dynamic banner = phone.Element("X_GHAdView");
            // Calling NewAD right after sign-in counts as too frequent: an error event and no
            // second rest/ads request.
            phone.UI(() => { banner.NewAD(); return null; });
            Assert.True(phone.Raised("kAErrorFrequent"));
            Assert.Single(Server.Lines("rest/ads"));

            phone.UI(() =>
            {
                // A 15-second automatic interval must bring the next banner within the 25-second
                // wait.
                banner.CalnoNoRefreshInterval = 15.0;
                banner.CalnoNoRefreshMode = (dynamic)phone.Enum(Sdk + "Models.RefreshMode", "REFRESH_MODE_AUTO");
                return null;
            });
            PhoneRun.Until(() => phone.Do("screen").Contains("banners/1002.html"), 25);
            Assert.Equal(2, Server.Lines("rest/ads").Length);

            phone.UI(() => banner.CalnoNoRefreshMode = (dynamic)phone.Enum(Sdk + "Models.RefreshMode", "REFRESH_MODE_MANUAL"));
            // Waiting 17 seconds, longer than the interval, proves manual mode sends no third
            // request.
            phone.Do("wait 17");
            Assert.Equal(2, Server.Lines("rest/ads").Length);
        }

        [Fact]
        public void ErrorsEndTheSdkOrSignInAgain()
        {
            using (var phone = SignedIn())
            {
                dynamic banner = phone.Element("X_GHAdView");
                // The network is switched off only for this NewAD call; the network error must
                // remove the CalnoNoView from the screen.
                Environment.SetEnvironmentVariable("PHONE_NO_NETWORK", "1");
                try
                {
                    phone.UI(() => { banner.NewAD(); return null; });
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PHONE_NO_NETWORK", null);
                }
                Assert.True(phone.Raised("kAErrorNetworkError"));
                Assert.DoesNotContain("CalnoNoView", phone.Do("screen"));
            }

            using (var phone = SignedIn())
            {
                // An empty AppID with online disabled makes opening the page log the AppCode
                // message; each visit to the page would otherwise stack another retry handler, so
                // Tick must have exactly one.
                phone.Set(Sdk + "Models.RequestDataController", "AppID", "");
                phone.Set(Sdk + "Tools.RequestController", "IsOnline", phone.Enum(Sdk + "Models.OnlineState", "Online_Disabled"));
                phone.Do("go /PanoramaApp2;component/AoPages/AoAdPage805.xaml");
                Assert.Contains("您的AppCode设置错误.", phone.Get(Sdk + "Tools.LogTools", "DebugMsgText").ToString());
                Assert.Equal(1, Count(phone.Do("screen"), "CalnoNoView"));
                phone.Do("go /PanoramaApp2;component/AoPages/AoAdPage805.xaml");
                phone.Do("go /PanoramaApp2;component/AoPages/AoAdPage805.xaml");
                Assert.DoesNotContain("unhandled exception", phone.Output);
                object timer = phone.Get(Sdk + "Tools.RequestController", "ReTryOnlineTimer");
                var tick = (Delegate)timer.GetType().GetField("Tick", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(timer);
                Assert.Single(tick.GetInvocationList());
            }

            string www = Server.WwwWithout();
            // The first banner page is linked to a file that does not exist; the next banner must
            // still show, and its report carries ID 1001.
            File.CreateSymbolicLink(Path.Combine(www, "ad.adservice.example/banners/1000.html"), "missing.html");
            using (var phone = new PhoneRun(www: www))
            {
                PhoneRun.Until(() => Server.Lines("banners/1000.html").Length == 1 && (bool)phone.Get(Sdk + "Tools.RequestController", "RequestCompleted"));
                dynamic banner = phone.Element("X_GHAdView");
                // Moving PreviousRequest 20 seconds back lets NewAD pass the frequency check.
                phone.Set(Sdk + "Tools.RequestController", "PreviousRequest", DateTime.Now.AddSeconds(-20));
                phone.UI(() => { banner.NewAD(); return null; });
                PhoneRun.Until(() => Server.Lines("banner/show").Length > 0);
                phone.Do("wait 0.5");
                Assert.Contains("\"ID\":\"1001\"", Server.Lines("banner/show").Single());
            }

            using (var phone = SignedIn())
            {
                dynamic banner = phone.Element("X_GHAdView");
                phone.UI(() => banner.CalnoNoRefreshMode = (dynamic)phone.Enum(Sdk + "Models.RefreshMode", "REFRESH_MODE_MANUAL"));
                // Restarting the server process clears its lines; the NewAD that follows gets a
                // server error, and a single rest/online line then proves the SDK signed in anew.
                Server.Start(Server.Www);
                phone.Do("wait 15");
                phone.UI(() => { banner.NewAD(); return null; });
                PhoneRun.Until(() => phone.Raised("kAErrorServerError"));
                PhoneRun.Until(() => Server.Lines("banner/show").Length == 1, 40);
                Assert.Single(Server.Lines("rest/online"));
            }

            // With the banners folder removed, no ad can be filled.
            using (var phone = new PhoneRun(www: Server.WwwWithout("ad.adservice.example/banners")))
            {
                PhoneRun.Until(() => phone.Raised("kAErrorNoAdFill"));
            }
        }

        [Fact]
        public void DebugModeKeepsTheSdkLog()
        {
            using var phone = new PhoneRun();
            dynamic banner = phone.Element("X_GHAdView");
            dynamic log = phone.Get(Sdk + "Tools.LogTools", "DebugMsgText");
            // With debug off and the log cleared, sign-in must write nothing; once debug is on,
            // the too-frequent NewAD writes its message.
            phone.UI(() => { banner.EnabledDebug = false; log.Clear(); return null; });
            PhoneRun.Until(() => Server.Lines("banner/show").Length == 1);
            Assert.Equal("", log.ToString());
            phone.UI(() => { banner.EnabledDebug = true; banner.NewAD(); return null; });
            Assert.Contains("对不起，广告刷新过快，请稍后再尝试.", log.ToString());
        }
    }
}
