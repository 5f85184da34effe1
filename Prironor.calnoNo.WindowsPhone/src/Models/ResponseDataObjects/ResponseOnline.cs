/*
 * Data contracts for a response read from the keys STEP, CF, MSG, FV, HN, RL and NU. All of these
 * are strings except RL, which maps to a nested RL object with five string fields. The empty
 * namespace lets element names match without a namespace prefix. Each DataMember name fixes the
 * wire key, separate from the property name.
 */
using System.Runtime.Serialization;
using Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects;

namespace Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects
{
    [DataContract(Namespace = "")]
    public class ResponseOnline
    {

        //STEP
        [DataMember(Name = "STEP")]
        public string STEP
        {
            get;
            set;
        }

        //CF
        [DataMember(Name = "CF")]
        public string CF
        {
            get;
            set;
        }

        //MSG
        [DataMember(Name = "MSG")]
        public string MSG
        {
            get;
            set;
        }
      

        //FV
        [DataMember(Name = "FV")]
        public string FV
        {
            get;
            set;
        }

        //HN
        [DataMember(Name = "HN")]
        public string HN
        {
            get;
            set;
        }

        //RL
        [DataMember(Name = "RL")]
        public RL RList
        {
            get;
            set;
        }

        //NU
        [DataMember(Name = "NU")]
        public string NU
        {
            get;
            set;
        }

    }

    /// <summary>
    /// The nested object under the RL key. Its keys match its property names only because each Name
    /// is given explicitly. Any key missing from the payload leaves its property null.
    /// </summary>
    [DataContract(Namespace = "")]
    public class RL
    {
        [DataMember(Name = "ad_conner")]
        public string ad_conner
        {
            get;
            set;
        }

        [DataMember(Name = "banner_fg")]
        public string banner_fg
        {
            get;
            set;
        }

        [DataMember(Name = "banner_bg")]
        public string banner_bg
        {
            get;
            set;
        }

        [DataMember(Name = "img_close")]
        public string img_close
        {
            get;
            set;
        }

        [DataMember(Name = "close")]
        public string close
        {
            get;
            set;
        }
    }
}
