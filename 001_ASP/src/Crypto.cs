/*
 * Encrypts and decrypts strings with TripleDES, using a key derived from a password held in a
 * SecureString. Encrypt turns the text into UTF-8 bytes, encrypts them, and Base64-encodes the
 * result; it can then hex-encode that Base64 text through SiteTools. Decrypt undoes these steps in
 * reverse order. Both methods build the key through GetEncryptionKey and use ECB mode, so a string
 * decrypts only with the same password and the same hex flag it was encrypted with.
 */
using System;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Utility class to encrypt and decrypt strings
/// </summary>
public class Crypto {
    public static string Encrypt(string s, SecureString encryptionPw, bool toHex)
    {
        TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();

        des.Key = GetEncryptionKey(encryptionPw);
        des.Mode = CipherMode.ECB;

        ICryptoTransform enc = des.CreateEncryptor();

        byte[] data = Encoding.UTF8.GetBytes(s);
        // TransformFinalBlock also pads the data, so the output is a multiple of 8 bytes; for
        // example, a 5-byte input gives 8 bytes.
        byte[] encrypted = enc.TransformFinalBlock(data, 0, data.Length);

        string encryptedStr = Convert.ToBase64String(encrypted);

        if (toHex)
            return SiteTools.StringToHexString(encryptedStr);

        return encryptedStr;
    }

    public static string Decrypt(string s, SecureString encryptionPw, bool fromHex)
    {
        // The hex layer is removed first because Encrypt added it last, over the Base64 text.
        if (fromHex)
            s = SiteTools.HexStringToString(s);

        TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();

        des.Key = GetEncryptionKey(encryptionPw);
        des.Mode = CipherMode.ECB;

        ICryptoTransform dec = des.CreateDecryptor();

        byte[] data = Convert.FromBase64String(s);
        byte[] decrypted = dec.TransformFinalBlock(data, 0, data.Length);

        string decryptedStr = Encoding.UTF8.GetString(decrypted);

        return decryptedStr;
    }

    private static byte[] GetEncryptionKey(SecureString pw)
    {
        SHA1CryptoServiceProvider algo = new SHA1CryptoServiceProvider();

        byte[] hash = algo.ComputeHash(ASCIIEncoding.ASCII.GetBytes(SiteTools.GetSecureStringValue(pw)));

        // Only the first 16 of SHA-1's 20 hash bytes are kept, and a 16-byte key selects two-key
        // TripleDES.
        byte[] key = new byte[16];
        Array.Copy(hash, key, 16);

        return key;
    }
}
