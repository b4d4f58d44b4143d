/*
 * Lets an admin upload an advertisement image (gif, jpg, jpeg, bmp or swf) into the YX_Image\Ad
 * folder under a timestamp name. The relative path "YX_Image/Ad/…" is then written into imgUrl on
 * the parent page's form1. Other extensions get an alert and a redirect back to YX_Upfile.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_YX_Product_YX_Upfile : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        if (FileUpload1.PostedFile != null)
        {
            string sj = "YX_Image/Ad/";
            string sjgs, wjgs;
            string name = FileUpload1.FileName;
            // str only supplies the alert text; the allowed set is enforced by the comparisons
            // below.
            string str = "gif|jpg|jpeg|bmp|swf";
            int n = name.IndexOf(".");
            wjgs = name.Substring(n+1).ToLower();
            if (wjgs != "gif" && wjgs != "jpg" && wjgs != "jpeg" && wjgs != "bmp" && wjgs != "swf")
            {
                Response.Write("<script>alert('图片只支持－－－" + str + "');location.href='YX_Upfile.aspx';</script>");
                Response.End();
            }
            sjgs = sjname() + "." + wjgs;                        
            // MapPath("~") is the application root on disk, so this matches the relative sj prefix
            // sent to the parent page.
            string path = Server.MapPath("~") + "\\YX_Image\\Ad\\" + sjgs;
            string size;
            size = FileUpload1.FileContent.Length.ToString();
            FileUpload1.PostedFile.SaveAs(path);            
            Response.Write("<script>parent.document.form1.imgUrl.value='" + sj + sjgs + "';</script>");
        }
    }

    public string sjname()
    {
        string sjname = null;
        // Joins the year, then two-digit month, day, hour and minute, then "ssfff" (seconds and
        // milliseconds), giving 17 digits for a four-digit year. Each part reads DateTime.Now
        // separately.
        string[] Mydate = {DateTime.Now.Year.ToString(),DateTime.Now.Month.ToString("00"),
        DateTime.Now.Day.ToString("00"),
        DateTime.Now.TimeOfDay.Hours.ToString("00"),
        DateTime.Now.TimeOfDay.Minutes.ToString("00"),
        DateTime.Now.ToString("ssfff")};
        sjname = string.Concat(Mydate);
        return sjname;
    }
}
