/*
 * Encrypts request text with AES-CBC under a key hashed from a fixed string. It returns upper-case
 * hex of a random IV followed by the ciphertext, and Decrypt reads that layout back.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Prironor.calnoNo.WindowsPhone.Tools.Security
{
    /// <summary>
    /// 请求数据加密: AES-CBC, 随机IV置于密文前, 十六进制文本(表单中无需转义)
    /// </summary>
    public class MtCalnoNoEntry : EnDnBase
    {
        private static readonly byte[] _Key = SHA256.HashData(Encoding.UTF8.GetBytes("calnoNo.WindowsPhone"));

        public override string Encrypt(string _dataStr)
        {
            using (Aes _aes = Aes.Create())
            {
                _aes.Key = _Key;
                // PKCS7 padding: 5 input bytes become 16 cipher bytes, which with the 16-byte IV
                // make 32 bytes, or 64 hex characters.
                byte[] _cipher = _aes.EncryptCbc(Encoding.UTF8.GetBytes(_dataStr), _aes.IV);
                byte[] _all = new byte[_aes.IV.Length + _cipher.Length];
                _aes.IV.CopyTo(_all, 0);
                _cipher.CopyTo(_all, _aes.IV.Length);
                return Convert.ToHexString(_all);
            }
        }

        public override string Decrypt(string _dataStr)
        {
            byte[] _all = Convert.FromHexString(_dataStr.Trim());
            using (Aes _aes = Aes.Create())
            {
                _aes.Key = _Key;
                // Bytes 0 to 15 are the IV, and the rest is ciphertext.
                byte[] _plain = _aes.DecryptCbc(_all.AsSpan(16), _all.AsSpan(0, 16));
                return Encoding.UTF8.GetString(_plain);
            }
        }
    }
}
