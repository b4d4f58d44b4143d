/*
 * Checks the picture upload frames through Site.Upload, which sends the admin page as Referer. A
 * jpg must be saved under the page's folder and the reply script must write its path into the
 * parent form's field; a png, or a post from elsewhere, is refused and leaves the folder's file
 * count unchanged.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static AdminTests.Site;

namespace AdminTests
{
    public class UploadTests
    {
        const string Ad = "Admin/Ad/", Product = "Admin/YX_Product/";

        /// <summary>
        /// Each row gives a page, the folder it saves into, and the start of the script it returns:
        /// value=' replaces the parent field, value+=' appends for fields that gather several
        /// pictures.
        /// </summary>
        [Theory]
        [InlineData(Product + "YX_UpFile2.aspx", "YX_UpFile/Big/", "T1.value='")]
        [InlineData(Product + "YX_Upfile.aspx", "YX_Image/Ad/", "imgUrl.value='")]
        [InlineData(Ad + "YX_UpFile3.aspx", "YX_UpFile/Big/", "imgUrlx.value+='")]
        [InlineData(Ad + "YX_Upfile4.aspx", "YX_UpFile/Big/", "imgUrlx2.value+='")]
        [InlineData(Ad + "YX_Upfile5.aspx", "YX_UpFile/Big/", "TextBox26.value+='")]
        [InlineData(Ad + "YX_UpFile6.aspx", "YX_UpFile/Big/", "TextBox33.value+='")]
        public void SavesPictureAndFillsTheParentField(string page, string folder, string field)
        {
            string answer = Upload(Root + page, "photo.jpg", Admin);
            // The saved name is digits then .jpg, so the group gives the path relative to src.
            Match m = Regex.Match(answer, "<script>parent.document.form1." + Regex.Escape(field) + "(" + folder + "\\d+\\.jpg)");
            Assert.True(m.Success, answer);
            Assert.True(File.Exists(Path.Combine(Src, m.Groups[1].Value)));
            Assert.Contains("<form name=\"form1\"", Get(Admin));
        }

        [Fact]
        public void RefusesWrongFileType()
        {
            int before = Directory.GetFiles(Path.Combine(Src, "YX_UpFile", "Big")).Length;
            string answer = Upload(Root + Ad + "YX_UpFile3.aspx", "photo.png", Admin);
            Assert.StartsWith("<script>alert('图片只支持－－－jpg');location.href='YX_Upfile3.aspx';</script>", answer);
            Assert.Equal(before, Directory.GetFiles(Path.Combine(Src, "YX_UpFile", "Big")).Length);
            Assert.Contains("FileUpload1", Get(Root + Ad + "YX_Upfile3.aspx"));
        }

        [Fact]
        public void RefusesPostFromAnotherSite()
        {
            int before = Directory.GetFiles(Path.Combine(Src, "YX_UpFile", "Big")).Length;
            // A missing Referer and one from another host must both get the refusal text that
            // DrabeTra_DB.System_Http writes.
            foreach (string referer in new[] { null, "http://example.com/Admin/Ad/YX_AdminAd.aspx" })
            {
                string answer = Upload(Root + Ad + "YX_UpFile6.aspx", "photo.jpg", referer);
                Assert.StartsWith("<script>alert('禁止从站外提交数据')", answer);
                Assert.DoesNotContain("parent.document", answer);
            }
            Assert.Equal(before, Directory.GetFiles(Path.Combine(Src, "YX_UpFile", "Big")).Length);
        }
    }
}
