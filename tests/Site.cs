using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using HtmlAgilityPack;
using Xunit;

// the tests share one site and database: they run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A browser for the tests: drives the running site over HTTP as a person does, keeping the session
/// cookie and posting WebForms postbacks (view state, the page's inputs, __EVENTTARGET). The site's
/// address is SITE_URL, by default http://127.0.0.1:8080 (./run.sh test serves it there).
/// </summary>
public class Site
{
    public static readonly string BaseUrl = (Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080").TrimEnd('/');

    private readonly HttpClient client;

    public Site()
    {
        client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true });
        client.Timeout = TimeSpan.FromMinutes(5);
    }

    /// <summary>
    /// the last page read
    /// </summary>
    public SitePage Page { get; private set; }

    public SitePage Get(string path)
    {
        return Read(client.GetAsync(path.StartsWith("http") ? path : BaseUrl + path).Result);
    }

    /// <summary>
    /// signs in on the stand-in sign-in page as the seeded user whose name starts the link's text
    /// </summary>
    public SitePage SignIn(string name)
    {
        Get("/signin");
        string target = Page.EventTargetOf("//a[starts-with(normalize-space(.), '" + name + "')]");
        return PostBack(target);
    }

    /// <summary>
    /// a postback raised by a control (a LinkButton, an AutoPostBack list, ...), with the page's
    /// inputs as they are and the given changes
    /// </summary>
    public SitePage PostBack(string eventTarget, IDictionary<string, string> changes = null, string eventArgument = "")
    {
        var fields = Page.Fields();
        fields["__EVENTTARGET"] = eventTarget;
        fields["__EVENTARGUMENT"] = eventArgument;
        Apply(fields, changes);
        return Post(fields, null);
    }

    /// <summary>
    /// a click of a submit button (asp:Button) by its name
    /// </summary>
    public SitePage Click(string buttonName, IDictionary<string, string> changes = null)
    {
        var fields = Page.Fields();
        fields["__EVENTTARGET"] = "";
        fields["__EVENTARGUMENT"] = "";
        Apply(fields, changes);
        var button = Page.Doc.DocumentNode.SelectSingleNode("//input[@name='" + buttonName + "']");
        fields[buttonName] = button != null ? WebUtility.HtmlDecode(button.GetAttributeValue("value", "")) : "";
        return Post(fields, null);
    }

    /// <summary>
    /// a postback that carries a file in the file input of the given name
    /// </summary>
    public SitePage Upload(string eventTarget, string fileInputName, string fileName, byte[] content, string contentType, IDictionary<string, string> changes = null)
    {
        var fields = Page.Fields();
        fields["__EVENTTARGET"] = eventTarget;
        fields["__EVENTARGUMENT"] = "";
        Apply(fields, changes);
        var file = new ByteArrayContent(content);
        file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentType);
        return Post(fields, Tuple.Create(fileInputName, fileName, (HttpContent)file));
    }

    private static void Apply(Dictionary<string, string> fields, IDictionary<string, string> changes)
    {
        if (changes == null) return;
        foreach (var c in changes)
            if (c.Value == null) fields.Remove(c.Key); else fields[c.Key] = c.Value;
    }

    private SitePage Post(Dictionary<string, string> fields, Tuple<string, string, HttpContent> file)
    {
        HttpContent body;
        if (file == null)
            body = new FormUrlEncodedContent(fields);
        else
        {
            var multi = new MultipartFormDataContent();
            foreach (var f in fields)
                multi.Add(new StringContent(f.Value ?? ""), "\"" + f.Key + "\"");
            multi.Add(file.Item3, "\"" + file.Item1 + "\"", "\"" + file.Item2 + "\"");
            body = multi;
        }
        return Read(client.PostAsync(Page.ActionUrl, body).Result);
    }

    private SitePage Read(HttpResponseMessage response)
    {
        Page = new SitePage(response.RequestMessage.RequestUri, (int)response.StatusCode, response.Content.ReadAsStringAsync().Result);
        return Page;
    }
}

/// <summary>
/// a page the site answered with: its address, status and HTML
/// </summary>
public class SitePage
{
    public SitePage(Uri url, int status, string html)
    {
        Url = url;
        Status = status;
        Html = html;
        Doc = new HtmlDocument();
        Doc.LoadHtml(html);
    }

