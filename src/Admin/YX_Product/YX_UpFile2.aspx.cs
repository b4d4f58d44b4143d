/*
 * Accepts an admin upload of a gif, jpg, jpeg, bmp or swf file and saves it under YX_UpFile\Big
 * with a time-based name from sjname. It then writes the relative path into T1 on the parent
 * page's form1. Any other extension triggers a script alert that sends the browser back to
 * YX_Upfile2.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_YX_Product_YX_UpFile2 : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        if (FileUpload1.PostedFile != null)
        {
            DrabeTra.DrabeTra_DB ch = new DrabeTra.DrabeTra_DB();
            string sj = "YX_UpFile/Big/";
            string sjgs;
            string name = FileUpload1.FileName;
            string wjgs;
            int n = name.IndexOf(".");
            // Takes the text after the first dot and lowercases it, so "Photo.JPEG" gives "jpeg"
            // and passes.
            wjgs = name.Substring(n + 1).ToLower();
            if (wjgs != "gif" && wjgs != "jpg" && wjgs != "jpeg" && wjgs != "bmp" && wjgs != "swf")
            {
                Response.Write("<script>alert('图片只支持－－－gif|jpg|jpeg|bmp|swf');location.href='YX_Upfile2.aspx';</script>");
                // Ends the response, so nothing below runs for a refused extension.
                Response.End();
            }
            // The client's base name is dropped, and only the timestamp plus the lowercased
            // extension is stored.
            sjgs = sjname() + "." + wjgs;


            //上传大图片

            string bpath = Server.MapPath("~") + "\\YX_UpFile\\Big\\" + sjgs;
            string size;
            size = FileUpload1.FileContent.Length.ToString();
            ch.System_Http();
            FileUpload1.PostedFile.SaveAs(bpath);

            // Assigns rather than appends, so T1 holds only the latest upload's path.
            Response.Write("<script>parent.document.form1.T1.value='" + sj + sjgs + "';</script>");
        }
    }

    public string sjname()
    {
        string sjname = null;
        string[] Mydate = {DateTime.Now.Year.ToString(),DateTime.Now.Month.ToString("00"),
        DateTime.Now.Day.ToString("00"),
        DateTime.Now.TimeOfDay.Hours.ToString("00"),
        DateTime.Now.TimeOfDay.Minutes.ToString("00"),
        DateTime.Now.ToString("ssfff")};
        sjname = string.Concat(Mydate);
        return sjname;
    }
}
