/*
 * Serialization model that carries only an ad ID, written under the data member name "ID" with an
 * empty XML namespace.
 */
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects
{
    /// <summary>
    /// 请求数据：终止广告+广告关闭（外链Link）状态Request Model
    /// </summary>
    [DataContract(Namespace = "")]
    public class RequestADShowFinished
    {
        /// <summary>
        /// 数据内容ID
        /// </summary>
        [DataMember(Name="ID")]
        public string ID { get; set; }

        public RequestADShowFinished(string _ID)
        {
            this.ID = _ID;
        }
    }
}
