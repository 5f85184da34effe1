/*
 * Request payload serialized with the unqualified element names P, C, A, LO and LA. The
 * constructor fills every field from the static values of RequestDataController, so each instance
 * is a snapshot of those values at creation.
 */
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects
{
    [DataContract(Namespace = "")]
    public class RequestAD
    {

        [DataMember(Name = "P")]
        public string P
        {
            get;
            set;
        }
        
        [DataMember(Name = "C")]
        public string C
        {
            get;
            set;
        }

        [DataMember(Name = "A")]
        public string A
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



        /// <summary>
        /// Values are read once here. Later changes to RequestDataController do not reach an
        /// existing instance unless its properties are set again.
        /// </summary>
        public RequestAD()
        {
            P = RequestDataController.Province;
            C = RequestDataController.City;
            A = RequestDataController.Area;
            LA = RequestDataController.Latitude;
            LO = RequestDataController.Longitude;
            
        }
    }
}
