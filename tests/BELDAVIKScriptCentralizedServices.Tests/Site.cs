/*
 * Gives the site tests a browser without script: each instance keeps one HttpClient with cookies
 * and a fixed Basic sign-in, and records the Url, status and HTML of the last page. Post rebuilds
 * the WebForms postback from the current HTML and sends it to the current Url, so a Get must come
 * first and each later call works on the page the previous one left. Redirects with status 302 are
 * followed by Send itself, so Url ends on the final page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// A signed-in browser without script: it posts a page's form back as the page's controls would.
/// </summary>
public class Browser
{
    /// <summary>
    /// Prefix of every content control name; Post adds it to given names and InputName strips it,
    /// so textKey is sent as ctl00$MainContent$textKey.
    /// </summary>
    public const string M = "ctl00$MainContent$";
    private readonly HttpClient _http;
    public string Url, Html;
    public HttpStatusCode Status;

    public Browser(string user)
    {
        // Automatic redirects are off so Send can follow them itself and keep Url on the landing
        // page; the cookie container carries the session between requests.
        var handler = new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() };
        _http = new HttpClient(handler) { BaseAddress = new Uri("http://127.0.0.1:8088/") };
        // The password part is a constant: the sign-in module shown reads only the name before the
        // colon.
        _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":x")));
    }

    public Browser Get(string path)
    {
        return Send(_http.GetAsync(path).Result);
    }

    /// <summary>Posts the form with its current values, the given ones (names after M) and the event target.</summary>
    public Browser Post(string target, params string[] nameValues)
    {
        var fields = new Dictionary<string, string>();
        // Only text and hidden inputs are carried over; checkboxes, buttons and image inputs must
        // be named by the caller.
        foreach (Match m in Regex.Matches(Html, @"<input [^>]*>"))
        {
            string type = Attr(m.Value, "type") ?? "text", name = Attr(m.Value, "name");
            if (name != null && (type == "text" || type == "hidden")) fields[name] = Attr(m.Value, "value") ?? "";
        }
        foreach (Match m in Regex.Matches(Html, @"<select [^>]*name=""([^""]+)""[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            // Only an option written as selected="selected" directly before its value counts; a
            // select with none is left out of the form.
            var selected = Regex.Match(m.Groups[2].Value, @"<option selected=""selected"" value=""([^""]*)""");
            if (selected.Success) fields[m.Groups[1].Value] = WebUtility.HtmlDecode(selected.Groups[1].Value);
        }
        // Names starting with two underscores, such as __EVENTARGUMENT, are sent without the
        // prefix, and given values override scraped ones; an odd number of arguments throws on the
        // missing value.
        for (int i = 0; i < nameValues.Length; i += 2) fields[(nameValues[i].StartsWith("__") ? "" : M) + nameValues[i]] = nameValues[i + 1];
        // A null target sends an empty __EVENTTARGET, so the post acts as a plain submit of
        // whichever button is named among the values.
        fields["__EVENTTARGET"] = target == null ? "" : M + target;
        return Send(_http.PostAsync(Url, new FormUrlEncodedContent(fields)).Result);
    }

    public Browser Click(string button)
    {
        // Sends the button name with an arbitrary value so the page sees that button as the one
        // submitted.
        return Post(null, button, "x");
    }

    public string Text(string id)
    {
        // Returns the decoded inner text of the element with that client id, up to the first
        // closing tag, or null when there is none.
        var m = Regex.Match(Html, @"id=""ctl00_MainContent_" + id + @"""[^>]*>(.*?)</", RegexOptions.Singleline);
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    /// <summary>The name of the first input whose tag matches the pattern.</summary>
    public string InputName(string pattern)
    {
        // First throws when no input matches; the prefix is removed so the name can go straight
        // back into Post.
        var tag = Regex.Matches(Html, @"<input [^>]*>").Cast<Match>().First(m => Regex.IsMatch(m.Value, pattern)).Value;
        return Attr(tag, "name").Substring(M.Length);
    }

    public string[] Links()
    {
        // Ids of anchors whose id starts with ctl00_link, in page order, without the ctl00_ part.
        return Regex.Matches(Html, @"<a id=""ctl00_(link\w+)""").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    private Browser Send(HttpResponseMessage response)
    {
        // Only 302 is followed, by a new GET with Location resolved against the request URI;
        // chains recurse, and every other status is kept as the result.
        if (response.StatusCode == HttpStatusCode.Found)
            return Get(new Uri(response.RequestMessage.RequestUri, response.Headers.Location).ToString());
        Status = response.StatusCode;
        Url = response.RequestMessage.RequestUri.ToString();
        Html = response.Content.ReadAsStringAsync().Result;
        return this;
    }

    private static string Attr(string tag, string name)
    {
        // The leading space stops the name from matching the tail of a longer attribute name.
        var m = Regex.Match(tag, " " + name + @"=""([^""]*)""");
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }
}
