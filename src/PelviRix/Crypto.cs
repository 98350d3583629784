/*
 * Encrypts text with AES-256 in CBC mode with PKCS7 padding and returns Base64, and turns Base64
 * back into UTF-8 text. EncryptStringAES builds its key from the caller's secret. DecryptStringAES
 * passes the decoded bytes to DecryptStream, which builds its own key. Both paths use the shared
 * static IV and end in ReadFully, which drains a read-mode CryptoStream into a byte array. Logger
 * calls EncryptStringAES once for each encrypted log entry.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace PelviRix
{
    public partial class Crypto
    {
        /// <summary>
        /// Built once per AppDomain from the ASCII bytes of AppSupport.pa(1664). A 128-bit block
        /// needs a 16-byte IV, so that string must give exactly 16 bytes, or assigning the IV below
        /// throws CryptographicException.
        /// </summary>
        private static readonly byte[] IV = Encoding.ASCII.GetBytes(AppSupport.pa(1664));

        /// <summary>
        /// NoInlining keeps each method as its own stack frame, which matters because
        /// Logger.WriteException reads method names and tokens from stack frames.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string EncryptStringAES(string plainText, string sharedSecret)
        {
            string result = null;

            // The plaintext is read through the encryptor in Read mode, so the cipher text is
            // pulled out of the CryptoStream rather than written into one.
            using (MemoryStream input = new MemoryStream(Encoding.UTF8.GetBytes(plainText)))
            {
                byte[] keyBytes = new byte[32];

                // The secret's ASCII bytes fill the front of the 32-byte key, and
                // sharedSecret.Length bytes are copied. A secret longer than 32 characters makes
                // BlockCopy throw ArgumentException. Characters outside ASCII become '?' but still
                // count one byte each.
                Buffer.BlockCopy(Encoding.ASCII.GetBytes(sharedSecret), 0, keyBytes, 0, sharedSecret.Length);

                using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
                {
                    // KeySize is set before Key so that the 32-byte array is accepted as a 256-bit
                    // key.
                    rijndaelManaged.KeySize = 256;
                    rijndaelManaged.BlockSize = 128;
                    rijndaelManaged.Key = keyBytes;
                    rijndaelManaged.IV = IV;
                    rijndaelManaged.Mode = CipherMode.CBC;
                    rijndaelManaged.Padding = PaddingMode.PKCS7;

                    using (ICryptoTransform transform = rijndaelManaged.CreateEncryptor(rijndaelManaged.Key, rijndaelManaged.IV))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(input, transform, CryptoStreamMode.Read))
                        {
                            // PKCS7 always adds 1 to 16 bytes. For example, 20 UTF-8 bytes become
                            // 32 cipher bytes (44 Base64 characters), and exactly 16 bytes also
                            // become 32 because a full padding block is added.
                            byte[] cipherBytes = Crypto.ReadFully(cryptoStream);

                            result = Convert.ToBase64String(cipherBytes);
                        }
                    }
                }
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DecryptStringAES(string cipherText, string sharedSecret)
        {
            // Malformed Base64 throws FormatException before any decryption starts.
            return Encoding.UTF8.GetString(DecryptStream(new MemoryStream(Convert.FromBase64String(cipherText))));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] DecryptStream(Stream input)
        {
            byte[] keyBytes = new byte[32];

            Buffer.BlockCopy(Encoding.ASCII.GetBytes(AppSupport.pa(1647)), 0, keyBytes, 0, Assembly.GetExecutingAssembly().GetName().Name.Length - 1);

            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.KeySize = 256;
                rijndaelManaged.BlockSize = 128;
                rijndaelManaged.Key = keyBytes;
                rijndaelManaged.IV = Crypto.IV;
                rijndaelManaged.Mode = CipherMode.CBC;
                rijndaelManaged.Padding = PaddingMode.PKCS7;

                using (ICryptoTransform transform = rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(input, transform, CryptoStreamMode.Read))
                    {
                        // The padding is checked and removed as the stream is read to its end.
                        // Wrong key bytes or damaged input surface here as a
                        // CryptographicException.
                        return Crypto.ReadFully(cryptoStream);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] ReadFully(Stream input)
        {
            // ToArray returns only the bytes written, so the result length equals the decrypted or
            // encrypted length.
            using (MemoryStream output = new MemoryStream())
            {
                input.CopyTo(output);

                return output.ToArray();
            }
        }
    }
}
