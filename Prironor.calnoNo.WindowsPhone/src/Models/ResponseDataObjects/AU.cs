/*
 * Holds three strings, ADDR, SUB and BODY. The DataMember names are the keys the serializer
 * matches, so renaming the properties keeps the same wire format.
 */
namespace Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects
{
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    public class AU
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "ADDR")]
        public string ADDR { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "SUB")]
        public string SUB { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "BODY")]
        public string BODY { get; set; }
    }
}
