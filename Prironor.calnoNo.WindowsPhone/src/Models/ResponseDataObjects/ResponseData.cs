/*
 * Reply model deserialized from the service; RequestDataController branches on CF, where "1"
 * continues, and on STEP, where "100" triggers reverse geocoding.
 */
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects
{
    [DataContract(Namespace = "")]
    public class ResponseData
    {
        /// <summary>
        /// 响应数据：状态值
        /// </summary>
        [DataMember(Name="STEP")]
        public string STEP { get; set; }

        /// <summary>
        /// 响应数据：交互状态
        /// </summary>
        [DataMember(Name = "CF")]
        public string CF { get; set; }

        [DataMember(Name="MSG")]
        public string MSG { get; set; }
    }
}
