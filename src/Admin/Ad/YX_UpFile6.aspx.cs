/*
 * Saves an uploaded .jpg under YX_UpFile/Big with a timestamp name. It then appends
 * "YX_UpFile/Big/<name>|" to the TextBox33 field of the parent page's form1, building a
 * pipe-separated list of image paths.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
public partial class Admin_Ad_YX_UpFile6 : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        if (FileUpload1.PostedFile != null)
        {
            string webpath = "YX_UpFile/Big/";
            string filename = FileUpload1.FileName;
            // The extension is everything after the first dot, so "a.b.jpg" yields "b.jpg" and is
            // rejected. A name with no dot gives IndexOf -1, and the whole name becomes the
            // extension.
            int num1 = filename.IndexOf(".");
            string filetype = filename.Substring(num1 + 1).ToLower();

            if (filetype != "jpg")
            {
                Response.Write("<script>alert('图片只支持－－－jpg');location.href='YX_Upfile6.aspx';</script>");
                // Response.End stops the request, so a rejected file is never saved.
                Response.End();
            }

            string file = sjname() + "." + filetype;
            string path = Server.MapPath("~") + "\\YX_UpFile\\Big\\" + file;
            string size = FileUpload1.FileContent.Length.ToString();


            DrabeTra.DrabeTra_DB chanSql = new DrabeTra.DrabeTra_DB();
            chanSql.System_Http();

            FileUpload1.PostedFile.SaveAs(path);

            Response.Write("<script>parent.document.form1.TextBox33.value+='" + webpath + file + "|';</script>");
        }
    }

    /// <summary>
    /// Builds a 17-digit name from year, month, day, hour, minute, second and millisecond. Two
    /// uploads in the same millisecond get the same name, and the later one replaces the earlier
    /// file.
    /// </summary>
    public string sjname()
    {
        string sj = null;
        string[] sjlist = new string[6];
        sjlist[0] = System.DateTime.Now.Year.ToString();
        sjlist[1] = System.DateTime.Now.Month.ToString("00");
        sjlist[2] = System.DateTime.Now.Day.ToString("00");
        sjlist[3] = System.DateTime.Now.TimeOfDay.Hours.ToString("00");
        sjlist[4] = System.DateTime.Now.TimeOfDay.Minutes.ToString("00");
        sjlist[5] = System.DateTime.Now.ToString("ssfff");
        sj = sjlist[0] + sjlist[1] + sjlist[2] + sjlist[3] + sjlist[4] + sjlist[5];

        return sj;
    }
}
