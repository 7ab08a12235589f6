/*
 * Turns text into an encrypted EMF container and back, using one key and IV that are loaded once
 * from EMF.EmfFileKeys and shared by all calls. Encryption AES-encrypts the text through
 * CipherHelper and wraps the ciphertext as a one-element list in an EmfHandler encoding tagged
 * "1.0.0", which can then go to a file or Base64. Decryption decodes with the same key and IV and
 * returns one entry by index.
 */
using NORMEMEX.Common.Helpers;

namespace NORMEMEX.Common.Config;

public class EncryptTextHelper
{
    private static byte[] EMF_KEY = EMF.EmfFileKeys.GetKey();
    private static byte[] IV = EMF.EmfFileKeys.GetIV();

    public static bool SavePlainTextToEncryptedFile(string path, string plainText)
    {
        byte[] encryptedContent = EncryptPlainText(plainText);
        // Truncating an existing file keeps bytes from a longer earlier content from remaining
        // past the new data.
        FileMode mode = File.Exists(path) ? FileMode.Truncate : FileMode.Create;
        using (FileStream fs = new FileStream(path, mode, FileAccess.ReadWrite, FileShare.ReadWrite))
        {
            fs.Write(encryptedContent, 0, encryptedContent.Length);
        }
        return true;
    }

    public static byte[] EncryptPlainText(string plainText)
    {
        string input = plainText;
        byte[] encryptedArray = CipherHelper.EncryptStringToBytesAES(input, EMF_KEY, IV);
        var encryptedList = new List<byte[]> { encryptedArray };
        byte[] encryptedContent = EMF.EmfHandler.Encode(encryptedList, "1.0.0");
        return encryptedContent;
    }

    public static string EncryptPlainTextToBase64(string plainText)
    {
        var emfEncoded = EncryptPlainText(plainText);
        return Convert.ToBase64String(emfEncoded);
    }

    public static string? DecryptEncryptedContent(byte[] encryptedContent, int emfIndex = 0)
    {
        var emf = EMF.EmfHandler.Decode(encryptedContent, EMF_KEY, IV);
        // An index outside the decoded list, or an empty list, returns null.
        if(emfIndex < 0 || emfIndex > emf.plainContents.Count-1 || emf.plainContents.Count <=0)
        {
            return null;
        }
        return emf.plainContents[emfIndex];
    }


}
