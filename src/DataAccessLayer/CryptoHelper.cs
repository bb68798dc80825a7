/*
 * Static helpers that hash a string with MD5, encrypt a string under a key read from application
 * settings, and test a string for a fixed list of fragments. The three methods share no state and
 * can be called in any order.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Configuration;
using System.Web.Security;

namespace DataAccessLayer
{
    public class md5
    {
        /// <summary>
        /// 产生md5加密的方法。利用.net里的FormsAuthentication里的HashPasswordForStoringInConfigFile方法
        /// </summary>
        /// <param name="Sourcein">需要加密的字符串</param>
        /// <returns>返回经过md5加密的字符串</returns>
        public static string MakeMD5(string Sourcein)
        {
            // The framework helper returns the digest as uppercase hexadecimal text, 32 characters
            // for MD5; a null input throws instead of returning.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(Sourcein, "MD5");
        }
        public static string EncryptString(string InputText)
        {
            RijndaelManaged rijn = new RijndaelManaged();
            // Unicode here is UTF-16, two bytes per character, so any decryption must decode with
            // the same encoding to get the text back.
            byte[] plainText = Encoding.Unicode.GetBytes(InputText);
            string sKey = ConfigurationManager.AppSettings["EncryptionKey"];
            // The salt is the ASCII digits of the key's length: a 12-character key gives the two
            // bytes of "12". If the EncryptionKey setting is missing, sKey is null and this line
            // throws.
            byte[] bSalt = Encoding.ASCII.GetBytes(sKey.Length.ToString());
            PasswordDeriveBytes secretKey = new PasswordDeriveBytes(sKey, bSalt);
            // The first 32 derived bytes form a 256-bit key and the next 16 the IV, matching
            // Rijndael's default 128-bit block; the same setting yields the same key and IV every
            // call, so equal inputs give equal output.
            ICryptoTransform encryptor = rijn.CreateEncryptor(secretKey.GetBytes(32), secretKey.GetBytes(16));
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(plainText, 0, plainText.Length);
            // FlushFinalBlock pads and writes the last block; reading the memory stream before it
            // would drop the tail.
            cryptoStream.FlushFinalBlock();
            byte[] cipherBytes = memoryStream.ToArray();
            memoryStream.Close();
            cryptoStream.Close();
            return Convert.ToBase64String(cipherBytes);
        }

        /// <summary>
        /// Returns true when value contains any listed fragment, e.g. "a:b" matches ":"; matching
        /// is case-sensitive, so "SELECT" does not match " select ", and a null value throws.
        /// </summary>
        public static bool CheckParams(string value)
        {
            string[] matchstr = {"net user","xp_cmdshell","/add","exec%20master.dbo.xp_cmdshell","net localgroup administrators", 
            " select "," count ", " asc "," char "," mid ","''"
            ,":", "'", "insert ", "delete ", "drop ", "truncate","from ", "%", "<", ">"};
            int flag = 0;
            //通过for循环对其进行匹配
            for (int i = 0; i < matchstr.Length; i++)
            {
                if (value.IndexOf(matchstr[i]) != -1)
                {
                    flag = 1;
                    break;
                }
            }
            if (flag == 1)
                return true;
            else
                return false;
        }

    }
}
