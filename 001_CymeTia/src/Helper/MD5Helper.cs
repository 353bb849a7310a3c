/*
 * Computes the MD5 digest of a string's UTF-8 bytes and returns it as 32 lowercase hex characters.
 * Each of the 16 bytes becomes two "x2" digits, and a null input is hashed as the empty string.
 */
using System.Security.Cryptography;
using System.Text;

namespace CymeTia.Helper
{
    /// <summary>
    /// MD5 摘要
    /// </summary>
    public static class MD5Helper
    {
        /// <summary>
        /// 32 位小写十六进制 MD5（UTF-8）
        /// </summary>
        public static string MD5_32(string str)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str ?? string.Empty));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
