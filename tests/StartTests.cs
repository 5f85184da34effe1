/*
 * Drives the app through a PhoneRun session by sending text commands (screen, tap, back, go, wait)
 * and asserting on the screen text that comes back. Each test opens its own session with using, so
 * the session is disposed when the test ends, and one test passes an environment setting to run
 * without a network.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        /// <summary>
        /// Counts literal occurrences, because Escape stops characters such as dots from acting as
        /// regex syntax; for example, "a.b" in "a.b axb" counts 1, not 2.
        /// </summary>
        public static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        /// <summary>
        /// Single throws if no line, or more than one line, starts with "tray:".
        /// </summary>
        public static string Tray(string screen) => screen.Split('\n').Single(l => l.StartsWith("tray:"));

        [Fact]
        public void StartShowsMainPageWithItsBanner()
        {
            using var phone = new PhoneRun();
            string screen = phone.Do("screen");
            Assert.StartsWith("page: PanoramaApp2.MainPage", screen);
            Assert.Contains("CalnoNoView name=X_GHAdView", screen);
        }

        [Fact]
        public void TapsOpenTheTimetableAndADatedPageAndBackReturns()
        {
            using var phone = new PhoneRun();
            phone.Do("tap textBlock1");
            Assert.StartsWith("page: PanoramaApp2.Aoyun.jinpaishikebiao", phone.Do("screen"));
            phone.Do("tap 808");
            string gold = phone.Do("screen");
            Assert.StartsWith("page: PanoramaApp2.GoldPages.GoldAdPage808", gold);
            Assert.Equal(2, Count(gold, "CalnoNoView"));
            phone.Do("back");
            Assert.StartsWith("page: PanoramaApp2.Aoyun.jinpaishikebiao", phone.Do("screen"));
            phone.Do("back");
            Assert.StartsWith("page: PanoramaApp2.MainPage", phone.Do("screen"));
            phone.Do("go /PanoramaApp2;component/AoPages/AoAdPage805.xaml");
            string ao = phone.Do("screen");
            Assert.StartsWith("page: PanoramaApp2.AoPages.AoAdPage805", ao);
            Assert.Equal(2, Count(ao, "CalnoNoView"));
            // Reads a static delegate through Get and expects exactly two subscribed handlers at
            // this point.
            Assert.Equal(2, ((Delegate)phone.Get("Prironor.calnoNo.WindowsPhone.Tools.RequestController", "SDKExit")).GetInvocationList().Length);
        }

        [Fact]
        public void DataUpdateWithoutNetworkAsksToCheckIt()
        {
            using var phone = new PhoneRun(new[] { "PHONE_NO_NETWORK=1" });
            phone.Do("tap button1");
            Assert.Equal("tray: text=\"请检查网络连接\" visible=True", Tray(phone.Do("screen")).Trim());
            // After this wait, the tray line must report visible=False.
            phone.Do("wait 5.5");
            Assert.Contains("visible=False", Tray(phone.Do("screen")));
        }
    }
}
