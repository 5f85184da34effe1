/*
 * Describes one element of a response's IDL array: four string members, plus a nested AU object.
 */
namespace Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects
{
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    public class IDL
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "AA")]
        public string AA { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "ID")]
        public string ID { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "BU")]
        public string BU { get; set; }

        /// <summary>
        /// Read from the key AU but exposed as ActionURL. A response without that key leaves it
        /// null.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "AU")]
        public AU ActionURL { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "BT")]
        public string BT { get; set; }
    }
}
