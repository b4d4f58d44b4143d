/*
 * End-to-end tests of the ad admin page, run through Site against the live site and its database.
 * Each test adds ads under fresh names from NewName, then checks the listing, the edit form, or
 * the JS file the site writes for each ad. The list filter YX_Flag selects the kind: 0 all, 2
 * Flash, 3 slide, 4 couplet, 5 the RadioButton7 kind. Ads stay in the database between tests, so
 * most assertions look for a test's own names.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;
using static AdminTests.Site;

namespace AdminTests
{
    public class AdminAdTests
    {
        /// <summary>
        /// Picture ads come from RadioButton4 and Flash from RadioButton5; the unfiltered list must
        /// hold both and the YX_Flag=2 list only the Flash one.
        /// </summary>
        [Fact]
        public async Task ListsAllAdsAndOneType()
        {
            string picture = NewName(), flash = NewName();
            AddAd(picture, "RadioButton4");
            AddAd(flash, "RadioButton5");

            string all = Get(Admin + "?YX_Flag=0");
            Assert.Matches("<title>\\s*http://127.0.0.1:8080/\\s*</title>", all);
            // A row shows name, kind, the alt text AddAd puts in TextBox12, and width x height,
            // here 120x60 from TextBox9 and TextBox10.
            Assert.Matches(">" + flash + "</a></td><td>Flash广告</td><td>图片广告</td><td>120x60</td>", all);
            Assert.Matches(">" + picture + "</a></td><td>图片广告</td>", all);
            // The Flash ad was added second, so in this list it must come first.
            Assert.True(all.IndexOf(flash) < all.IndexOf(picture), "newest first");
            Assert.Contains("<tr bgcolor=\"#EFFFDA\"", all);
            Assert.Equal("utf-8", (await Http.GetAsync(Admin)).Content.Headers.ContentType.CharSet);

            string flashes = Get(Admin + "?YX_Flag=2");
            Assert.Contains(flash, flashes);
            Assert.DoesNotContain(picture, flashes);
        }

        [Fact]
        public void PagesTwentyAdsAPageByLinkAndDropDown()
        {
            string[] names = new string[21];
            for (int i = 0; i < names.Length; i++) AddAd(names[i] = NewName(), "RadioButton7");

            // With 21 ads of this kind and 20 a page, page 1 must hold names[0] to names[19] and
            // page 2 only names[20]; the total of 21 holds only if no YX_Flag=5 ad existed before
            // this test.
            string first = Get(Admin + "?YX_Flag=5");
            Assert.Contains("共有21条记录", first);
            Assert.Contains(names[19], first);
            Assert.DoesNotContain(names[20], first);
            Assert.Contains("<option value=\"2\">2页</option>", first);

            string second = Get(Admin + "?iPage=2&YX_Flag=5");
            Assert.Contains("当前页：第2/2页", second);
            Assert.Contains(names[20], second);
            Assert.DoesNotContain(names[0], second);

            // Posts back with __EVENTTARGET naming the iPage drop-down, as changing it would, so
            // page 2 is chosen by the form rather than the query string.
            string chosen = Submit(Admin + "?YX_Flag=5", "__EVENTTARGET", "iPage", "iPage", "2");
            Assert.Contains("当前页：第2/2页", chosen);
            Assert.Contains(names[20], chosen);
            Assert.DoesNotContain(names[0], chosen);
        }

        [Fact]
        public void AddsPictureAdWithItsJs()
        {
            string name = NewName();
            Assert.Contains("保存并生成成功", AddAd(name, "RadioButton4", "YX_UpFile/Big/a1.jpg"));
            Assert.True(IdOf(name) > 0);
            // The JS is one document.write of a link around the image: the saved path gets a ../
            // prefix, and width, height and alt come from the form.
            Assert.Equal("document.write(\"<a href='http://example.com/" + name + "' target='_blank'><img border=0 src=../YX_UpFile/Big/a1.jpg width='120' height='60' alt='图片广告'></a>\");",
                Js(name).Trim());
        }

        [Fact]
        public void NewAdGetsTheNextId()
        {
            string a = NewName(), b = NewName();
            AddAd(a, "RadioButton4");
            AddAd(b, "RadioButton4");
            Assert.Equal(IdOf(a) + 1, IdOf(b));
        }

        [Fact]
        public void AddsSlideAdWithItsPictures()
        {
            string name = NewName();
            // Slide pictures are joined by |; in the JS each gets a leading / and the trailing |
            // is dropped, so s1.jpg|s2.jpg| becomes '/YX_UpFile/Big/s1.jpg|/YX_UpFile/Big/s2.jpg'.
            Assert.Contains("保存并生成成功", AddSlide(name, "YX_UpFile/Big/s1.jpg|YX_UpFile/Big/s2.jpg|"));
            Assert.Matches(name + "</a></td><td>幻灯片广告</td><td>slide</td><td>300x200", Get(Admin + "?YX_Flag=3"));
            string js = Js(name);
            Assert.Contains("var pics = '/YX_UpFile/Big/s1.jpg|/YX_UpFile/Big/s2.jpg';", js);
            Assert.Contains("var focus_width=300;", js);
            Assert.Contains("<embed ID=\"focus_flash\" src=\"/include/playswf.swf\" ", js);

            string typed = NewName();
            // A single picture with no trailing | must come out whole, with nothing cut from its
            // end.
            AddSlide(typed, "YX_UpFile/Big/s9.jpg");
            Assert.Contains("var pics = '/YX_UpFile/Big/s9.jpg';", Js(typed));
        }

        [Fact]
        public void AddsCoupletAdSplitBetweenBothSides()
        {
            string name = NewName();
            Assert.Contains("保存并生成成功", AddCouplet(name, "YX_UpFile/Big/c1.jpg|YX_UpFile/Big/c2.jpg"));
            Assert.Matches(name + "</a></td><td>对联广告</td>", Get(Admin + "?YX_Flag=4"));
            string js = Js(name);
            // The first picture goes to the left block f1 and the second to the right block f2.
            Assert.Matches("id=f1 [^\n]*<img src=../YX_UpFile/Big/c1.jpg [^\n]*</table>", js);
            Assert.Matches("id=f2 [^\n]*<img src=../YX_UpFile/Big/c2.jpg [^\n]*</table>", js);
        }

        [Fact]
        public void EditsPictureAdAsFlash()
        {
            string name = NewName();
            AddAd(name, "RadioButton4");
            string url = Admin + "?YX_FS=Edit&YX_MID=" + IdOf(name);
            string form = Get(url);
            Assert.Contains("value=\"YX_UpFile/Big/p.jpg\"", form);
            Assert.Contains("value=\"http://example.com/" + name + "\"", form);

            // Choosing RadioButton2 in EditType turns the picture ad into Flash; only the width
            // changes, so the list shows 200x60 and the ad moves to YX_Flag=2.
            Assert.Contains("保存并生成成功", Submit(url, "EditType", "RadioButton2", "imgUrl", "YX_Image/Ad/f.swf",
                "TextBox6", "200", "TextBox7", "改过", "Button3", "保存"));
            Assert.Matches(name + "</a></td><td>Flash广告</td><td>改过</td><td>200x60", Get(Admin + "?YX_Flag=2"));
            Assert.Contains("<param name='movie' value=../YX_Image/Ad/f.swf />", Js(name));
        }

        [Fact]
        public void EditsSlideAd()
        {
            string name = NewName();
            AddSlide(name, "YX_UpFile/Big/s1.jpg|");
            string url = Admin + "?YX_FS=Edit&YX_MID=" + IdOf(name);
            Assert.Contains("value=\"YX_UpFile/Big/s1.jpg|\"", Get(url));

            Assert.Contains("保存并生成成功", Submit(url, "imgUrlx2", "YX_UpFile/Big/s1.jpg|YX_UpFile/Big/s3.jpg|",
                "TextBox21", "400", "Button8", "保存"));
            Assert.Matches(name + "</a></td><td>幻灯片广告</td><td>slide</td><td>400x200", Get(Admin + "?YX_Flag=3"));
            Assert.Contains("var pics = '/YX_UpFile/Big/s1.jpg|/YX_UpFile/Big/s3.jpg';", Js(name));
        }

        [Fact]
        public void EditsCoupletAdThenRegeneratesJs()
        {
            string name = NewName();
            AddCouplet(name, "YX_UpFile/Big/c1.jpg|YX_UpFile/Big/c2.jpg|");
            string url = Admin + "?YX_FS=Edit&YX_MID=" + IdOf(name);
            Assert.Contains("value=\"YX_UpFile/Big/c1.jpg|YX_UpFile/Big/c2.jpg|\"", Get(url));

            string answer = Submit(url, "TextBox33", "YX_UpFile/Big/e1.jpg|YX_UpFile/Big/e2.jpg|YX_UpFile/Big/e3.jpg", "Button12", "保存");
            Assert.Contains("生成成功", answer);
            string js = Js(name);
            // Three pictures split two to one: e1 and e2 go to f1, e3 to f2.
            Assert.Matches("id=f1 [^\n]*e1.jpg [^\n]*e2.jpg [^\n]*</table>", js);
            Assert.Matches("id=f2 [^\n]*e3.jpg [^\n]*</table>", js);
        }

        [Fact]
        public void DeletesTickedAdsAndTheirJs()
        {
            string a = NewName(), b = NewName(), kept = NewName();
            AddAd(a, "RadioButton4");
            AddAd(b, "RadioButton4");
            AddAd(kept, "RadioButton4");

            // YX_CH carries the ticked ids comma-separated, as a checkbox group posts them.
            Submit(Admin, "YX_CH", IdOf(a) + "," + IdOf(b), "Button2", "删除选中");
            string list = Get(Admin);
            Assert.DoesNotContain(a, list);
            Assert.DoesNotContain(b, list);
            Assert.Contains(kept, list);
            Assert.False(File.Exists(JsPath(a)) || File.Exists(JsPath(b)));
            Assert.True(File.Exists(JsPath(kept)));
            // Form collects no checkboxes, so this post ticks nothing and the kept ad must still
            // be listed.
            Assert.Contains(kept, Submit(Admin, "Button2", "删除选中"));
        }

        [Fact]
        public void CreateJsRewritesEveryAdJs()
        {
            string name = NewName(), slide = NewName();
            AddAd(name, "RadioButton4");
            AddSlide(slide, "YX_UpFile/Big/s9.jpg");
            File.Delete(JsPath(name));
            File.Delete(JsPath(slide));
            // The list total is the number of ads, and the page must report one JS written for
            // each of them, including the two just deleted.
            int count = int.Parse(Regex.Match(Get(Admin), "共有(\\d+)条记录").Groups[1].Value);

            Assert.Contains("生成成功，共生成" + count + "个JS", Get(Site.Root + "Admin/Ad/YX_CreateJS.aspx"));
            Assert.Contains("src=../YX_UpFile/Big/p.jpg", Js(name));
            Assert.Contains("var pics = '/YX_UpFile/Big/s9.jpg';", Js(slide));
            Assert.Contains("<embed ID=\"focus_flash\" src=\"/include/playswf.swf\" ", Js(slide));
        }

        [Fact]
        public void EditRefusesNonNumericId()
        {
            // The id decodes to 1 or 1=1; the page must answer with an alert script and no form.
            string answer = Get(Admin + "?YX_FS=Edit&YX_MID=1%20or%201=1");
            Assert.StartsWith("<script>alert('参数错误')", answer);
            Assert.DoesNotContain("<form", answer);
        }
    }
}
