/*
 * Serialization model for an ad show request, holding the ad ID plus the longitude and latitude
 * held in RequestDataController when the object is built.
 */
using System.Runtime.Serialization;
namespace Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects
{
    /// <summary>
    /// 请求广告展示Request Model
    /// </summary>
    [DataContract(Namespace = "")]
    public class RequestADShow
    {
        /// <summary>
        /// 数据内容ID
        /// </summary>
        [DataMember(Name ="ID")]
        public string ID { get; set; }

        /// <summary>
        /// 数据内容LO(经度)
        /// </summary>
        [DataMember(Name = "LO")]
        public string LO { get; set; }

        /// <summary>
        /// 数据内容LA(纬度)
        /// </summary>
        [DataMember(Name = "LA")]
        public string LA { get; set; }

        /// <summary>
        /// Coordinates are copied once, here; they are empty strings until a position has been
        /// stored, and later updates do not reach an existing instance.
        /// </summary>
        public RequestADShow(string _ID)
        {
            this.ID = _ID;
            LA = RequestDataController.Latitude;
            LO = RequestDataController.Longitude;
        }

    }
}
