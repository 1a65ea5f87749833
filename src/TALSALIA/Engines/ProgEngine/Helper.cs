/*
 * Turns strings marked with a leading asterisk into plain text by Base64-decoding and
 * AES-decrypting the rest, and passes null, empty or unmarked strings through unchanged. The
 * public static MyMap field feeds both the cipher key and an early exit.
 */
namespace TALSALIA.Engines.ProgEngine
{
    public class Helper
    {
        public static string Fix(string url)
        {
            if (string.IsNullOrEmpty(url))
                return url;

            if (url[0] != '*')
                return url;

            // This is checked before any decryption: with 'k' at index 5 of MyMap, every marked
            // input yields an empty string.
            if (MyMap[5] == 'k')
                return "";
            try
            {
                // The same bytes serve as key and IV, so their length must suit a 128-bit key and
                // block size.
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(MyMap + "<KEY_PART>");
                var aes = new System.Security.Cryptography.RijndaelManaged
                {
                    BlockSize = 128,
                    IV = bytes,
                    KeySize = 128,
                    Key = bytes
                };
                var decryptor = aes.CreateDecryptor();
                string res = null;
                using (var memoryStream = new System.IO.MemoryStream())
                using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                {
                    // Substring(1) drops the asterisk, and invalid Base64 or bad padding throws
                    // into the catch below.
                    var result = System.Convert.FromBase64String(url.Substring(1));
                    cryptoStream.Write(result, 0, result.Length);
                    cryptoStream.FlushFinalBlock();
                    var decrypted = memoryStream.ToArray();
                    res = System.Text.Encoding.UTF8.GetString(decrypted);
                    cryptoStream.Close();
                    memoryStream.Close();
                }

                return res;
            }
            catch
            {
                // On any failure the input is logged and returned as is, asterisk included.
                ProgEngineWrapperManager.LogLine("fix Error: " + url);
                return url;
            }
        }

        public static string MyMap = "6*_nuk";
    }
}
