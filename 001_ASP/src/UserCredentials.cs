/*
 * Holds a user name, a domain and a password, and stores the password in a read-only SecureString.
 * The credentials can be written to an encrypted string or file and read back. To encrypt, the
 * normalized name, the domain and the plain password are joined with NUL separators and passed to
 * Crypto.Encrypt with hex output. FromEncryptedString decrypts the string, splits it on NUL, and
 * builds new credentials from the first three tokens.
 */
using System;
using System.IO;
using System.Security;

/// <summary>
/// Summary description for UserCredentials
/// </summary>
public class UserCredentials 
{
    private string _userName;
    private string _domain;
    private SecureString _password;

    /// <summary>
    /// The stored name keeps its original casing, and the name is lowercased on each read; the
    /// domain is uppercased the same way.
    /// </summary>
    public string UserName { get { return _userName.ToLower(); } }
    public string UserDomain { get { return _domain.ToUpper(); } }
    /// <summary>
    /// For example, "Bob" and "corp" give "CORP\bob".
    /// </summary>
    public string CanonicalName { get { return UserDomain + @"\" + UserName; } }
    public string Password { get { return SiteTools.GetSecureStringValue(_password); } }
    public SecureString SecurePassword { get { return _password; } }

    public UserCredentials(string username, string domain, string password)
    {
        _userName = username;
        _domain = domain;
        _password = new SecureString();
        
        foreach(char c in password.ToCharArray())
            _password.AppendChar(c);

        // MakeReadOnly means later edits through SecurePassword, such as AppendChar, throw
        // InvalidOperationException.
        _password.MakeReadOnly();
    }

    public string ToEncryptedString(SecureString encryptionPw)
    {
        return (Crypto.Encrypt(UserName + "\0" + UserDomain + "\0" + Password, encryptionPw, true));
    }

    public void ToEncryptedFile(string file, SecureString encryptionPw)
    {
        File.WriteAllText(file, ToEncryptedString(encryptionPw));
    }

    public static UserCredentials FromEncryptedString(string es, SecureString encryptionPw)
    {
        try
        {
            string decrypted = Crypto.Decrypt(es, encryptionPw, true);
            string[] tokens = decrypted.Split('\0');
            return new UserCredentials(tokens[0], tokens[1], tokens[2]);
        }
        catch (Exception ex)
        {
            // Any failure while decrypting, decoding or splitting is reported as this single
            // exception type, with the cause kept as the inner exception.
            throw new InvalidDataException("The user credential string or encryption password provided is invalid.", ex);
        }
    }

    public static UserCredentials FromEncryptedFile(string file, SecureString encryptionPw)
    {
        return (FromEncryptedString(File.ReadAllText(file), encryptionPw));
    }
}
