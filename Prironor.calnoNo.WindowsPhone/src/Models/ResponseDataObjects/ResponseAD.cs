/*
 * Top-level response object: four string members plus an array of IDL entries.
 */
namespace Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects
{
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    public class ResponseAD
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "HN")]
        public string HN { get; set; }

        /// <summary>
        /// Read from the IDL key into IDList. When the key is absent the array stays null, not
        /// empty, so check it before iterating.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "IDL")]
        public IDL[] IDList { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "STEP")]
        public string STEP { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "CF")]
        public string CF { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "MSG")]
        public string MSG { get; set; }
    }
}
