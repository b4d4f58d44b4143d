/*
 * Helpers that drive the running site over HTTP like a browser. Get fetches a page, Form scrapes
 * the fields a browser would post, and Submit or Upload post them back with chosen fields set, so
 * hidden fields such as __EVENTTARGET travel with each post. AddAd, AddSlide and AddCouplet fill
 * the admin forms for each ad kind, IdOf reads an ad's id from the list, and Js and JsPath reach
 * the file the site writes under src. Every call blocks on its task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;

namespace AdminTests
{
    /// <summary>Drives the running site (./start) as a browser would.</summary>
    public static class Site
    {
        public const string Root = "http://127.0.0.1:8080/";
        public const string Admin = Root + "Admin/Ad/YX_AdminAd.aspx";
        public static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        public static readonly string Src = FindSrc();

        /// <summary>
        /// Tries up to 120 times a second apart, about two minutes; a refused connection arrives
        /// wrapped in AggregateException by .Result, and after the last try the loop just ends,
        /// leaving later requests to fail.
        /// </summary>
        static Site()
        {
            // the first request compiles the site; wait for the start command to bring it up
            for (int i = 0; i < 120; i++)
            {
                try { if (Http.GetAsync(Admin).Result.IsSuccessStatusCode) return; }
                catch (AggregateException) { }
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Walks up from the test output folder until one holds src/web.config; with none, the
        /// directory becomes null and Path.Combine throws.
        /// </summary>
        static string FindSrc()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "src", "web.config"))) dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "src");
        }

        /// <summary>
        /// GetStringAsync throws on a non-success status, surfacing here as AggregateException.
        /// </summary>
        public static string Get(string url) => Http.GetStringAsync(url).Result;

        /// <summary>The fields a browser would post back: hidden and text inputs, checked radios.</summary>
        public static Dictionary<string, string> Form(string html)
        {
            var form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(html, "<input [^>]*>"))
            {
                string type = Attr(m.Value, "type"), name = Attr(m.Value, "name");
                if (name != null && (type == "hidden" || type == "text" || type == "radio" && m.Value.Contains("checked")))
                    form[name] = WebUtility.HtmlDecode(Attr(m.Value, "value") ?? "");
            }
            return form;
        }

        static string Attr(string tag, string name)
        {
            Match m = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>Opens the page, fills the named fields (name, value, ...) and posts it back.</summary>
        public static string Submit(string url, params string[] fields)
        {
            Dictionary<string, string> form = Form(Get(url));
            // Fields come in name, value pairs and override scraped ones, e.g. ("iPage", "2")
            // replaces the page's iPage; an odd count runs past the array.
            for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            return Http.PostAsync(url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Posts a file to an upload frame, with the Referer a browser sends from the admin frame.</summary>
        public static string Upload(string url, string fileName, string referer)
        {
            var content = new MultipartFormDataContent();
            foreach (var field in Form(Get(url))) content.Add(new StringContent(field.Value), field.Key);
            content.Add(new StringContent("上传"), "Button1");
            // The file name, not the bytes, carries the extension the upload pages check.
            content.Add(new ByteArrayContent(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 }), "FileUpload1", fileName);
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            // A null referer sends no Referer header at all.
            if (referer != null) request.Headers.Referrer = new Uri(referer);
            return Http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// T plus ten hex digits, eleven characters with no regex metacharacters, so IdOf can
        /// splice it unescaped.
        /// </summary>
        public static string NewName() => "T" + Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>The YX_ID of the ad of that name, from the list of all ads (newest first).</summary>
        public static int IdOf(string name)
        {
            // Matches the edit link ending YX_MID=<id>'>name; 0 when the ad is not listed.
            Match m = Regex.Match(Get(Admin + "?YX_Flag=0"), "YX_MID=(\\d+)'>" + name + "<");
            return m.Success ? int.Parse(m.Groups[1].Value) : 0;
        }

        public static string Js(string name) => File.ReadAllText(JsPath(name));

        /// <summary>
        /// The site names each ad's JS file after the ad, under src/Include/Ad.
        /// </summary>
        public static string JsPath(string name) => Path.Combine(Src, "Include", "Ad", name + ".JS");

        /// <summary>Adds a picture (RadioButton4), Flash (RadioButton5) or floating (RadioButton7) ad.</summary>
        public static string AddAd(string name, string radio, string picture = "YX_UpFile/Big/p.jpg")
        {
            // T1 holds the picture path, p.jpg by default, and the size is fixed at 120x60.
            return Submit(Admin + "?YX_FS=Add", "AddType", radio, "TextBox2", name, "T1", picture,
                "TextBox5", "http://example.com/" + name, "TextBox9", "120", "TextBox10", "60",
                "TextBox12", "图片广告", "Button1", "保存");
        }

        public static string AddSlide(string name, string pictures)
        {
            return Submit(Admin + "?YX_FS=Slide", "TextBox13", name, "imgUrlx", pictures, "TextBox14", "http://example.com/s",
                "TextBox15", "300", "TextBox16", "200", "TextBox17", "幻灯", "TextBox18", "slide", "Button6", "保存");
        }

        public static string AddCouplet(string name, string pictures)
        {
            return Submit(Admin + "?YX_FS=dob", "TextBox25", name, "TextBox26", pictures, "TextBox27", "http://example.com/c",
                "TextBox28", "70", "TextBox29", "70", "TextBox30", "对联", "TextBox31", "couplet", "Button10", "保存");
        }
    }
}
