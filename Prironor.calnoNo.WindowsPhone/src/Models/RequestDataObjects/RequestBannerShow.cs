/*
 * Data contract for the banner-show report, sent as JSON with members named ID, LO and LA: the ad
 * ID plus the device's longitude and latitude strings.
 */
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects
{
    [DataContract(Namespace = "")]
    public class RequestBannerShow
    {
        [DataMember(Name = "ID")]
        public string ID
        {
            get;
            set;
        }

        [DataMember(Name = "LO")]
        public string LO
        {
            get;
            set;
        }

        [DataMember(Name = "LA")]
        public string LA
        {
            get;
            set;
        }

        public RequestBannerShow()
        {
        }

        public RequestBannerShow(string _ID)
        {
            this.ID = _ID;
            // The coordinates are copied from RequestDataController when the object is built, so a
            // later position refresh does not change a request that already exists.
            this.LA = RequestDataController.Latitude;
            this.LO = RequestDataController.Longitude;
        }
    }
}
