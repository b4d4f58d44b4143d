/*
 * Regenerates one JavaScript include file for each row of the YX_Ad table. Page_Load opens YX_sql,
 * reads every row and passes its link, size, image path, text, name and numeric type to CreateJs,
 * counting the rows it hands over. CreateJs builds a script string for the row's type and writes
 * it as UTF-8 to Include/Ad/<name>.JS under the site root, replacing any earlier file. Types 1 to
 * 5 emit a linked image, a plugin object, a slideshow object, two scroll-following image columns
 * or a drifting image. Any other type leaves an empty file.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.IO;
using System.Text;
public partial class Admin_Ad_YX_CreateJS : System.Web.UI.Page
{
    /// <summary>
    /// There is no postback branch, so every load of this page rewrites all ad scripts and then
    /// redirects away.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        string adurl, width, height, picurl, exp, jsname;
        DrabeTra.YX_sql yxsql = new DrabeTra.YX_sql();
        // Counts the rows handed to CreateJs; the total appears in the closing alert.
        int num = 0;
        yxsql.Open();
        SqlDataReader dr = yxsql.Re_dr("select * from YX_Ad");
        while (dr.Read())
        {
            adurl = dr["YX_AdUrl"].ToString();
            width = dr["YX_AdWidth"].ToString();
            height = dr["YX_AdHeight"].ToString();
            picurl = dr["YX_AdAddr"].ToString();
            exp = dr["YX_AdExp"].ToString();
            jsname = dr["YX_AdName"].ToString();

            // YX_AdType is parsed as Int16 and widened to int. An empty or non-numeric value
            // throws here and ends the run before the alert.
            CreateJs(adurl, width, height, picurl, exp, jsname, Convert.ToInt16(dr["YX_AdType"].ToString()));

            num = num + 1;
        }

        // The reader is closed before the connection it reads from.
        dr.Close();
        yxsql.Close();

        Response.Write("<script>alert('生成成功，共生成" + num.ToString() + "个JS');location.href='YX_AdminAd.aspx';</script>");
    }

    /// <summary>
    /// All string arguments are pasted verbatim into script text, and jsname becomes the file name.
    /// Only the block whose type matches adtype builds its string, and the switch at the end writes
    /// that string.
    /// </summary>
    public void CreateJs(string adurl, string width, string height, string picurl, string exp, string jsname, int adtype)
    {
        string Url, sjstr;
        // For example, jsname "top" maps to <site root>\Include\Ad\top.JS.
        Url = Server.MapPath("~") + "\\Include\\Ad\\" + jsname + ".JS";
        // append is false, so an existing file is truncated. The file is created before the type
        // is checked, which is why an unmatched type still leaves an empty file.
        StreamWriter sw = new StreamWriter(Url, false, Encoding.UTF8);

        string h_photourl;
        h_photourl = "";

        // Type 3 treats picurl as a '|'-separated list of image paths, which may end with '|'.
        if (adtype == 3)
        {
            // TrimEnd removes every trailing pipe, so "a.jpg|b.jpg|" gives ["a.jpg","b.jpg"]. An
            // empty picurl gives one empty entry.
            string[] picarray = picurl.TrimEnd('|').Split('|');
            sjstr = "";
            for (int i = 0; i < picarray.Length; i++)
            {
                // Each path gets the Hope_SitUrl prefix and a trailing '|'. With prefix P this
                // builds "Pa.jpg|Pb.jpg|".
                sjstr = sjstr + new DrabeTra.DrabeTra_CMS().Hope_SitUrl + picarray[i] + "|";
            }

            h_photourl = "<!-- \n";
            h_photourl = h_photourl + "var focus_width=" + width + ";  \n ";
            h_photourl = h_photourl + "var focus_height=" + height + "; \n";
            // text_height is 0, so swf_height equals focus_height.
            h_photourl += "var text_height=0; \n";
            h_photourl += "var swf_height = focus_height+text_height; \n";
            // Split always returns at least one entry, so sjstr is never empty. The Substring
            // drops only the last '|' added by the loop.
            h_photourl = h_photourl + "var pics = '" + sjstr.Substring(0, sjstr.Length - 1) + "';\n";
            // adurl and exp go between single quotes unescaped, so their text must not contain a
            // single quote or a line break.
            h_photourl = h_photourl + "var links = '" + adurl + "'; \n";
            h_photourl = h_photourl + "var texts = '" + exp + "'; \n";
            h_photourl += "document.write('<object ID=\"focus_flas\" classid=\"clsid:d27cdb6e-ae6d-11cf-96b8-444553540000\" codebase=\"http://fpdownload.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=6,0,0,0\" width=\"'+ focus_width +'\" height=\"'+ swf_height +'\">'); \n";
            h_photourl = h_photourl + "document.write('<param name=\"allowScriptAccess\" value=\"sameDomain\"><param name=\"movie\" value=\"" + new DrabeTra.DrabeTra_CMS().Hope_SitUrl + "include/playswf.swf\"><param name=\"quality\" value=\"high\"><param name=\"bgcolor\" value=\"#FFFFFF\">'); \n";
            h_photourl += "document.write('<param name=\"menu\" value=\"false\"><param name=wmode value=\"opaque\">'); \n";
            // The object's param and the embed below receive the same parameter string, which the
            // browser assembles from the script variables.
            h_photourl += "document.write('<param name=\"FlashVars\" value=\"pics='+pics+'&links='+links+'&texts='+texts+'&borderwidth='+focus_width+'&borderheight='+focus_height+'&textheight='+text_height+'\">'); \n";
            h_photourl = h_photourl + "document.write('<embed ID=\"focus_flash\" src=\"" + new DrabeTra.DrabeTra_CMS().Hope_SitUrl + "include/playswf.swf\" wmode=\"opaque\" FlashVars=\"pics='+pics+'&links='+links+'&texts='+texts+'&borderwidth='+focus_width+'&borderheight='+focus_height+'&textheight='+text_height+'\" menu=\"false\" bgcolor=\"#C5C5C5\" quality=\"high\" width=\"'+ focus_width +'\" height=\"'+ swf_height +'\" allowScriptAccess=\"sameDomain\" type=\"application/x-shockwave-flash\" pluginspage=\"http://www.macromedia.com/go/getflashplayer\" />');\n\t\tdocument.write('</object>'); \n";
            h_photourl += "//-->";          

        }

        string flash = "";
        // Type 2 uses single-quoted markup so it can sit inside the double-quoted document.write
        // in case 2. The image path is given relative to "../".
        if (adtype == 2)
        {
            flash = flash + "<object classid='clsid:D27CDB6E-AE6D-11cf-96B8-444553540000' codebase='http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=7,0,19,0' width=" + width + " height=" + height + ">";
            flash = flash + "<param name='movie' value=../" + picurl + " />";
            flash = flash + "<param name='quality' value='high' />";
            flash = flash + "<embed src=../" + picurl + " quality='high' pluginspage='http://www.macromedia.com/go/getflashplayer' type='application/x-shockwave-flash' width=" + width + " height=" + height + "></embed>";
            flash = flash + "</object>";
        }

        string pic = "";
        // Type 5 writes a div with id 'img' and moves it 1px every 30ms, bouncing off the edges of
        // the visible area. The script reaches that div through the global name img.
        if (adtype == 5)
        {
            pic = pic + "document.write(\"<div id='img' style='position:absolute;'>\");";
            // Clicking the image calls pause_resume, which toggles the movement.
            pic = pic + "document.write(\"<a href='" + adurl + "' target='_blank'><img src=../" + picurl + " onClick='pause_resume();' width=" + width + " height=" + height + "></a></div>\");\n";
            pic += "<!-- Begin \n";
            pic += "var xPos = 20;\n";
            pic += "var yPos = document.body.clientHeight;\n";
            pic += "var step = 1;\n";
            pic += "var delay = 30;\n ";
            pic += "var height = 0;\n";
            pic += "var Hoffset = 0;\n";
            pic += "var Woffset = 0;\n";
            pic += "var yon = 0;\n";
            pic += "var xon = 0;\n";
            pic += "var pause = true;\n";
            pic += "var interval;\n";
            pic += "img.style.top = yPos;\n";
            pic += "function changePos() {\n";
            pic += "width = document.body.clientWidth;\n";
            pic += "height = document.body.clientHeight;\n";
            pic += "Hoffset = img.offsetHeight;\n";
            pic += "Woffset = img.offsetWidth;\n";
            pic += "img.style.left = xPos + document.body.scrollLeft;\n";
            pic += "img.style.top = yPos + document.body.scrollTop;\n";
            // yon and xon are direction flags: 1 moves down or right, 0 moves up or left.
            pic += "if (yon) {\n";
            pic += "yPos = yPos + step;\n";
            pic += "}\n";
            pic += "else {\n";
            pic += "yPos = yPos - step;\n";
            pic += "}\n";
            // Passing 0 clamps the position to 0 and reverses the direction.
            pic += "if (yPos < 0) {\n";
            pic += "yon = 1;\n";
            pic += "yPos = 0;\n";
            pic += "}\n";
            // The lower bound is the client height minus the image height. For example, a height
            // of 600 with a 100px image caps yPos at 500 and turns it upward.
            pic += "if (yPos >= (height - Hoffset)) {\n";
            pic += "yon = 0;\n";
            pic += "yPos = (height - Hoffset);\n";
            pic += "}\n";
            pic += "if (xon) {\n";
            pic += "xPos = xPos + step;\n";
            pic += "}\n";
            pic += "else {\n";
            pic += "xPos = xPos - step;\n";
            pic += "}\n";
            pic += "if (xPos < 0) {\n";
            pic += "xon = 1;\n";
            pic += "xPos = 0;\n";
            pic += "}\n";
            pic += "if (xPos >= (width - Woffset)) {\n";
            pic += "xon = 0;\n";
            pic += "xPos = (width - Woffset);\n";
            pic += "}\n";
            pic += "}\n";
            pic += "function start() {\n";
            pic += "img.visibility = 'visible';\n";
            pic += "interval = setInterval('changePos()', delay);\n";
            pic += "}\n";
            pic += "function pause_resume() {\n";
            // pause is true while the interval is running, so the first click stops the movement
            // and the next click restarts it.
            pic += "if(pause) {\n";
            pic += "clearInterval(interval);\n";
            pic += "pause = false;\n";
            pic += "}\n";
            pic += "else {\n";
            pic += "interval = setInterval('changePos()',delay);\n";
            pic += "pause = true;\n";
            pic += "}\n";
            pic += "}\n";
            pic += "start();\n";
            pic += "//  End -->\n";
        }

        string ku = "";
        // Type 4 builds two columns of 70x70 images that follow the page scroll. An empty picurl
        // makes the Substring below throw.
        if (adtype == 4 && picurl != null)
        {
            // Only one trailing '|' is removed here.
            string piclist = picurl.Substring(picurl.Length - 1, 1);
            if (piclist == "|")
            {
                piclist = picurl.Substring(0, picurl.Length - 1);
            }
            else piclist = picurl;

            // The entries returned by ret_Power are used directly as the image paths for both
            // columns.
            string[] picarray = DrabeTra.DrabeTra_fc.ret_Power(piclist);
            int PicNum = picarray.Length;
            int PicNum2 = 0;

            // PicNum2 is the left column's share: half rounded up when there are two or more
            // images, otherwise all of them. So 5 images split 3/2, 4 split 2/2, and 1 splits 1/0.
            if (PicNum % 2 == 0)
            {
                if (PicNum >= 2)
                {
                    PicNum2 = PicNum / 2;
                }
                else
                {
                    PicNum2 = PicNum;
                }
            }
            else
            {
                if (PicNum >= 2)
                {
                    PicNum2 = PicNum / 2 + 1;
                }
                else
                {
                    PicNum2 = PicNum;
                }
            }

            ku += "      //常数定义  \n ";
            ku += "self.onError=null;  \n";
            ku += " currentX   =   currentY   =   0;  \n";
            ku += "whichIt   =   null;  \n";
            ku += " lastScrollX   =   0;   //最后离左边距离的负值  \n";
            ku += " lastScrollY   =0;     //最后离顶部的高度的负值  \n";
            ku += "//----------------------start   fun秒执行一次 \n";
            // Each call closes a tenth of the remaining scroll gap, rounded away from zero so it
            // always moves at least 1px. For example, after scrolling from 0 to 200, successive
            // steps are 20, 18 and so on.
            ku += "function   heartBeat(id1,id2)   {          \n";
            ku += "diffY   =   document.body.scrollTop; \n";
            ku += " diffX   =   document.body.scrollLeft; \n";
            ku += " if(diffY   !=   lastScrollY)   {       \n";
            ku += "percent   =   .1   *   (diffY   -   lastScrollY);  \n";
            ku += "if(percent   >   0)   percent   =   Math.ceil(percent);   \n";
            ku += " else   percent   =   Math.floor(percent);   \n";
            ku += " id1.style.pixelTop   +=   percent; \n";
            ku += "id2.style.pixelTop   +=   percent; \n";
            ku += "lastScrollY   =   lastScrollY   +   percent;  \n";
            ku += " }     ";
            ku += "if(diffX   !=   lastScrollX)   {     \n";
            ku += " percent   =   .1   *   (diffX   -   lastScrollX); \n";
            ku += "if(percent   >   0)   percent   =   Math.ceil(percent);  \n";
            ku += " else   percent   =   Math.floor(percent); \n";
            ku += "id1.style.pixelTop   +=   percent;   \n";
            ku += " id2.style.pixelTop   +=   percent; \n";
            ku += " lastScrollX   =   lastScrollX   +   percent;    \n";
            ku += "  } \n";
            ku += " } \n";
            ku += "//-----------------------end   fun   \n";
            // The left column sits at 6px when the screen is wider than 800, otherwise at 145px.
            // The right column sits at 920px above 840, otherwise at 580px.
            ku += "scr=screen.width \n";
            ku += "left_1=(scr>800)?6:145   \n";
            ku += "right_1=(scr>840)?920:580  \n";
            // The first PicNum2 images fill column f1.
            ku += "document.write(\"<DIV   id=f1   style='left:   \"+left_1+\"px;   top:   215px;   POSITION:   absolute;'><table>";

            for (int i = 0; i < PicNum2; i++)
            {
                ku = ku + "<tr><td><img src=../" + picarray[i] + " border=0 width='70' height='70'></td></tr>";
            }

            ku += "</table></div>\") \n";
            ku += "document.write(\"<DIV   id=f2   style='left:   \"+right_1+\"px;   top:   215px;   POSITION:   absolute;'><table>";

            // The remaining images go to column f2.
            for (int i = PicNum2; i < PicNum; i++)
            {
                ku = ku + "<tr><td><img src=../" + picarray[i] + " border=0 width='70' height='70'></td></tr>";
            }


            ku += "</table></div>\") \n";
            // Starts heartBeat every 50ms, passing the two divs through their id globals f1 and
            // f2.
            ku += "action = window.setInterval(\"heartBeat(f1,f2)\", 50);  \n";
        }

        switch (adtype)
        {
            case 1:
                // Type 1 is built inline; alt shows exp, and the single-quoted attributes keep the
                // outer double-quoted string intact.
                sw.WriteLine("document.write(\"<a href='" + adurl + "' target='_blank'><img border=0 src=../" + picurl + " width='" + width + "' height='" + height + "' alt='" + exp + "'></a>\");");
                break;
            case 2:
                // The flash markup is wrapped here in double quotes, matching the single quotes
                // used inside it.
                sw.Write("document.write(\"" + flash + "\");");
                break;
            case 3:
                sw.Write(h_photourl);
                break;
            case 4:
                sw.Write(ku);
                break;
            case 5:
                sw.Write(pic);
                break;
        }

        sw.Flush();
        // Closing releases the file so the next run can truncate and rewrite it.
        sw.Close();
    }
}
