/*
 * Common shape for ciphers that turn a text into an encrypted text and back.
 */
namespace Prironor.calnoNo.WindowsPhone.Tools.Security
{
    /// <summary>
    /// 数据加密解密基类
    /// </summary>
    public abstract class EnDnBase
    {
        public abstract string Encrypt(string _dataStr);

        public abstract string Decrypt(string _dataStr);
    }
}
