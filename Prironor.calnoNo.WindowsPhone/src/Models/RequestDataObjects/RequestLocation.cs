/*
 * Serialization model for province, city and area, filled from RequestDataController's static
 * fields, which hold "0" until a reverse geocode succeeds.
 */
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects
{
    [DataContract(Namespace = "")]
    public class RequestLocation
    {
        /// <summary>
        /// 数据内容P(省)
        /// </summary>
        [DataMember(Name = "P")]
        public string P { get; set; }

        /// <summary>
        /// 数据内容C(市/县)
        /// </summary>
        [DataMember(Name = "C")]
        public string C { get; set; }

        /// <summary>
        /// 数据内容A(区)
        /// </summary>
        [DataMember(Name = "A")]
        public string A { get; set; }

        /// <summary>
        /// Values are copied at construction time, so later changes to the static fields do not
        /// affect this instance.
        /// </summary>
        public RequestLocation()
        {
            P = RequestDataController.Province;
            C = RequestDataController.City;
            A = RequestDataController.Area;
        }
    }
}
