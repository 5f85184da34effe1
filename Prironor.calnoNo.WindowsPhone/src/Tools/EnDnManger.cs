/*
 * Routes strings through one shared _EnDnBase instance: Entry passes the result of Encrypt to a
 * request callback, and Dntry passes the result of Decrypt to a consumer.
 */
using System;
using Prironor.calnoNo.WindowsPhone.Tools.Security;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    /// <summary>
    /// 数据加密解密管理器
    /// </summary>
    public class EnDnManger
    {
        private static EnDnBase _EnDnBase = new MtCalnoNoEntry();

        /// <summary>
        /// 数据加密解密入口
        /// </summary>
        public static void Entry(string _dataStr, Action<string,Action<string>,string> _action, Action<string> _targetAction, string requestURI)
        {
            // Any exception from Encrypt or from the invoked callback is swallowed, and a null or
            // empty result means the callback is never invoked, so the caller gets no signal
            // either way.
            try
            {
                var _encryptStr = _EnDnBase.Encrypt(_dataStr);
                if (!string.IsNullOrEmpty(_encryptStr))
                {
                    _action.Invoke(_encryptStr, _targetAction, requestURI);
                    _action = null;
                }
            }
            catch (Exception)
            {
                
            }
        }

        public static void Dntry(string _dataStr, Action<string> _action)
        {
            try
            {
                // The same rule holds for decrypted data: empty results and exceptions are dropped
                // silently.
                var _encryptStr = _EnDnBase.Decrypt(_dataStr);
                if (!string.IsNullOrEmpty(_encryptStr))
                {
                    _action.Invoke(_encryptStr);
                    _action = null;
                }
            }
            catch (Exception)
            {
                
            }
        }
    }
}