    public Uri Url { get; private set; }
    public int Status { get; private set; }
    public string Html { get; private set; }
    public HtmlDocument Doc { get; private set; }

    /// <summary>
    /// the text a person reads on the page
    /// </summary>
    public string Text { get { return WebUtility.HtmlDecode(Doc.DocumentNode.InnerText); } }

    public string ActionUrl
    {
        get
        {
            var form = Doc.DocumentNode.SelectSingleNode("//form");
            string action = form == null ? "" : WebUtility.HtmlDecode(form.GetAttributeValue("action", ""));
            return new Uri(Url, action).ToString();
        }
    }

    public HtmlNode Node(string xpath)
    {
        var node = Doc.DocumentNode.SelectSingleNode(xpath);
        Assert.True(node != null, "no element " + xpath + " on " + Url);
        return node;
    }

    /// <summary>
    /// the element with this ASP.NET id ending (a control's ID inside its naming containers)
    /// </summary>
    public HtmlNode ById(string idEnd)
    {
        return Node("//*[@id='" + idEnd + "' or substring(@id, string-length(@id) - string-length('_" + idEnd + "') + 1) = '_" + idEnd + "']");
    }

    public bool Has(string idEnd)
    {
        return Doc.DocumentNode.SelectSingleNode("//*[@id='" + idEnd + "' or substring(@id, string-length(@id) - string-length('_" + idEnd + "') + 1) = '_" + idEnd + "']") != null;
    }

    /// <summary>
    /// the input name of the control with this id ending
    /// </summary>
    public string NameOf(string idEnd)
    {
        return ById(idEnd).GetAttributeValue("name", "");
    }

    /// <summary>
    /// the postback target of a LinkButton (or any element whose href/onclick calls __doPostBack)
    /// </summary>
    public string EventTargetOf(string xpath)
    {
        var node = Node(xpath);
        string js = WebUtility.HtmlDecode(node.GetAttributeValue("href", "") + node.GetAttributeValue("onclick", ""));
        int i = js.IndexOf("__doPostBack('", StringComparison.Ordinal);
        Assert.True(i >= 0, "no postback on " + xpath);
        i += "__doPostBack('".Length;
        return js.Substring(i, js.IndexOf('\'', i) - i);
    }

    /// <summary>
    /// the postback target of the LinkButton with this id ending
    /// </summary>
    public string TargetOf(string idEnd)
    {
        return EventTargetOf("//*[@id='" + idEnd + "' or substring(@id, string-length(@id) - string-length('_" + idEnd + "') + 1) = '_" + idEnd + "']");
    }

    /// <summary>
    /// the values the browser would post: hidden and text inputs, checked boxes and radios, selected
    /// options, text areas (buttons are left out: a click adds its own)
    /// </summary>
    public Dictionary<string, string> Fields()
    {
        var fields = new Dictionary<string, string>();
        var form = Doc.DocumentNode.SelectSingleNode("//form") ?? Doc.DocumentNode;
        foreach (var input in form.SelectNodes(".//input[@name]") ?? Enumerable.Empty<HtmlNode>())
        {
            string type = input.GetAttributeValue("type", "text").ToLowerInvariant();
            string name = WebUtility.HtmlDecode(input.GetAttributeValue("name", ""));
            if (type == "submit" || type == "button" || type == "image" || type == "file" || type == "reset") continue;
            if ((type == "checkbox" || type == "radio") && input.Attributes["checked"] == null) continue;
            fields[name] = WebUtility.HtmlDecode(input.GetAttributeValue("value", type == "checkbox" ? "on" : ""));
        }
        foreach (var select in form.SelectNodes(".//select[@name]") ?? Enumerable.Empty<HtmlNode>())
        {
            // a list of several choices with none chosen posts nothing; a drop-down posts its first
            var option = select.SelectSingleNode(".//option[@selected]") ?? (select.Attributes["multiple"] == null ? select.SelectSingleNode(".//option") : null);
            if (option != null)
                fields[WebUtility.HtmlDecode(select.GetAttributeValue("name", ""))] = WebUtility.HtmlDecode(option.GetAttributeValue("value", option.InnerText));
        }
        foreach (var area in form.SelectNodes(".//textarea[@name]") ?? Enumerable.Empty<HtmlNode>())
            fields[WebUtility.HtmlDecode(area.GetAttributeValue("name", ""))] = WebUtility.HtmlDecode(area.InnerText);
        return fields;
    }
}
