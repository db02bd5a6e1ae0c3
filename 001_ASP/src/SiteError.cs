/*
 * Captures a site error, optionally mails an HTML report of it to a configured list, stores it
 * through SiteData and redirects the browser to ~/siteError.aspx. ProcessSiteError is the entry
 * point. It fills a SiteError with the caller's data plus the current user and time, then reuses
 * GetHtmlMessage for the mail body. GetHtmlMessage wraps GetHtmlTable in a minimal html/body
 * shell. GetHtmlTable writes one two-cell row per field through _writeRow, and adds the
 * exception's public properties and the session entries only when extended information is
 * requested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Reflection;
using System.Web;

public class SiteError
{
    public string Message { get; set; }
    public string Details { get; set; }
    public Exception Exception { get; set; }
    public string URL { get; set; }
    public string User { get; set; }
    public DateTime When { get; set; }

    public override string ToString()
    {
        if (Exception == null)
        {
            return Message;
        }
        // Trimming spaces and dashes removes the separator when Message is blank. For example, a
        // null Message with an exception "boom" formats as " - boom" and returns "boom".
        return String.Format("{0} - {1}", Message, Exception.Message).Trim(new char[] { ' ', '-' });
    }

    public static void ProcessSiteError(string message, string details, Exception ex, string url, bool sendEmail)
    {
        SiteError error = new SiteError()
        {
            Message = message,
            Details = details,
            Exception = ex,
            URL = url,
            User = SiteData.NTUserID,
            When = DateTime.Now
        };

        // When the caller passes no message, the exception's own message is used, so the error
        // page and mail always have a Message row with text if an exception is present.
        if (SiteTools.IsStringNullOrEmpty(error.Message) && (error.Exception != null))
        {
            error.Message = error.Exception.Message;
        }

        if (sendEmail)
        {
            // Send email to the support group
            System.Net.Mail.MailMessage emailMsg = new System.Net.Mail.MailMessage();

            string strEmailAddress = SiteData.GetWebConfigSetting("SiteErrorEmailList", "site.support@mail.example");

            // The setting holds addresses separated by semicolons, and each one becomes a separate
            // To recipient. Entries that SiteTools.IsStringNullOrEmpty flags are skipped, and each
            // remaining entry must parse as a MailAddress.
            foreach (string add in (strEmailAddress).Split(';'))
                if (!SiteTools.IsStringNullOrEmpty(add))
                    emailMsg.To.Add(new System.Net.Mail.MailAddress(add));

            emailMsg.Priority = System.Net.Mail.MailPriority.High;
            emailMsg.Subject = SiteData.GetWebConfigSetting("SiteErrorEmailSubject", "*** Website Error ***");
            // The mail uses the verbose report, so it includes the full exception, its properties
            // and the session contents, unlike a non-verbose table.
            emailMsg.Body = error.GetHtmlMessage(true);
            emailMsg.IsBodyHtml = true;
            SiteData.SendEmailMessage(emailMsg);
        }

        // The error is stored before the redirect, because Response.Redirect(string) ends the
        // current request and nothing after it runs.
        SiteData.SetSiteError(error);

        // Handle the page
        SiteData.CurrentContext.Response.Redirect("~/siteError.aspx");
    }

    public string GetHtmlMessage(bool verbose)
    {
        using (StringWriter sw = new StringWriter())
        {
            _writeHtmlBodyBegin(sw);
            sw.Write(GetHtmlTable(verbose));
            _writeHtmlBodyEnd(sw);
            return sw.ToString();
        }
    }

    /// <summary>
    /// Rows come in a fixed order: Message and When always, then Details, URL and User only when
    /// non-empty, then either the extended block or just the exception message.
    /// </summary>
    public string GetHtmlTable(bool showExtendedErrorInfo)
    {
        using (StringWriter sw = new StringWriter())
        {
            _writeTableBegin(sw);

            _writeRow(sw, "Message", this.Message);
            TimeZone tzone = TimeZone.CurrentTimeZone;
            // Local time in the general "G" format plus the zone name chosen by the
            // daylight-saving check. A summer timestamp gets DaylightName and a winter one
            // StandardName.
            _writeRow(sw, "When", this.When.ToString("G") + " " + (tzone.IsDaylightSavingTime(this.When) ? tzone.DaylightName : tzone.StandardName));

            if (!SiteTools.IsStringNullOrEmpty(this.Details))
            {
                _writeRow(sw, "Details", this.Details);
            }
            if (!SiteTools.IsStringNullOrEmpty(this.URL))
            {
                _writeRow(sw, "URL", this.URL);
            }
            if (!SiteTools.IsStringNullOrEmpty(this.User))
            {
                _writeRow(sw, "User", this.User);
            }
            if (showExtendedErrorInfo)
            {
                if (this.Exception != null)
                {
                    _writeRow(sw, "Exception", this.Exception.ToString());
                    // Every public property of the runtime exception type is read by reflection
                    // and rendered as its own row named after the property.
                    foreach (PropertyInfo pi in this.Exception.GetType().GetProperties())
                    {
                        object value = pi.GetValue(this.Exception, null);
                        using (StringWriter tw = new StringWriter())
                        {
                            // The string test must come before IEnumerable, because a string is
                            // enumerable and would otherwise be written one character per line.
                            if (value is string)
                            {
                                tw.WriteLine(value);
                            }
                            else if (value is IEnumerable)
                            {
                                // If its a dictionary, output a two column display
                                if (value is IDictionary)
                                {
                                    // IDictionary is tested before plain IEnumerable because a
                                    // dictionary enumerates DictionaryEntry items, which would
                                    // print as type names rather than key = value pairs.
                                    foreach (DictionaryEntry kp in (IDictionary)value)
                                    {
                                        tw.WriteLine("{0} = {1}", kp.Key, kp.Value);
                                    }
                                }
                                else
                                {
                                    foreach (var item in (IEnumerable)value)
                                    {
                                        tw.WriteLine(item);
                                    }
                                }
                            }
                            else
                            {
                                tw.WriteLine(value);
                            }
                            // TrimEnd drops the newline that the last WriteLine left, so the cell
                            // does not end with a blank line.
                            _writeRow(sw, pi.Name, tw.ToString().TrimEnd());
                        }
                    }
                }
                using (StringWriter tw = new StringWriter())
                {
                    // Each session key is written as "key = value" on its own line, using the
                    // value's ToString.
                    foreach (string s in SiteData.SessionState.Keys)
                    {
                        tw.WriteLine("{0} = {1}", s, SiteData.SessionState[s]);
                    }
                    _writeRow(sw, "Session State", tw.ToString());
                }
            }
            else if (this.Exception != null)
            {
                // Without extended info, only the exception's message is shown, not its stack
                // trace or properties.
                _writeRow(sw, "Exception", this.Exception.Message);
            }
            _writeTableEnd(sw);
            return sw.ToString();
        }
    }

    private void _writeRow(StringWriter sw, string header, string details)
    {
        // The literals are padded with spaces for alignment in the source, and TrimEnd strips that
        // padding so it never reaches the output.
        sw.WriteLine(@"    <tr>                                                                                             ".TrimEnd());
        sw.WriteLine(@"        <td style=""padding-bottom: 3px; padding-top: 3px; padding-left: 5px; padding-right: 5px;    ".TrimEnd());
        sw.WriteLine(@"            border-bottom: solid 1px #FFFFCC; background-color: #800000; color: #FFFFCC;             ".TrimEnd());
        sw.WriteLine(@"            font-size: 10pt; font-weight: bold;"">                                                   ".TrimEnd());
        // The header and details pass through SiteTools.ConvertToHtml before they are placed in
        // their cells.
        sw.WriteLine(@"            {0}                                                                                      ".TrimEnd(), SiteTools.ConvertToHtml(header));
        sw.WriteLine(@"        </td>                                                                                        ".TrimEnd());
        sw.WriteLine(@"        <td style=""padding-bottom: 3px; padding-top: 3px; padding-left: 5px; padding-right: 5px;    ".TrimEnd());
        sw.WriteLine(@"            border-bottom: solid 1px #800000; background-color: #FFFFCC; color: #800000;             ".TrimEnd());
        sw.WriteLine(@"            font-size: 10pt; border-left: solid 1px #800000;"">                                      ".TrimEnd());
        sw.WriteLine(@"            {0}                                                                                      ".TrimEnd(), SiteTools.ConvertToHtml(details));
        sw.WriteLine(@"        </td>                                                                                        ".TrimEnd());
        sw.WriteLine(@"    </tr>                                                                                            ".TrimEnd());
    }

    private void _writeTableBegin(StringWriter sw)
    {
        // The table omits its bottom border, because each row's cells draw their own bottom border
        // in _writeRow.
        sw.WriteLine(@"<table border=""0"" cellspacing=""0"" cellpadding=""3"" style=""border-style: solid solid none solid;".TrimEnd());
        sw.WriteLine(@"    border-width: 1px; border-color: #800000; font-family: tahoma, verdana;"">                       ".TrimEnd());
    }

    private void _writeTableEnd(StringWriter sw)
    {
        sw.WriteLine(@"</table>".TrimEnd());
    }

    private void _writeHtmlBodyBegin(StringWriter sw)
    {
        sw.WriteLine("<html>");
        sw.WriteLine("<head>");
        sw.WriteLine("</head>");
        sw.WriteLine(@"<body style=""font-family: tahoma, verdana, arial; font-size: 10pt;"">");
    }

    private void _writeHtmlBodyEnd(StringWriter sw)
    {
        sw.WriteLine("</body>");
        sw.WriteLine("</html>");
    }
}
