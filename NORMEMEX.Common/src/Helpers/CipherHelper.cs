/*
 * Encrypts a string to AES-CBC bytes with PKCS7 padding and decrypts such bytes back to a string.
 * Both directions take the caller's key and IV, so a round trip needs the same pair. Key and IV
 * lengths must suit AES (a 16, 24 or 32 byte key and a 16 byte IV), or the Aes setters throw.
 */
using System.Security.Cryptography;

namespace NORMEMEX.Common.Helpers;
public class CipherHelper
{
    public static string DecryptStringFromBytesAES(byte[] cipherText, byte[] Key, byte[] IV)
    {
        // Empty arrays are rejected the same way as null, both with ArgumentNullException.
        if (cipherText == null || cipherText.Length == 0)
            throw new ArgumentNullException(nameof(cipherText));

        if (Key == null || Key.Length == 0)
            throw new ArgumentNullException(nameof(Key));

        if (IV == null || IV.Length == 0)
            throw new ArgumentNullException(nameof(IV));

        string text = null;

        using (Aes aesAlg = Aes.Create())
        {
            aesAlg.Key = Key;
            aesAlg.IV = IV;
            aesAlg.Mode = CipherMode.CBC;
            aesAlg.Padding = PaddingMode.PKCS7;

            ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

            using (MemoryStream msDecrypt = new MemoryStream(cipherText))
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        // The reader detects the encoding and defaults to UTF-8, which matches the
                        // writer's UTF-8 default. A wrong key or IV usually shows up here as a
                        // padding CryptographicException.
                        text = srDecrypt.ReadToEnd();
                    }
                }
            }
        }

        return text;
    }

    public static byte[] EncryptStringToBytesAES(string plainText, byte[] Key, byte[] IV)
    {
        if (plainText == null || plainText.Length <= 0)
            throw new ArgumentNullException(nameof(plainText));

        if (Key == null || Key.Length == 0)
            throw new ArgumentNullException(nameof(Key));

        if (IV == null || IV.Length == 0)
            throw new ArgumentNullException(nameof(IV));

        byte[] encrypted;

        using (Aes aesAlg = Aes.Create())
        {
            aesAlg.Key = Key;
            aesAlg.IV = IV;
            aesAlg.Mode = CipherMode.CBC;
            aesAlg.Padding = PaddingMode.PKCS7;

            ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(plainText);
                    }

                    // The array is read only after the writer's using block has disposed the
                    // writer and the CryptoStream, which flushes the final padded block; reading
                    // any earlier would miss that block.
                    encrypted = msEncrypt.ToArray();
                }
            }
        }

        return encrypted;
    }
}
