using System;
using System.Collections.Generic;
using System.Web;
using System.Security.Principal;
using System.Web.SessionState;
using System.Net.Mail;
using System.Net;
using System.Web.Configuration;
using System.Collections.Specialized;
using System.Security;

/// <summary>
/// Simple class of helpful methods that can be
/// used in the website code.
/// </summary>
public static class SiteData
{
    // Session State Keys (SSK_)
    public const string SSK_SITEACCESS = @"SSK_SITEACCESS";
    public const string SSK_SITEERROR = @"SSK_SITEERROR";

    // Url to re-direct site error
    public const string URL_SITEERROR = @"~/siteError.aspx";

    /// <summary>
    /// Simple accessor to get the AppSetting for configuration.
    /// </summary>
    public static NameValueCollection AppSettings
    {
        get { return WebConfigurationManager.AppSettings; }
    }


    public static string GetWebConfigSetting(string name, string defaultValue)
    {
        var setting = AppSettings[name];

        // An empty setting counts as missing and gives the default.
        return (setting.IsStringNullOrEmpty() ? defaultValue : setting);
    }

    public static string GetWebConfigSetting(string name)
    {
        return GetWebConfigSetting(name, null);
    }
    #region User Identity

    /// <summary>
    ///  Gets the NTUserID for the current user
    /// </summary>
    public static string NTUserID
    {
        get { return HttpContext.Current.User.Identity.Name; }
    }

    /// <summary>
    /// Gets the current user identity. If identity object is not a WindowsIdentity (the usual case)
    /// an error is raised.
    /// </summary>
    public static WindowsIdentity CurrentIdentity
    {
        get 
        {
            var identity = HttpContext.Current.User.Identity;

            // Other identity types are reported as a site error; null is returned if processing
            // does not leave the request.
            if (identity is WindowsIdentity)
                return (WindowsIdentity)identity; 

            if (identity != null)
                SiteError.ProcessSiteError("User Identity is not a WindowsIdentity class",
                    String.Format("User.Identity Type = {0}\r\nUser.Identity.Name = {1}\r\nUser.Identity.AuthenticationType = {2}\r\nUser.Identity.IsAuthenticated = {3}",
                        identity.GetType().Name, identity.Name, identity.AuthenticationType, identity.IsAuthenticated),
                        null, CurrentURL, true);
            else
                SiteError.ProcessSiteError(@"User Identity Object is NULL!", null, 
                    null, CurrentURL, true);

            return null;
        }
    }

    public static string CurrentURL
    {
        get
        {
            return CurrentContext.Request.Url.OriginalString;
        }
    }

    #endregion

    #region Accessors

    /// <summary>
    /// Gets the session state for the current http session
    /// </summary>
    public static HttpSessionState SessionState
    {
        get { return HttpContext.Current.Session; }
    }

    /// <summary>
    /// Gets the current context object for the current http session
    /// </summary>
    public static HttpContext CurrentContext
    {
        get { return HttpContext.Current; }
    }

    public static SiteAccess UserSiteAccess
    {
        get
        {
            try
            {
                object sa = SessionState[SSK_SITEACCESS];

                SiteAccess _sa;

                // The cached object is reused only while its NTUserID still matches the request
                // user, so a changed login rebuilds it.
                if (sa != null && sa is SiteAccess )
                {
                    _sa = (SiteAccess)sa;

                    // Is the current site access object consistant with
                    // the current user?
                    if (_sa.NTUserID.Equals(NTUserID, StringComparison.OrdinalIgnoreCase))
                    {
                        // Yes, everything good, return object
                        return _sa;
                    }
                }

                // Create new accessor object and save into session scope
                _sa = new SiteAccess(CurrentIdentity);

                // Stored before returning so later calls in the session skip directory and
                // database lookups.
                SessionState[SSK_SITEACCESS] = _sa;

                return _sa;
            }
            catch
            {
                // Return default accessor
                return new SiteAccess();
            }
        }
    }
    #endregion

    #region Site Errors

    
    public static void ClearSiteError()
    {
        SessionState.Remove(SSK_SITEERROR);
    }

    public static SiteError GetSiteError()
    {
        var se = SessionState[SSK_SITEERROR];

        // A foreign type under the key reads as no error.
        if (se != null && se is SiteError)
            return se as SiteError;

        return null;
    }

    public static void SetSiteError(SiteError se)
    {
        SessionState[SSK_SITEERROR] = se;
    }
    
    #endregion

    #region EmailHelpers
    public static void SendEmailMessage(MailMessage m)
    {
        // The sender always comes from configuration, replacing any From set by the caller.
        m.From = new MailAddress(GetWebConfigSetting(@"EmailAddress"));

        using var mc = new SmtpClient();

        // Email credentials
        string cred = SiteData.GetWebConfigSetting(@"EmailCredentials");

        // Without configured credentials the client sends without credentials and SSL is not
        // turned on.
        if (cred.IsStringNullOrEmpty())
        {
            mc.Credentials = null;
        }
        else
        {
            // Decryption credentials
            mc.EnableSsl = true;
            // The credentials are stored encrypted and decrypted with EPW.
            var account = UserCredentials.FromEncryptedString(cred, EPW);

            mc.Credentials = new NetworkCredential(account.UserName, account.Password, account.UserDomain);
        }

        mc.Send(m);
    }
    #endregion


    public static void RedirectValueSetDetails(string valueKey)
    {
        CurrentContext.Response.Redirect(@"~/valueSetDetails.aspx?ValueKey=" + HttpUtility.UrlEncode(valueKey));
    }

    public static void RedirectSudsHome()
    {
        CurrentContext.Response.Redirect(@"~/sudsManager.aspx");
    }


    private static SecureString EPW
    {
        get
        {
            SecureString x = new SecureString();

            foreach (char ch in @"EMAIL_CREDENTIALS_KEY_PLACEHOLDER")
                x.AppendChar(ch);

            // Read-only prevents changes after the key is built; a new instance is made on each
            // access.
            x.MakeReadOnly();

            return x;
        }
    }
}
