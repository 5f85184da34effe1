/*
 * Serializable payload with only LA and LO. Both are read from RequestDataController's Latitude
 * and Longitude when the object is constructed.
 */
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects
{
    [DataContract(Namespace = "")]
    public class RequestLongLat
    {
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

        public RequestLongLat()
        {
            LA = RequestDataController.Latitude;
            LO = RequestDataController.Longitude;
        }
    }
}
