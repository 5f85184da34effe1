/*
 * Carries the device, app and session fields of an online request as a data contract whose wire
 * names match the property names. Three constructors fill overlapping subsets: one sets all
 * nineteen fields, one only the first eight (AI to PAN), and one only the last ten (SW to PN),
 * with AS left null in the last two and any field a constructor skips staying null. The Order
 * values are shared in pairs (6, 7 and 8 each appear twice), and data-contract serializers break
 * such ties alphabetically, so Order 6 writes MA before SW and Order 8 writes AN before AS.
 */
using System;
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects
{
    [DataContract(Namespace = "")]
    public class RequestOnline
    {
        /// <summary>
        /// The result does not depend on the _MA and _AS arguments: MA is always set to an empty
        /// string and AS is read from DeviceDataController.AppProductID.
        /// </summary>
        public RequestOnline(string _AI, string _SID, string _SV, string _SA, string _FV, string _CA, string _MA, string _PAN, string _AS, string _SW, string _SH, string _AN, string _AV, string _D, string _SM, string _O, string _SY, string _V, string _PN)
        {
            AI = _AI;
            SID = _SID;
            SV = _SV;
            SA = _SA;
            FV = _FV;
            CA = _CA;
            MA = "";
            PAN = _PAN;
            AS = DeviceDataController.AppProductID;
            SW = _SW;
            SH = _SH;
            AN = _AN;
            AV = _AV;
            D = _D;
            SM = _SM;
            O = _O;
            SY = _SY;
            V = _V;
            PN = _PN;
        }

        /// <summary>
        /// Leaves AS and the ten fields from SW to PN null; unlike the full constructor, MA here is
        /// taken from its argument.
        /// </summary>
        public RequestOnline(string _AI, string _SID, string _SV, string _SA, string _FV, string _CA, string _MA, string _PAN)
        {
            AI = _AI;
            SID = _SID;
            SV = _SV;
            SA = _SA;
            FV = _FV;
            CA = _CA;
            MA = _MA;
            PAN = _PAN;
        }

        /// <summary>
        /// Sets only the ten fields from SW to PN; AI through AS stay null.
        /// </summary>
        public RequestOnline(string _SW, string _SH, string _AN, string _AV, string _D, string _SM, string _O, string _SY, string _V, string _PN)
        {
            SW = _SW;
            SH = _SH;
            AN = _AN;
            AV = _AV;
            D = _D;
            SM = _SM;
            O = _O;
            SY = _SY;
            V = _V;
            PN = _PN;
        }


        [DataMember(Name = "AI", Order = 0)]
        public string AI { get; set; }//appid
        [DataMember(Name = "SID", Order = 1)]
        public string SID { get; set; }//sessionid
        [DataMember(Name = "SV", Order = 2)]
        public string SV { get; set; }//SDK version
        [DataMember(Name = "SA", Order = 3)]
        public string SA { get; set; }//SDK应用类型  silverlight/wp 
        [DataMember(Name = "FV", Order = 4)]
        public string FV { get; set; }//Framework version  产品版本号
        [DataMember(Name = "CA", Order = 5)]
        public string CA { get; set; }//渠道
        [DataMember(Name = "MA", Order = 6)]
        public string MA { get; set; }//MAC地址
        [DataMember(Name = "PAN", Order = 7)]
        public string PAN { get; set; }//包名
        [DataMember(Name = "AS", Order = 8)]
        public string AS { get; set; }//广告渠道ID//CalnoNoCode
        /// <summary>
        /// Shares Order 6 with MA; SH and AN below likewise share Orders 7 and 8 with PAN and AS.
        /// </summary>
        [DataMember(Name = "SW", Order = 6)]
        public string SW { get; set; }//屏幕宽
        [DataMember(Name = "SH", Order = 7)]
        public string SH { get; set; }//屏幕高
        [DataMember(Name = "AN", Order = 8)]
        public string AN { get; set; }//client_name//应用名称
        [DataMember(Name = "AV", Order = 9)]
        public string AV { get; set; }//client_version//应用版本
        [DataMember(Name = "D", Order = 10)]
        public string D { get; set; }//device_id//设备标识
        [DataMember(Name = "SM", Order = 11)]
        public string SM { get; set; }//Screen Metrics 分辨率
        [DataMember(Name = "O", Order = 12)]
        public string O { get; set; }//Online State 是否在线
        [DataMember(Name = "SY", Order = 13)]
        public string SY { get; set; }//Operating System 操作系统  android/ios/wp
        [DataMember(Name = "V", Order = 14)]
        public string V { get; set; }//Operating Version 系统版本
        [DataMember(Name = "PN", Order = 15)]
        public string PN { get; set; }//Phone Manufacturer 手机厂商

    }
}
