/*
 * Tests the bridge that lets the banner page's script reach native phone features. Each test
 * starts a PhoneRun, usually through ServerTests.SignedIn, and sends a notify command holding an
 * action, a URL-encoded JSON argument and a callback id. It then looks for the resultForCallback
 * script on the host's screen, or for the line a launcher printed to Output. Server.Lines confirms
 * the click, finish and show reports the SDK sends. Every PhoneRun restarts the server process,
 * which clears the recorded lines, so counts such as Assert.Single cover only the current run.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using StbImageSharp;
using Xunit;

namespace Tests
{
    /// <summary>The banner page's script calls: "action;url-encoded JSON;callback id" to the banner's browser.</summary>
    public class BridgeTests
    {
        /// <summary>
        /// Sends one bridge message and returns the screen printed straight after it, so callbacks
        /// that answer at once can be checked from the return value.
        /// </summary>
        static string Notify(PhoneRun phone, string action, string json, string callback = "cb")
        {
            // The JSON is URL-encoded so that a semicolon or space inside it cannot split the
            // three semicolon-separated parts.
            phone.Do("notify 0 " + action + ";" + WebUtility.UrlEncode(json) + ";" + callback);
            return phone.Do("screen");
        }

        [Fact]
        public void VersionLocationDeviceInfoAndStoredDataAreCalledBack()
        {
            using var phone = ServerTests.SignedIn();
            // Version and location answer immediately with fixed objects; this run sets no
            // PHONE_GPS value, and location comes back with empty lon and lat.
            Assert.Contains("script: resultForCallback(v, [{\"version\":\"1.2\"}])", Notify(phone, "version", "{}", "v"));
            Assert.Contains("script: resultForCallback(l, [{\"lon\":\"\",\"lat\":\"\"}])", Notify(phone, "location", "{}", "l"));
            // The whole callback argument is captured first, then its sessionId is pulled out and
            // must appear as the req cookie of RequestDataController, tying the device info to the
            // signed-in session.
            string info = Regex.Match(Notify(phone, "deviceInfo", "{}", "d"), @"resultForCallback\(d, (.*)\)").Groups[1].Value;
            string session = Regex.Match(info, "\"sessionId\":\"([^\"]+)\"").Groups[1].Value;
            Assert.Contains("req=" + session + ";", (string)phone.Get("Prironor.calnoNo.WindowsPhone.Models.RequestDataController", "Cookies"));
            Assert.Contains("\"os\":\"WP\"", info);
            // setData stores BODY under the key given in SUB, and getData with the same SUB reads
            // it back; the expected text has a space after the colon, unlike the other callbacks.
            Notify(phone, "setData", "{\"SUB\":\"score\",\"BODY\":\"42\"}");
            Assert.Contains("script: resultForCallback(g, [{\"score\": \"42\"}])", Notify(phone, "getData", "{\"SUB\":\"score\"}", "g"));
            // An unknown action, and a message that has only the action without its JSON and
            // callback parts, must both leave the screen as it was and raise no unhandled
            // exception.
            string before = phone.Do("screen");
            Assert.Equal(before, Notify(phone, "nosuchaction", "{}"));
            phone.Do("notify 0 version");
            Assert.Equal(before, phone.Do("screen"));
            Assert.DoesNotContain("unhandled exception", phone.Output);
        }

        [Fact]
        public void SensorsOpenReportAndClose()
        {
            // The settings give the accelerometer reading as x,y,z and the compass heading that
            // the phone host reports.
            using var phone = ServerTests.SignedIn(new[] { "PHONE_ACCELEROMETER=0.5,0,-1", "PHONE_COMPASS=90" });
            // Prepare and open answer true at once; readings arrive only after the half-second
            // wait, as further callbacks with the same ids a and c.
            Assert.Contains("resultForCallback(a, [{\"prepare\":\"true\"}])", Notify(phone, "accelerometer", "{\"ADDR\":\"prepare\"}", "a"));
            Assert.Contains("resultForCallback(a, [{\"open\":\"true\"}])", Notify(phone, "accelerometer", "{\"ADDR\":\"open\"}", "a"));
            Assert.Contains("resultForCallback(c, [{\"open\":\"true\"}])", Notify(phone, "compass", "{\"ADDR\":\"open\"}", "c"));
            phone.Do("wait 0.5");
            string screen = phone.Do("screen");
            Assert.Contains("resultForCallback(a, [{\"x\":\"0.5\",\"y\":\"0\",\"z\":\"-1\"}])", screen);
            Assert.Contains("resultForCallback(c, [{\"heading\":\"90\"}])", screen);
            Notify(phone, "accelerometer", "{\"ADDR\":\"close\"}");
            Notify(phone, "compass", "{\"ADDR\":\"close\"}");
            // Closing the sensors leaves the manager's static accelerometer and compass members
            // null, read here by reflection.
            Assert.Null(phone.Get("Prironor.calnoNo.WindowsPhone.Tools.JSInterActions.JSInterActionManager", "accelerometer"));
            Assert.Null(phone.Get("Prironor.calnoNo.WindowsPhone.Tools.JSInterActions.JSInterActionManager", "compass"));
            // The ADDR of vibrator is the duration, printed as "vibrate 200 ms".
            Notify(phone, "vibrator", "{\"ADDR\":\"200\"}");
            Assert.Contains("[phone] vibrate 200 ms", phone.Output);
        }

        [Fact]
        public void LaunchersShowThePageValuesAndSmsReportsTheClickOnce()
        {
            using var phone = ServerTests.SignedIn();
            Notify(phone, "href", "{\"ADDR\":\"www.example.com/a\"}");
            Notify(phone, "market", "{\"ADDR\":\"app-42\"}");
            Notify(phone, "mailto", "{\"ADDR\":\"a@example.com\",\"SUB\":\"hi\",\"BODY\":\"text\"}");
            Notify(phone, "tel", "{\"ADDR\":\"10086\"}");
            // Two sms calls are sent; the output is checked for the second body, and after all
            // five launchers exactly one rest/ad/show report must exist.
            Notify(phone, "sms", "{\"ADDR\":\"10010\",\"BODY\":\"yes\"}");
            Notify(phone, "sms", "{\"ADDR\":\"10010\",\"BODY\":\"again\"}");
            string[] lines = phone.Output.Split('\n');
            Assert.Contains(lines, l => l.StartsWith("[phone] ") && l.Contains("http://www.example.com/a"));
            Assert.Contains(lines, l => l.StartsWith("[phone] ") && l.Contains("app-42"));
            Assert.Contains(lines, l => l.StartsWith("[phone] ") && l.Contains("a@example.com") && l.Contains("hi") && l.Contains("text"));
            Assert.Contains(lines, l => l.StartsWith("[phone] ") && l.Contains("10086"));
            Assert.Contains(lines, l => l.StartsWith("[phone] ") && l.Contains("10010") && l.Contains("again"));
            PhoneRun.Until(() => phone.Raised("ADClicked"));
            Assert.Single(Server.Lines("rest/ad/show"));
        }

        [Fact]
        public void CameraPhotoComesBackScaledAsAJpegDataUrl()
        {
            // This test does not sign in; the camera hands back the PNG named by the setting.
            using var phone = new PhoneRun(new[] { "PHONE_CAMERA_PHOTO=" + Path.Combine(Server.Www, "ad.adservice.example/images/photo.png") });
            // BODY width and height set the size of the returned photo, which comes back as a
            // base64 JPEG data URL; it is decoded below to prove it is 32 by 16.
            Notify(phone, "camera", "{\"BODY\":{\"width\":32,\"height\":16}}", "p");
            string screen = phone.Do("screen");
            string data = Regex.Match(screen, @"resultForCallback\(p, \[\{""camera"":""data:image/jpeg;base64,([^""]+)""").Groups[1].Value;
            ImageResult photo = ImageResult.FromMemory(Convert.FromBase64String(data));
            Assert.Equal((32, 16), (photo.Width, photo.Height));
        }

        [Fact]
        public void AdPageOpensReportsAndGoesBack()
        {
            using var phone = ServerTests.SignedIn();
            // loadAd opens ADView on the given page; ContentLoaded, ADClicked and one rest/ad/show
            // report follow.
            Notify(phone, "loadAd", "{\"ADDR\":\"http://ad.adservice.example/ads/1001.html\"}");
            PhoneRun.Until(() => phone.Raised("ContentLoaded"));
            string screen = phone.Do("screen");
            Assert.StartsWith("page: Prironor.calnoNo.WindowsPhone.Views.ADView", screen);
            Assert.Contains("source=http://ad.adservice.example/ads/1001.html", screen);
            PhoneRun.Until(() => phone.Raised("ADClicked"));
            Assert.Single(Server.Lines("rest/ad/show"));
            // Refresh reloads the ad page, so the server must record a second request for it.
            phone.Do("tap AppBarRefresh");
            PhoneRun.Until(() => Server.Lines("ads/1001.html").Length == 2);
            // A version message with only the encoded {} and no callback id is sent while the ad
            // page shows; the exception check below covers it.
            phone.Do("notify 0 version;%7B%7D");
            // The app-bar back and then the hardware back return to MainPage; the wait after the
            // first finish report gives a second one time to appear, and Assert.Single rejects it.
            phone.Do("tap AppBarBack");
            phone.Do("back");
            phone.Do("wait 0.5");
            Assert.StartsWith("page: PanoramaApp2.MainPage", phone.Do("screen"));
            PhoneRun.Until(() => Server.Lines("rest/ad/finish").Length > 0);
            phone.Do("wait 0.5");
            Assert.Single(Server.Lines("rest/ad/finish"));
            Assert.DoesNotContain("unhandled exception", phone.Output);
            Assert.True(phone.Raised("ContentUnloading") && phone.Raised("ContentUnloaded"));
        }

        [Fact]
        public void ImageViewerSavesZoomsAndReportsAFailedLoad()
        {
            // A new temporary folder for each run, so the saved photo.jpg can only come from this
            // test.
            string library = Path.Combine(Path.GetTempPath(), "library-" + Guid.NewGuid().ToString("N"));
            using var phone = new PhoneRun(new[] { "PHONE_MEDIA_LIBRARY=" + library });
            Notify(phone, "wallpaper", "{\"ADDR\":\"http://ad.adservice.example/images/photo.png\"}");
            // The Save button becomes enabled only once the image has loaded, so polling for it
            // waits out the download.
            PhoneRun.Until(() => phone.Do("screen").Contains("button Save \"保存\" enabled=True"));
            Assert.StartsWith("page: Prironor.calnoNo.WindowsPhone.Views.ViewImage", phone.Do("screen"));
            dynamic image = phone.Element("image");
            // The width after the pinch is measured rather than fixed; a double tap must then take
            // 40 off it, so a width of 300 must become 260.
            phone.Do("pinch image 1.5");
            double width = (double)phone.UI(() => (double)image.Width);
            Assert.False(double.IsNaN(width));
            phone.Do("doubletap ContentPanel");
            Assert.Equal(width - 40, (double)phone.UI(() => (double)image.Width));
            phone.Do("tap Save");
            // The success text names the saved file; its first two bytes FF D8 are the JPEG
            // start-of-image marker.
            Assert.Contains("photo.jpg图片保存成功！", phone.Output);
            byte[] saved = File.ReadAllBytes(Path.Combine(library, "photo.jpg"));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, saved.Take(2));

            phone.Do("back");
            // saveImg of a file the server lacks must show the Faild grid with its failure text
            // and enable the Refresh button.
            Notify(phone, "saveImg", "{\"ADDR\":\"http://ad.adservice.example/images/missing.png\"}");
            PhoneRun.Until(() => phone.Do("screen").Contains("button Refresh \"刷新\" enabled=True"));
            Assert.Matches("Grid name=Faild\\s*\\n\\s*TextBlock text=\"图片加载失败\"", phone.Do("screen"));
        }
    }
}
