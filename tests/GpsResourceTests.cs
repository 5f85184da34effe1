/*
 * Tests position reporting and resource caching against the recorded server lines. The GPS test
 * checks the coordinates sent and the region reported after them, then a second test shows that
 * GPS off or an emulator sends nothing. The last test runs the phone twice, keeping isolated
 * storage for the second run, and checks that banner background resources are fetched only the
 * first time.
 */
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using Xunit;

namespace Tests
{
    public class GpsResourceTests
    {
        const string Sdk = "Prironor.calnoNo.WindowsPhone.";

        [Fact]
        public void GpsReportsThePositionThenTheRegion()
        {
            // German culture writes decimals with a comma; setting the default for new threads
            // checks that the coordinates are still sent with a point. The finally block resets it
            // so other tests keep the usual culture.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                using var phone = new PhoneRun(new[] { "PHONE_GPS=39.92894,116.38837" });
                PhoneRun.Until(() => Server.Lines("geolocation/pca").Length == 1);
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
            string ll = Server.Lines("geolocation/ll").Single();
            // 39.92894 is sent as 39.9289 and 116.38837 as 116.3883, four decimal places.
            Assert.Contains("\"LA\":\"39.9289\"", ll);
            Assert.Contains("\"LO\":\"116.3883\"", ll);
            string pca = Server.Lines("geolocation/pca").Single();
            Assert.Contains("\"A\":\"Dongcheng\"", pca);
            Assert.Contains("\"C\":\"Beijing\"", pca);
            Assert.Contains("\"P\":\"Beijing\"", pca);
        }

        [Fact]
        public void NoPositionIsSentWithGpsOffOrOnAnEmulator()
        {
            // beforeStart switches GPSMode to GPS_OFF before the host starts, so the timer never
            // runs and no geolocation line appears.
            using (var phone = ServerTests.SignedIn(new[] { "PHONE_GPS=39.9289,116.3883" },
                p => p.Set(Sdk + "Models.RequestDataController", "GPSMode", p.Enum(Sdk + "Models.GPSState", "GPS_OFF"))))
            {
                phone.Do("wait 1");
                Assert.False((bool)((dynamic)phone.Get(Sdk + "Models.RequestDataController", "GPSTimer")).IsEnabled);
                Assert.Empty(Server.Lines("geolocation"));
            }
            using (var phone = ServerTests.SignedIn(new[] { "PHONE_GPS=39.9289,116.3883", "PHONE_EMULATOR=1" }))
            {
                phone.Do("wait 1");
                Assert.Empty(Server.Lines("geolocation"));
            }
        }

        [Fact]
        public void ResourcesAreDownloadedStoredAndShownFromStorageNextTime()
        {
            // The first pass starts with empty storage; the second keeps what the first stored.
            foreach (bool again in new[] { false, true })
            {
                using var phone = new PhoneRun(keepStorage: again);
                dynamic banner = phone.Element("X_GHAdView");
                phone.UI(() => banner.BackgroundMode = (dynamic)phone.Enum(Sdk + "Models.CalnoNoViewBGState", "BG_ON"));
                PhoneRun.Until(() => phone.Do("screen").Contains("Border name=bd_bg background=image"));
                // The first run sends FV 0 and downloads five resources; the second sends FV 2 and
                // downloads none, yet banner_bg still exists and the background still shows.
                Assert.Contains(again ? "\"FV\":\"2\"" : "\"FV\":\"0\"", Server.Lines("rest/online").Single());
                Assert.Equal(again ? 0 : 5, Server.Lines("ad.adservice.example/res/").Length);
                using var store = IsolatedStorageFile.GetUserStoreForApplication();
                Assert.True(store.FileExists("banner_bg"));
            }
        }
    }
}
