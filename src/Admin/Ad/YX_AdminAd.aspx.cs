/*
 * Runs the admin page for the YX_Ad table, where an administrator lists, adds, edits and deletes
 * ads and generates one JavaScript include file per ad under Include\Ad, named after the ad name.
 * Page_Load reads YX_FS on the first request and shows one of seven panels: the paged list, an add
 * form for each ad family, or an edit form filled from the row given by YX_MID. The list goes from
 * bind or sic through a 20-row PagedDataSource whose navigation links carry YX_Flag. Save handlers
 * run a parameterized insert or update and, except the couplet edit, then call CreateJs with the
 * same field values. CreateJs and delJS both take their file paths from AdJsPath, which keeps
 * every path inside Include\Ad.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.IO;
using System.Text;
using DrabeTra;

public partial class Admin_Ad_YX_AdminAd : System.Web.UI.Page
{
    /// <summary>
    /// Shared database helper: each handler calls Open before it and Close after it, so no
    /// connection stays open between requests.
    /// </summary>
    YX_sql Exc_sql = new YX_sql();
    /// <summary>
    /// Read from the query string when the field is set up, on every request including postbacks.
    /// It is null when absent and picks the type filter for the list and for every paging link.
    /// </summary>
    string Flag = System.Web.HttpContext.Current.Request.QueryString["YX_Flag"];
    protected void Page_Load(object sender, EventArgs e)
    {
        // The page title comes from an application-wide value rather than from this page.
        this.Title = Application["http"].ToString();
        // Selects the panel on first load: Edit, Add, Slide, dob, or null for the list view.
        string YX_FS = Request.QueryString["YX_FS"];
        string id = Request.QueryString["YX_MID"];
        // Starting value only; the Edit branch replaces it with the stored YX_AdType.
        int adtype = 1;
        // Form values are loaded only on the first request. On postbacks the controls keep the
        // user's edits through view state, which is what the button handlers read.
        if (!IsPostBack)
        {
            if (YX_FS == "Edit")
            {
                // Check_num runs on the raw id before the conversion below.
                DrabeTra_fc.Check_num(id);
                // Convert.ToInt16 throws for ids above 32767 and for non-numeric text.
                int I = System.Convert.ToInt16(id);
                Exc_sql.Open();
                // Reads the row with this id. If none is found, every control keeps its markup
                // default and no panel visibility changes.
                SqlDataReader myr = Exc_sql.Re_dr(I, "YX_Ad");
                if (myr.Read())
                {
                    adtype = System.Convert.ToInt16(myr["YX_AdType"]);
                    // Types 1, 2 and 5 share Panel3 and one set of controls, and only the checked
                    // radio button tells them apart. Type 3 fills Panel5 and type 4 fills Panel7,
                    // each with its own controls. Any other stored type leaves the form untouched.
                    switch (adtype)
                    {
                        // The controls filled here are the ones Button3_Click1 reads back when
                        // saving.
                        case 1:
                            RadioButton1.Checked = true;
                            TextBox1.Text = myr["YX_AdName"].ToString();
                            imgUrl.Value = myr["YX_AdAddr"].ToString();
                            TextBox4.Text = myr["YX_AdUrl"].ToString();
                            TextBox6.Text = myr["YX_AdWidth"].ToString();
                            TextBox8.Text = myr["YX_AdHeight"].ToString();
                            TextBox3.Text = myr["YX_AdExp"].ToString();
                            TextBox7.Text = myr["YX_AdBz"].ToString();
                            Panel1.Visible = false;
                            Panel2.Visible = false;
                            Panel3.Visible = true;
                            Panel4.Visible = false;
                            Panel5.Visible = false;
                            Panel6.Visible = false;
                            Panel7.Visible = false;
                            break;
                        case 2:
                            RadioButton2.Checked = true;
                            TextBox1.Text = myr["YX_AdName"].ToString();
                            imgUrl.Value = myr["YX_AdAddr"].ToString();
                            TextBox4.Text = myr["YX_AdUrl"].ToString();
                            TextBox6.Text = myr["YX_AdWidth"].ToString();
                            TextBox8.Text = myr["YX_AdHeight"].ToString();
                            TextBox3.Text = myr["YX_AdExp"].ToString();
                            TextBox7.Text = myr["YX_AdBz"].ToString();
                            Panel1.Visible = false;
                            Panel2.Visible = false;
                            Panel3.Visible = true;
                            Panel4.Visible = false;
                            Panel5.Visible = false;
                            Panel6.Visible = false;
                            Panel7.Visible = false;
                            break;
                        case 5:
                            RadioButton6.Checked = true;
                            TextBox1.Text = myr["YX_AdName"].ToString();
                            imgUrl.Value = myr["YX_AdAddr"].ToString();
                            TextBox4.Text = myr["YX_AdUrl"].ToString();
                            TextBox6.Text = myr["YX_AdWidth"].ToString();
                            TextBox8.Text = myr["YX_AdHeight"].ToString();
                            TextBox3.Text = myr["YX_AdExp"].ToString();
                            TextBox7.Text = myr["YX_AdBz"].ToString();
                            Panel1.Visible = false;
                            Panel2.Visible = false;
                            Panel3.Visible = true;
                            Panel4.Visible = false;
                            Panel5.Visible = false;
                            Panel6.Visible = false;
                            Panel7.Visible = false;
                            break;
                        // Slide ads use the controls that Button8_Click reads, and imgUrlx2 holds
                        // the picture list.
                        case 3:
                            RadioButton16.Checked = true;
                            TextBox19.Text = myr["YX_AdName"].ToString();
                            TextBox23.Text = myr["YX_AdExp"].ToString();
                            imgUrlx2.Text = myr["YX_AdAddr"].ToString();
                            TextBox21.Text = myr["YX_AdWidth"].ToString();
                            TextBox22.Text = myr["YX_AdHeight"].ToString();
                            TextBox20.Text = myr["YX_AdUrl"].ToString();
                            TextBox24.Text = myr["YX_AdBz"].ToString();
                            Panel1.Visible = false;
                            Panel2.Visible = false;
                            Panel3.Visible = false;
                            Panel4.Visible = false;
                            Panel6.Visible = false;
                            Panel5.Visible = true;
                            Panel7.Visible = false;
                            break;
                        // Couplet ads use the controls that Button12_Click reads.
                        case 4:
                            RadioButton3.Checked = true;
                            TextBox32.Text = myr["YX_AdName"].ToString();
                            TextBox34.Text = myr["YX_AdUrl"].ToString();
                            TextBox33.Text = myr["YX_AdAddr"].ToString();
                            TextBox35.Text = myr["YX_AdWidth"].ToString();
                            TextBox36.Text = myr["YX_AdHeight"].ToString();
                            TextBox37.Text = myr["YX_AdExp"].ToString();
                            TextBox38.Text = myr["YX_AdBz"].ToString();
                            Panel1.Visible = false;
                            Panel2.Visible = false;
                            Panel3.Visible = false;
                            Panel4.Visible = false;
                            Panel6.Visible = false;
                            Panel5.Visible = false;
                            Panel7.Visible = true;
                            break;
                    }
                }
                // The reader is closed before the connection it depends on.
                myr.Close();
                Exc_sql.Close();
            }
            else if (YX_FS == "Add")
            {
                // Add form for image, Flash and floating ads. Button1_Click1 reads it.
                Panel1.Visible = false;
                Panel2.Visible = true;
                Panel3.Visible = false;
                Panel4.Visible = false;
                Panel5.Visible = false;
                Panel6.Visible = false;
                Panel7.Visible = false;

                // The image radio is preselected and width and height start at "0", so
                // Convert.ToInt16 in the save handler gets a number if the user leaves them alone.
                RadioButton4.Checked = true;
                TextBox9.Text = "0";
                TextBox10.Text = "0";
            }
            else if (YX_FS == "Slide")
            {
                // Add form for slide ads (type 3). Button6_Click reads it and parses TextBox15 and
                // TextBox16 as numbers.
                Panel1.Visible = false;
                Panel2.Visible = false;
                Panel3.Visible = false;
                Panel4.Visible = true;
                Panel5.Visible = false;
                Panel6.Visible = false;
                Panel7.Visible = false;

                RadioButton12.Checked = true;
                TextBox15.Text = "0";
                TextBox16.Text = "0";
            }
            else if (YX_FS == "dob")
            {
                // Add form for couplet ads (type 4). Button10_Click reads it and parses TextBox28
                // and TextBox29.
                Panel1.Visible = false;
                Panel2.Visible = false;
                Panel3.Visible = false;
                Panel4.Visible = false;
                Panel5.Visible = false;
                Panel6.Visible = true;
                Panel7.Visible = false;

                RadioButton9.Checked = true;
                TextBox28.Text = "0";
                TextBox29.Text = "0";
            }
            else if (YX_FS == null)
            {
                // No YX_FS means the list view, filtered by YX_Flag.
                Panel1.Visible = true;
                Panel2.Visible = false;
                Panel3.Visible = false;
                Panel4.Visible = false;
                Panel5.Visible = false;
                Panel6.Visible = false;
                Panel7.Visible = false;

                if (Flag == null)
                {
                    // A missing flag becomes "0", which lists every ad. Flag stays null on other
                    // paths, and the paging links then carry an empty YX_Flag.
                    Flag = "0";
                }
                this.bind(Flag);
            }
        }
    }
    /// <summary>
    /// Turns the flag into a query and binds the paged result to dg1. Flags 0 to 5 each map to a
    /// query, and any other number leaves the query empty. Every exception, including a non-numeric
    /// flag or a database error, is swallowed here, so the grid is simply left unbound.
    /// </summary>
    private void bind(string flag)
    {
        try
        {
            int YX_flag = Convert.ToInt16(flag);
            string YX_Intro = "";
            Exc_sql.Open();
            switch (YX_flag)
            {
                case 0:
                    // Only the all-ads view sorts newest id first; the type filters have no ORDER
                    // BY.
                    YX_Intro = "select * from YX_Ad order by YX_ID desc";
                    break;
                case 1:
                    YX_Intro = "select * from YX_Ad  where YX_AdType=1 ";
                    break;
                case 2:
                    YX_Intro = "select * from YX_Ad  where YX_AdType=2 ";
                    break;
                case 3:
                    YX_Intro = "select * from YX_Ad  where YX_AdType=3";
                    break;
                case 4:
                    YX_Intro = "select * from YX_Ad where YX_AdType=4 ";
                    break;
                case 5:
                    YX_Intro = "select * from YX_Ad where YX_AdType=5 ";
                    break;

            }
            // The query runs through DrabeTra_DB, not Exc_sql. The Close in finally only balances
            // the Open above.
            DrabeTra_DB mydb = new DrabeTra_DB();
            // The second argument only names the DataTable, and datalistbind reads Tables[0]
            // whatever it is called.
            DataSet DS = mydb.Db_ds(YX_Intro, "YX_Prodect");
            dg1.DataSource = this.datalistbind(DS);
            dg1.DataBind();
        }
        catch (Exception)
        { }
        finally
        {
            Exc_sql.Close();
        }
    }
    /// <summary>
    /// Wraps the first table in a 20-row pager and sets the page labels, the four navigation links
    /// and the page drop-down. For example, 45 rows and iPage=2 give PageCount 3 and
    /// CurrentPageIndex 1. Label1 then shows 2/3, prev points to iPage=1, next points to page 3,
    /// and max points to iPage=3.
    /// </summary>
    PagedDataSource datalistbind(DataSet dst)
    {
        PagedDataSource objPds = new PagedDataSource();
        objPds.DataSource = dst.Tables[0].DefaultView;
        objPds.AllowPaging = true;
        objPds.PageSize = 20;
        int CurPage;
        // Request[...] looks in both the query string and the form, and the page defaults to 1
        // when neither has iPage.
        if (Request["iPage"] != null)
            CurPage = Convert.ToInt32(Request["iPage"]);
        else
            CurPage = 1;
        // PagedDataSource counts pages from zero, while the URLs count from one.
        objPds.CurrentPageIndex = CurPage - 1;
        int i;
        Label1.Text = "当前页：第" +
            CurPage.ToString() + "/" + objPds.PageCount + "页";
        Label2.Text = "共有" + objPds.DataSourceCount + "条记录　" + objPds.PageSize + "/页";
        // On the first page prev is not set here, so it keeps whatever URL the markup or view
        // state gives it. next behaves the same way on the last page.
        if (!objPds.IsFirstPage)
        {
            prev.NavigateUrl = Request.CurrentExecutionFilePath + "?iPage=" +
            (CurPage - 1) + "&YX_Flag=" + Flag;
        }
        // Every link repeats YX_Flag so the type filter survives page changes.
        start.NavigateUrl = Request.CurrentExecutionFilePath + "?iPage=" + 1 + "&YX_Flag=" + Flag;
        if (!objPds.IsLastPage)
        {
            next.NavigateUrl = Request.CurrentExecutionFilePath + "?ipage=" + (CurPage + 1) + "&YX_Flag=" + Flag;
        }
        max.NavigateUrl = Request.CurrentExecutionFilePath + "?iPage=" + objPds.PageCount + "&YX_Flag=" + Flag;
        // The drop-down items live in view state after the first load, so filling it again on
        // postbacks would add duplicate pages.
        if (!IsPostBack)
        {
            for (i = 1; i < objPds.PageCount + 1; i++)
            {
                this.iPage.Items.Add(new ListItem(i.ToString() + "页", i.ToString()));
            }
        }
        return objPds;
    }
    /// <summary>
    /// Rebuilds the list for the page chosen in the iPage drop-down instead of the query string.
    /// Its query table copies the one in bind, so changing one means changing both. A null Flag
    /// converts to 0 and lists every ad.
    /// </summary>
    protected void sic(object sender, EventArgs e)
    {
        int YX_flag = Convert.ToInt16(Flag);
        string YX_Intro = "";
        switch (YX_flag)
        {
            case 0:
                YX_Intro = "select * from YX_Ad order by YX_ID desc";
                break;
            case 1:
                YX_Intro = "select * from YX_Ad  where YX_AdType=1";
                break;
            case 2:
                YX_Intro = "select * from YX_Ad where YX_AdType=2 ";
                break;
            case 3:
                YX_Intro = "select * from YX_Ad where YX_AdType=3 ";
                break;
            case 4:
                YX_Intro = "select * from YX_Ad where YX_AdType=4 ";
                break;
            case 5:
                YX_Intro = "select * from YX_Ad where YX_AdType=5 ";
                break;

        }
        DrabeTra_DB mydb = new DrabeTra_DB();
        DataSet DS = mydb.Db_ds(YX_Intro, "loginfo");
        PagedDataSource objPds = new PagedDataSource();
        objPds.DataSource = DS.Tables[0].DefaultView;
        objPds.AllowPaging = true;
        objPds.PageSize = 20;
        int CurPage;
        // The page number comes from the drop-down's selected value, not from a URL parameter.
        if (this.iPage.SelectedValue != null)
            CurPage = Convert.ToInt32(this.iPage.SelectedValue);
        else
            CurPage = 1;
        objPds.CurrentPageIndex = CurPage - 1;
        int i;
        Label1.Text = "当前页：第" +
                    CurPage.ToString() + "/" + objPds.PageCount + "页";
        Label2.Text = "共有" + objPds.DataSourceCount + "条记录　" + objPds.PageSize + "/页";
        if (!objPds.IsFirstPage)
        {
            prev.NavigateUrl = Request.CurrentExecutionFilePath + "?iPage=" +
            (CurPage - 1) + "&YX_Flag=" + Flag;
        }
        start.NavigateUrl = Request.CurrentExecutionFilePath + "?iPage=" + 1 + "&YX_Flag=" + Flag;
        if (!objPds.IsLastPage)
        {
            next.NavigateUrl = Request.CurrentExecutionFilePath + "?ipage=" + (CurPage + 1) + "&YX_Flag=" + Flag;
        }
        max.NavigateUrl = Request.CurrentExecutionFilePath + "?iPage=" + objPds.PageCount + "&YX_Flag=" + Flag;
        if (!IsPostBack)
        {
            for (i = 1; i < objPds.PageCount + 1; i++)
            {
                this.iPage.Items.Add(new ListItem(i.ToString() + "页", i.ToString()));
            }
        }
        // Unlike bind, this path has no try/catch, so database or parse errors reach the page.
        dg1.DataSource = objPds;
        dg1.DataBind();

    }
    /// <summary>
    /// Returns YX_ClassName for a YX_ProductClass id, or "" when the row is missing. Any exception
    /// message is written into the response, and "" is returned after the connection is closed.
    /// </summary>
    public string Ret_name(int YX_ID)
    {
        string str = "";
        try
        {
            Exc_sql.Open();
            SqlDataReader myr = Exc_sql.Re_dr(YX_ID, "YX_ProductClass");
            if (myr.Read())
            {
                str = myr["YX_ClassName"].ToString();
            }
        }
        catch (Exception et)
        {
            Response.Write(et.Message);
        }
        finally
        {
            Exc_sql.Close();
        }
        return str;
    }
    /// <summary>
    /// Styles each data row of dg1 and adds mouse-over colour changes.
    /// </summary>
    protected void dg1_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        // Header, footer and pager items have ItemIndex -1 and are left unstyled.
        if (e.Item.ItemIndex == -1)
        {
            return;
        }
        else
        {
            e.Item.Attributes.Add("bgcolor", "#EFFFDA");
            // The attribute name holds the handler and the assignment, so it renders as
            // onMouseOver=this.style.backgroundColor="#EDEBEF" and runs as inline script.
            e.Item.Attributes.Add("onMouseOver=this.style.backgroundColor", "#EDEBEF");
            e.Item.Attributes.Add("onMouseOut=this.style.backgroundColor", "#F6F6F6");
        }
    }

    /// <summary>
    /// Deletes every ad whose checkbox named YX_CH was posted. ASP.NET joins same-named form fields
    /// with commas, for example "3,12,7".
    /// </summary>
    protected void Button2_Click(object sender, EventArgs e)
    {
        // The filtered list contains only integers and commas. It is the only value concatenated
        // into the IN clauses here and in delJS.
        string Str = SafeIdList(Request.Form["YX_CH"]);
        // With nothing valid selected, the page reloads without touching the database.
        if (Str == "")
        {
            Response.Redirect("YX_AdminAd.aspx");
            return;
        }
        //删除生成的文件
        delJS(Str);
        // The files are removed first because delJS needs the YX_AdName values from these rows to
        // find them, and those names are gone after the delete.
        Exc_sql.Open();
        string EText = "delete From YX_Ad where YX_ID in (" + Str + ")";
        Exc_sql.YX_ExecSql(EText);
        Exc_sql.Close();
        Response.Redirect("YX_AdminAd.aspx");
    }
    /// <summary>
    /// 只保留逗号分隔的数字编号
    /// </summary>
    string SafeIdList(string ids)
    {
        // Keeps each comma-separated part that int.TryParse accepts, re-joined without spaces. For
        // example, "3, x,12,,7" gives "3,12,7". Negative numbers and duplicates pass through. A
        // null or all-invalid input gives "", which Button2_Click treats as nothing to delete.
        StringBuilder sb = new StringBuilder();
        if (ids != null)
        {
            foreach (string part in ids.Split(','))
            {
                int num;
                if (int.TryParse(part.Trim(), out num))
                {
                    if (sb.Length > 0) sb.Append(",");
                    sb.Append(num);
                }
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Saves the edit form for image, Flash and floating ads, then rewrites their JS file under the
    /// name in TextBox1.
    /// </summary>
    protected void Button3_Click1(object sender, EventArgs e)
    {
        string YX_MID = Request.QueryString["YX_MID"];
        // The id is checked here and converted with Convert.ToInt16 when the SQL text is built, so
        // only a number is placed into the WHERE clause.
        DrabeTra.DrabeTra_fc.Check_num(YX_MID);
        // Falls back to type 1 when no radio is checked. The checks run in order, so RadioButton6
        // (5) wins over RadioButton2 (2), which wins over RadioButton1 (1), if more than one were
        // set.
        int QC_CID = 1;
        if (RadioButton1.Checked == true)
        {
            QC_CID = 1;
        }
        if (RadioButton2.Checked == true)
        {
            QC_CID = 2;
        }
        if (RadioButton6.Checked == true)
        {
            QC_CID = 5;
        }
        Exc_sql.Open();
        StringBuilder strBud = new StringBuilder();
        strBud.Append("update YX_Ad set YX_AdType=@YX_AdType,YX_AdName=@YX_AdName,YX_AdUrl=@YX_AdUrl,");
        strBud.Append("YX_AdExp=@YX_AdExp,YX_AdWidth=@YX_AdWidth,YX_AdHeight=@YX_AdHeight,");
        strBud.Append("YX_AdAddr=@YX_AdAddr,YX_AdBz=@YX_AdBz,YX_Addtime=@YX_Addtime where YX_ID=" + System.Convert.ToInt16(YX_MID));
        SqlCommand Ecom = new SqlCommand(strBud.ToString(), Exc_sql.con);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdType", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdType"].Value = QC_CID;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdName", SqlDbType.VarChar, 50));
        Ecom.Parameters["@YX_AdName"].Value = TextBox1.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdUrl", SqlDbType.VarChar, 500));
        Ecom.Parameters["@YX_AdUrl"].Value = TextBox4.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdExp", SqlDbType.VarChar, 100));
        Ecom.Parameters["@YX_AdExp"].Value = TextBox3.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdWidth", SqlDbType.SmallInt));
        // Convert.ToInt16 throws on empty or non-numeric width or height, and on values outside
        // -32768 to 32767. The throw happens before the update runs.
        Ecom.Parameters["@YX_AdWidth"].Value = Convert.ToInt16(TextBox6.Text);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdHeight", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdHeight"].Value = Convert.ToInt16(TextBox8.Text);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdAddr", SqlDbType.VarChar, 1000));
        Ecom.Parameters["@YX_AdAddr"].Value = imgUrl.Value;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdBz", SqlDbType.VarChar, 50));
        Ecom.Parameters["@YX_AdBz"].Value = TextBox7.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_Addtime", SqlDbType.VarChar, 50));
        // The timestamp is sent as text through a 50-character varchar parameter.
        Ecom.Parameters["@YX_Addtime"].Value = System.DateTime.Now;
        Ecom.ExecuteNonQuery();
        Exc_sql.Close();

        // The JS file is written only after the update succeeds, with the same field values that
        // were just stored.
        CreateJs(TextBox4.Text, TextBox6.Text, TextBox8.Text, imgUrl.Value, TextBox3.Text, TextBox1.Text, QC_CID);

        // The script alert shows before the browser is sent back to the list.
        Response.Write("<script>alert('保存并生成成功');location.href='YX_AdminAd.aspx';</script>");
    }
    /// <summary>
    /// Turns a stored type code into its display label: 1 image, 2 Flash, 3 slideshow, 4 couplet, 5
    /// floating. Any other code returns "".
    /// </summary>
    public string RetAdName(int ID)
    {
        string str = "";
        switch (ID)
        {
            case 1:
                str = "图片广告";
                break;
            case 2:
                str = "Flash广告";
                break;
            case 3:
                str = "幻灯片广告";
                break;
            case 4:
                str = "对联广告";
                break;
            case 5:
                str = "漂浮广告";
                break;
        }
        return str;
    }

    /// <summary>
    /// Inserts a new image, Flash or floating ad from the add form, then writes its JS file named
    /// after TextBox2. The radio order decides the type the same way as in Button3_Click1.
    /// </summary>
    protected void Button1_Click1(object sender, EventArgs e)
    {
        int QC_CID = 1;
        if (RadioButton4.Checked == true)
        {
            QC_CID = 1;
        }
        if (RadioButton5.Checked == true)
        {
            QC_CID = 2;
        }
        if (RadioButton7.Checked == true)
        {
            QC_CID = 5;
        }
        Exc_sql.Open();
        StringBuilder strBud = new StringBuilder();
        strBud.Append("insert into YX_Ad (YX_AdType,YX_AdName,YX_AdUrl,YX_AdExp,YX_AdWidth,YX_AdHeight,YX_AdAddr,YX_AdBz,YX_Addtime) values");
        strBud.Append("(@YX_AdType,@YX_AdName,@YX_AdUrl,@YX_AdExp,@YX_AdWidth,@YX_AdHeight,@YX_AdAddr,@YX_AdBz,@YX_Addtime)");
        SqlCommand Ecom = new SqlCommand(strBud.ToString(), Exc_sql.con);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdType", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdType"].Value = QC_CID;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdName", SqlDbType.VarChar, 50));
        Ecom.Parameters["@YX_AdName"].Value = TextBox2.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdUrl", SqlDbType.VarChar, 500));
        Ecom.Parameters["@YX_AdUrl"].Value = TextBox5.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdExp", SqlDbType.VarChar, 100));
        Ecom.Parameters["@YX_AdExp"].Value = TextBox12.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdWidth", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdWidth"].Value = Convert.ToInt16(TextBox9.Text);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdHeight", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdHeight"].Value = Convert.ToInt16(TextBox10.Text);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdAddr", SqlDbType.VarChar, 1000));
        // T1 supplies the picture or Flash address that CreateJs later prefixes with "../".
        Ecom.Parameters["@YX_AdAddr"].Value = T1.Value;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdBz", SqlDbType.VarChar, 200));
        Ecom.Parameters["@YX_AdBz"].Value = TextBox12.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_Addtime", SqlDbType.VarChar, 50));
        Ecom.Parameters["@YX_Addtime"].Value = System.DateTime.Now;
        Ecom.ExecuteNonQuery();
        Exc_sql.Close();

        // The ad name becomes the file name. CreateJs throws if that name resolves outside
        // Include\Ad, and by then the row is already inserted.
        CreateJs(TextBox5.Text, TextBox9.Text, TextBox10.Text, T1.Value, TextBox12.Text, TextBox2.Text, QC_CID);

        Response.Write("<script>alert('保存并生成成功');location.href='YX_AdminAd.aspx';</script>");
    }
    //删除生成的Js
    void delJS(string id)
    {
        // id comes from SafeIdList, so it is plain digits and commas. Each row found yields one
        // candidate file, and names that resolve outside the folder or point to missing files are
        // skipped. Any error is rethrown wrapped, after finally has closed the reader and the
        // connection.
        Exc_sql.Open();
        string jsname = "";
        SqlDataReader myr = Exc_sql.Re_dr("select * from YX_Ad where YX_ID in (" + id + ")");
        try
        {
            while (myr.Read())
            {
                jsname = AdJsPath(myr["YX_AdName"].ToString());
                if (jsname != null && File.Exists(jsname))
                {
                    File.Delete(jsname);
                }
            }
        }
        catch (Exception ef)
        {
            throw (new Exception(ef.Message, ef));
        }
        finally
        {
            myr.Close();
            Exc_sql.Close();
        }
    }
    /// <summary>
    /// 返回广告JS文件的完整路径，不在Include\Ad目录内时返回null
    /// </summary>
    private string AdJsPath(string jsname)
    {
        // GetFullPath keeps the trailing separator, so the prefix test below cannot match a
        // sibling folder such as Include\AdX.
        string baseDir = Path.GetFullPath(Path.Combine(Server.MapPath("~"), "Include\\Ad\\"));
        // ".JS" is always appended. For example, "banner" becomes ...\Include\Ad\banner.JS, while
        // "..\..\web" resolves above the folder and fails the check. A name with a subfolder such
        // as "top\a" stays inside and is allowed.
        string full = Path.GetFullPath(Path.Combine(baseDir, jsname + ".JS"));
        // The comparison ignores case, as Windows paths do.
        if (!full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }
        return full;
    }

    /// <summary>
    /// Inserts a slide ad (type 3 fixed). The picture list in imgUrlx is stored exactly as typed,
    /// and CreateJs trims trailing '|' characters itself.
    /// </summary>
    protected void Button6_Click(object sender, EventArgs e)
    {
        int QC_CID = 3;
        Exc_sql.Open();
        StringBuilder strBud = new StringBuilder();
        strBud.Append("insert into YX_Ad (YX_AdType,YX_AdName,YX_AdUrl,YX_AdExp,YX_AdWidth,YX_AdHeight,YX_AdAddr,YX_AdBz,YX_Addtime) values");
        strBud.Append("(@YX_AdType,@YX_AdName,@YX_AdUrl,@YX_AdExp,@YX_AdWidth,@YX_AdHeight,@YX_AdAddr,@YX_AdBz,@YX_Addtime)");
        SqlCommand Ecom = new SqlCommand(strBud.ToString(), Exc_sql.con);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdType", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdType"].Value = QC_CID;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdName", SqlDbType.VarChar, 500));
        Ecom.Parameters["@YX_AdName"].Value = TextBox13.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdUrl", SqlDbType.VarChar, 500));
        Ecom.Parameters["@YX_AdUrl"].Value = TextBox14.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdExp", SqlDbType.VarChar, 100));
        Ecom.Parameters["@YX_AdExp"].Value = TextBox17.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdWidth", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdWidth"].Value = Convert.ToInt16(TextBox15.Text);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdHeight", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdHeight"].Value = Convert.ToInt16(TextBox16.Text);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdAddr", SqlDbType.VarChar, 2000));
        Ecom.Parameters["@YX_AdAddr"].Value = imgUrlx.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdBz", SqlDbType.VarChar, 200));
        Ecom.Parameters["@YX_AdBz"].Value = TextBox18.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_Addtime", SqlDbType.VarChar, 50));
        Ecom.Parameters["@YX_Addtime"].Value = System.DateTime.Now;
        Ecom.ExecuteNonQuery();
        Exc_sql.Close();

        // For slides, TextBox14 becomes the links value and TextBox17 the texts value in the
        // generated Flash variables.
        CreateJs(TextBox14.Text, TextBox15.Text, TextBox16.Text, imgUrlx.Text, TextBox17.Text, TextBox13.Text, QC_CID);

        Response.Write("<script>alert('保存并生成成功');location.href='YX_AdminAd.aspx';</script>");
    }

    /// <summary>
    /// Saves the slide edit form with type 3 fixed and rewrites the slide JS file.
    /// </summary>
    protected void Button8_Click(object sender, EventArgs e)
    {
        string YX_MID = Request.QueryString["YX_MID"];
        DrabeTra.DrabeTra_fc.Check_num(YX_MID);
        int QC_CID = 3;
        Exc_sql.Open();
        StringBuilder strBud = new StringBuilder();
        strBud.Append("update YX_Ad set YX_AdType=@YX_AdType,YX_AdName=@YX_AdName,YX_AdUrl=@YX_AdUrl,");
        strBud.Append("YX_AdExp=@YX_AdExp,YX_AdWidth=@YX_AdWidth,YX_AdHeight=@YX_AdHeight,");
        strBud.Append("YX_AdAddr=@YX_AdAddr,YX_AdBz=@YX_AdBz,YX_Addtime=@YX_Addtime where YX_ID=" + System.Convert.ToInt16(YX_MID));
        SqlCommand Ecom = new SqlCommand(strBud.ToString(), Exc_sql.con);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdType", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdType"].Value = QC_CID;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdName", SqlDbType.VarChar, 500));
        Ecom.Parameters["@YX_AdName"].Value = TextBox19.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdUrl", SqlDbType.VarChar, 500));
        Ecom.Parameters["@YX_AdUrl"].Value = TextBox20.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdExp", SqlDbType.VarChar, 100));
        Ecom.Parameters["@YX_AdExp"].Value = TextBox23.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdWidth", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdWidth"].Value = Convert.ToInt16(TextBox21.Text);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdHeight", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdHeight"].Value = Convert.ToInt16(TextBox22.Text);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdAddr", SqlDbType.VarChar, 2000));
        // A "|" is appended and UpPicStr removes it again when any word character precedes a '|'.
        // For example, "a.jpg|b.jpg" becomes "a.jpg|b.jpg|" and then returns to "a.jpg|b.jpg". An
        // empty box gives "|", because nothing matches.
        Ecom.Parameters["@YX_AdAddr"].Value = UpPicStr(imgUrlx2.Text + "|", "\\w\\|");
        Ecom.Parameters.Add(new SqlParameter("@YX_AdBz", SqlDbType.VarChar, 200));
        Ecom.Parameters["@YX_AdBz"].Value = TextBox24.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_Addtime", SqlDbType.VarChar, 50));
        Ecom.Parameters["@YX_Addtime"].Value = System.DateTime.Now;
        Ecom.ExecuteNonQuery();
        Exc_sql.Close();
        // UpPicStr is called again with the same input, so the stored value and the value passed
        // to CreateJs are the same.
        CreateJs(TextBox20.Text, TextBox21.Text, TextBox22.Text, UpPicStr(imgUrlx2.Text + "|", "\\w\\|"), TextBox23.Text, TextBox19.Text, QC_CID);

        Response.Write("<script>alert('保存并生成成功');location.href='YX_AdminAd.aspx';</script>");
    }
    /// <summary>
    /// 匹配时去掉图片地址末尾的一个字符
    /// </summary>
    /// <param name="str">传入的图片地址</param>
    /// <param name="reg">判断用的正则表达式</param>
    /// <returns>返回处理后的图片地址</returns>
    string UpPicStr(string str, string reg)
    {
        // IsMatch looks anywhere in the string, not only at its end. A match earlier in the list
        // still removes the final character.
        bool Res = Regex.IsMatch(str, reg);
        string Str;
        if (Res == true)
        {
            // Exactly one character is removed, whatever it is. For example, "a.jpg||" gives
            // "a.jpg|".
            int Length = str.Length - 1;
            Str = str.Substring(0, Length);
        }
        else
        {
            Str = str;
        }
        return Str;
    }
    /// <summary>
    /// Inserts a couplet ad (type 4 fixed). TextBox26 holds the picture list, which goes through
    /// the same append-and-trim step as in the slide edit.
    /// </summary>
    protected void Button10_Click(object sender, EventArgs e)
    {
        int QC_CID = 4;
        Exc_sql.Open();
        StringBuilder strBud = new StringBuilder();
        strBud.Append("insert into YX_Ad (YX_AdType,YX_AdName,YX_AdUrl,YX_AdExp,YX_AdWidth,YX_AdHeight,YX_AdAddr,YX_AdBz,YX_Addtime) values");
        strBud.Append("(@YX_AdType,@YX_AdName,@YX_AdUrl,@YX_AdExp,@YX_AdWidth,@YX_AdHeight,@YX_AdAddr,@YX_AdBz,@YX_Addtime)");
        SqlCommand Ecom = new SqlCommand(strBud.ToString(), Exc_sql.con);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdType", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdType"].Value = QC_CID;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdName", SqlDbType.VarChar, 50));
        Ecom.Parameters["@YX_AdName"].Value = TextBox25.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdUrl", SqlDbType.VarChar, 50));
        Ecom.Parameters["@YX_AdUrl"].Value = TextBox27.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdExp", SqlDbType.VarChar, 100));
        Ecom.Parameters["@YX_AdExp"].Value = TextBox30.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdWidth", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdWidth"].Value = Convert.ToInt16(TextBox28.Text);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdHeight", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdHeight"].Value = Convert.ToInt16(TextBox29.Text);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdAddr", SqlDbType.VarChar, 2000));
        // The result is never empty: blank input gives "|", which CreateJs then reduces to an
        // empty list.
        Ecom.Parameters["@YX_AdAddr"].Value = UpPicStr(TextBox26.Text + "|", "\\w\\|");
        Ecom.Parameters.Add(new SqlParameter("@YX_AdBz", SqlDbType.VarChar, 200));
        Ecom.Parameters["@YX_AdBz"].Value = TextBox31.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_Addtime", SqlDbType.VarChar, 50));
        Ecom.Parameters["@YX_Addtime"].Value = System.DateTime.Now;
        Ecom.ExecuteNonQuery();
        Exc_sql.Close();

        CreateJs(TextBox27.Text, TextBox28.Text, TextBox29.Text, UpPicStr(TextBox26.Text + "|", "\\w\\|"), TextBox30.Text, TextBox25.Text, QC_CID);

        Response.Write("<script>alert('保存并生成成功');location.href='YX_AdminAd.aspx';</script>");
    }

    /// <summary>
    /// Saves the couplet edit form with type 4 fixed. This handler does not call CreateJs. It
    /// redirects to YX_CreateJS.aspx after the update instead of showing the alert.
    /// </summary>
    protected void Button12_Click(object sender, EventArgs e)
    {
        string YX_MID = Request.QueryString["YX_MID"];
        DrabeTra.DrabeTra_fc.Check_num(YX_MID);
        int QC_CID = 4;
        Exc_sql.Open();
        StringBuilder strBud = new StringBuilder();
        strBud.Append("update YX_Ad set YX_AdType=@YX_AdType,YX_AdName=@YX_AdName,YX_AdUrl=@YX_AdUrl,");
        strBud.Append("YX_AdExp=@YX_AdExp,YX_AdWidth=@YX_AdWidth,YX_AdHeight=@YX_AdHeight,");
        strBud.Append("YX_AdAddr=@YX_AdAddr,YX_AdBz=@YX_AdBz,YX_Addtime=@YX_Addtime where YX_ID=" + System.Convert.ToInt16(YX_MID));
        SqlCommand Ecom = new SqlCommand(strBud.ToString(), Exc_sql.con);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdType", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdType"].Value = QC_CID;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdName", SqlDbType.VarChar, 50));
        Ecom.Parameters["@YX_AdName"].Value = TextBox32.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdUrl", SqlDbType.VarChar, 50));
        Ecom.Parameters["@YX_AdUrl"].Value = TextBox34.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdExp", SqlDbType.VarChar, 100));
        Ecom.Parameters["@YX_AdExp"].Value = TextBox37.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_AdWidth", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdWidth"].Value = Convert.ToInt16(TextBox35.Text);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdHeight", SqlDbType.SmallInt));
        Ecom.Parameters["@YX_AdHeight"].Value = Convert.ToInt16(TextBox36.Text);
        Ecom.Parameters.Add(new SqlParameter("@YX_AdAddr", SqlDbType.VarChar, 2000));
        Ecom.Parameters["@YX_AdAddr"].Value = UpPicStr(TextBox33.Text + "|", "\\w\\|");
        Ecom.Parameters.Add(new SqlParameter("@YX_AdBz", SqlDbType.VarChar, 200));
        Ecom.Parameters["@YX_AdBz"].Value = TextBox38.Text;
        Ecom.Parameters.Add(new SqlParameter("@YX_Addtime", SqlDbType.VarChar, 50));
        Ecom.Parameters["@YX_Addtime"].Value = System.DateTime.Now;
        Ecom.ExecuteNonQuery();
        Exc_sql.Close();
        Response.Redirect("YX_CreateJS.aspx");
    }
    /// <summary>
    /// 生成广告JS
    /// </summary>
    /// <param name="adurl">广告链接</param>
    /// <param name="width">宽度</param>
    /// <param name="height">高度</param>
    /// <param name="picurl">图片地址</param>
    /// <param name="exp">简介</param>
    /// <param name="jsname">JS名</param>
    /// <param name="adtype">广告类型</param>
    public void CreateJs(string adurl, string width, string height, string picurl, string exp, string jsname, int adtype)
    {
        // The name is checked before any file is opened, so an invalid name throws without
        // creating or truncating a file.
        string Url = AdJsPath(jsname);
        if (Url == null)
        {
            throw new ArgumentException("Invalid JS name", "jsname");
        }
        // append is false, so an existing file with this name is overwritten. Each type below
        // builds its own text, and the switch writes only the one matching adtype. Any other
        // adtype leaves an empty file.
        StreamWriter sw = new StreamWriter(Url, false, System.Text.Encoding.UTF8);
        string str2 = "";
        if (adtype == 3)
        {
            // Splits the slide list, prefixes each picture with the site URL from DrabeTra_CMS,
            // and rejoins with '|'. For example, "a.jpg|b.jpg|" becomes
            // "{site}a.jpg|{site}b.jpg|", and the Substring at the pics line removes the last '|'.
            string[] picarray = picurl.TrimEnd('|').Split('|');
            string mypic = "";
            for (int i = 0; i < picarray.Length; i++)
            {
                mypic = mypic + new DrabeTra_CMS().Hope_SitUrl + picarray[i] + "|";

            }
            // The slide script declares its size and picture, link and text variables, then writes
            // object and embed tags that load include/playswf.swf from the site and pass those
            // variables as FlashVars. text_height is 0, so the SWF height equals focus_height.
            str2 = str2 + ("<!-- \n");
            str2 = str2 + ("var focus_width=" + width + ";  \n ");
            str2 = str2 + ("var focus_height=" + height + "; \n");
            str2 = str2 + ("var text_height=0; \n");
            str2 = str2 + ("var swf_height = focus_height+text_height; \n");
            str2 = str2 + ("var pics = '" + mypic.Substring(0, mypic.Length - 1) + "';\n");
            str2 = str2 + ("var links = '" + adurl + "'; \n");
            str2 = str2 + ("var texts = '" + exp + "'; \n");
            str2 = str2 + ("document.write('<object ID=\"focus_flas\" classid=\"clsid:d27cdb6e-ae6d-11cf-96b8-444553540000\" codebase=\"http://fpdownload.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=6,0,0,0\" width=\"'+ focus_width +'\" height=\"'+ swf_height +'\">'); \n");
            str2 = str2 + ("document.write('<param name=\"allowScriptAccess\" value=\"sameDomain\"><param name=\"movie\" value=\"" + new DrabeTra_CMS().Hope_SitUrl + "include/playswf.swf\"><param name=\"quality\" value=\"high\"><param name=\"bgcolor\" value=\"#FFFFFF\">'); \n");
            str2 = str2 + ("document.write('<param name=\"menu\" value=\"false\"><param name=wmode value=\"opaque\">'); \n");
            str2 = str2 + ("document.write('<param name=\"FlashVars\" value=\"pics='+pics+'&links='+links+'&texts='+texts+'&borderwidth='+focus_width+'&borderheight='+focus_height+'&textheight='+text_height+'\">'); \n");
            str2 = str2 + ("document.write('<embed ID=\"focus_flash\" src=\"" + new DrabeTra_CMS().Hope_SitUrl + "include/playswf.swf\" wmode=\"opaque\" FlashVars=\"pics='+pics+'&links='+links+'&texts='+texts+'&borderwidth='+focus_width+'&borderheight='+focus_height+'&textheight='+text_height+'\" menu=\"false\" bgcolor=\"#C5C5C5\" quality=\"high\" width=\"'+ focus_width +'\" height=\"'+ swf_height +'\" allowScriptAccess=\"sameDomain\" type=\"application/x-shockwave-flash\" pluginspage=\"http://www.macromedia.com/go/getflashplayer\" />');\n");
            str2 = str2 + ("\t\tdocument.write('</object>'); \n");
            str2 = str2 + ("//-->");
        }
        string r = "";
        if (adtype == 2)
        {

            // Single quotes are used throughout r so that it can sit inside the double-quoted
            // document.write of case 2.
            r = r + "<object classid='clsid:D27CDB6E-AE6D-11cf-96B8-444553540000' codebase='http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=7,0,19,0' width=" + width + " height=" + height + ">";
            // The "../" prefix is resolved by the browser against the page that includes the
            // script, not against the script's own location.
            r = r + ("<param name='movie' value=../" + picurl + " />");
            r = r + ("<param name='quality' value='high' />");
            r = r + ("<embed src=../" + picurl + " quality='high' pluginspage='http://www.macromedia.com/go/getflashplayer' type='application/x-shockwave-flash' width=" + width + " height=" + height + "></embed>");
            r = r + "</object>";
        }
        string sHTML = "";
        if (adtype == 5)
        {
            // Floating ad: a div with id img holding a linked picture. Clicking the picture calls
            // pause_resume, which toggles the movement timer.
            sHTML = sHTML + "document.write(\"<div id='img' style='position:absolute;'>\");";
            sHTML = sHTML + "document.write(\"<a href='" + adurl + "' target='_blank'><img src=../" + picurl + " onClick='pause_resume();' width=" + width + " height=" + height + "></a></div>\");\n";
            sHTML = sHTML + "<!-- Begin \n";
            // Every 30 ms changePos moves the div one pixel on each axis and reverses direction at
            // the window edges. Starting at yPos = clientHeight with yon 0, the div rises one
            // pixel per tick until yPos drops below 0, then yon becomes 1 and it moves down until
            // it reaches height minus the div height.
            sHTML = sHTML + "var xPos = 20;\n";
            sHTML = sHTML + "var yPos = document.body.clientHeight;\n";
            sHTML = sHTML + "var step = 1;\n";
            sHTML = sHTML + "var delay = 30;\n ";
            sHTML = sHTML + "var height = 0;\n";
            sHTML = sHTML + "var Hoffset = 0;\n";
            sHTML = sHTML + "var Woffset = 0;\n";
            sHTML = sHTML + "var yon = 0;\n";
            sHTML = sHTML + "var xon = 0;\n";
            sHTML = sHTML + "var pause = true;\n";
            sHTML = sHTML + "var interval;\n";
            sHTML = sHTML + "img.style.top = yPos;\n";
            sHTML = sHTML + "function changePos() {\n";
            sHTML = sHTML + "width = document.body.clientWidth;\n";
            sHTML = sHTML + "height = document.body.clientHeight;\n";
            sHTML = sHTML + "Hoffset = img.offsetHeight;\n";
            sHTML = sHTML + "Woffset = img.offsetWidth;\n";
            sHTML = sHTML + "img.style.left = xPos + document.body.scrollLeft;\n";
            sHTML = sHTML + "img.style.top = yPos + document.body.scrollTop;\n";
            sHTML = sHTML + "if (yon) {\n";
            sHTML = sHTML + "yPos = yPos + step;\n";
            sHTML = sHTML + "}\n";
            sHTML = sHTML + "else {\n";
            sHTML = sHTML + "yPos = yPos - step;\n";
            sHTML = sHTML + "}\n";
            sHTML = sHTML + "if (yPos < 0) {\n";
            sHTML = sHTML + "yon = 1;\n";
            sHTML = sHTML + "yPos = 0;\n";
            sHTML = sHTML + "}\n";
            sHTML = sHTML + "if (yPos >= (height - Hoffset)) {\n";
            sHTML = sHTML + "yon = 0;\n";
            sHTML = sHTML + "yPos = (height - Hoffset);\n";
            sHTML = sHTML + "}\n";
            sHTML = sHTML + "if (xon) {\n";
            sHTML = sHTML + "xPos = xPos + step;\n";
            sHTML = sHTML + "}\n";
            sHTML = sHTML + "else {\n";
            sHTML = sHTML + "xPos = xPos - step;\n";
            sHTML = sHTML + "}\n";
            sHTML = sHTML + "if (xPos < 0) {\n";
            sHTML = sHTML + "xon = 1;\n";
            sHTML = sHTML + "xPos = 0;\n";
            sHTML = sHTML + "}\n";
            sHTML = sHTML + "if (xPos >= (width - Woffset)) {\n";
            sHTML = sHTML + "xon = 0;\n";
            sHTML = sHTML + "xPos = (width - Woffset);\n";
            sHTML = sHTML + "}\n";
            sHTML = sHTML + "}\n";
            sHTML = sHTML + "function start() {\n";
            sHTML = sHTML + "img.visibility = 'visible';\n";
            sHTML = sHTML + "interval = setInterval('changePos()', delay);\n";
            sHTML = sHTML + "}\n";
            sHTML = sHTML + "function pause_resume() {\n";
            sHTML = sHTML + "if(pause) {\n";
            sHTML = sHTML + "clearInterval(interval);\n";
            sHTML = sHTML + "pause = false;\n";
            sHTML = sHTML + "}\n";
            sHTML = sHTML + "else {\n";
            sHTML = sHTML + "interval = setInterval('changePos()',delay);\n";
            sHTML = sHTML + "pause = true;\n";
            sHTML = sHTML + "}\n";
            sHTML = sHTML + "}\n";
            sHTML = sHTML + "start();\n";
            sHTML = sHTML + "//  End -->\n";
        }
        string sHTMLx = "";
        if (adtype == 4 && picurl != null)
        {
            // One trailing '|' is dropped before ret_Power receives the list. The couplet handlers
            // always pass at least "|", which becomes "".
            string piclist = picurl.Substring(picurl.Length - 1, 1);
            if (piclist == "|")
            {
                piclist = picurl.Substring(0, picurl.Length - 1);
            }
            else piclist = picurl;
            string[] picarray = DrabeTra_fc.ret_Power(piclist);

            // The first column gets half the pictures, rounded up, and the second gets the rest.
            // For example, 5 pictures give 3 and 2, 4 give 2 and 2, 1 gives 1 and 0, and 0 gives 0
            // and 0.
            int PicNum = picarray.Length;
            int PicNum2 = 0;
            if (PicNum % 2 == 0)
            {
                if (PicNum >= 2) PicNum2 = PicNum / 2;
                else PicNum2 = PicNum;
            }//偶数
            else
            {
                if (PicNum >= 2) PicNum2 = PicNum / 2 + 1;
                else PicNum2 = PicNum;
            }//奇数

            //常数定义  
            sHTMLx = sHTMLx + "      //常数定义  \n ";
            sHTMLx = sHTMLx + "self.onError=null;  \n";
            sHTMLx = sHTMLx + " currentX   =   currentY   =   0;  \n";
            sHTMLx = sHTMLx + "whichIt   =   null;  \n";
            sHTMLx = sHTMLx + " lastScrollX   =   0;   //最后离左边距离的负值  \n";
            sHTMLx = sHTMLx + " lastScrollY   =0;     //最后离顶部的高度的负值  \n";
            sHTMLx = sHTMLx + "//----------------------start   fun秒执行一次 \n";
            // heartBeat moves both columns a tenth of the remaining scroll distance per call,
            // rounded away from zero. After scrolling down 100 px from 0, the first call moves
            // them 10 px, the next ceil(9) = 9, and so on until lastScrollY equals the scroll
            // offset.
            sHTMLx = sHTMLx + "function   heartBeat(id1,id2)   {          \n";
            sHTMLx = sHTMLx + "diffY   =   document.body.scrollTop; \n";
            sHTMLx = sHTMLx + " diffX   =   document.body.scrollLeft; \n";
            sHTMLx = sHTMLx + " if(diffY   !=   lastScrollY)   {       \n";
            sHTMLx = sHTMLx + "percent   =   .1   *   (diffY   -   lastScrollY);  \n";
            sHTMLx = sHTMLx + "if(percent   >   0)   percent   =   Math.ceil(percent);   \n";
            sHTMLx = sHTMLx + " else   percent   =   Math.floor(percent);   \n";
            sHTMLx = sHTMLx + " id1.style.pixelTop   +=   percent; \n";
            sHTMLx = sHTMLx + "id2.style.pixelTop   +=   percent; \n";
            sHTMLx = sHTMLx + "lastScrollY   =   lastScrollY   +   percent;  \n";
            sHTMLx = sHTMLx + " }     ";
            sHTMLx = sHTMLx + "if(diffX   !=   lastScrollX)   {     \n";
            sHTMLx = sHTMLx + " percent   =   .1   *   (diffX   -   lastScrollX); \n";
            sHTMLx = sHTMLx + "if(percent   >   0)   percent   =   Math.ceil(percent);  \n";
            sHTMLx = sHTMLx + " else   percent   =   Math.floor(percent); \n";
            sHTMLx = sHTMLx + "id1.style.pixelTop   +=   percent;   \n";
            sHTMLx = sHTMLx + " id2.style.pixelTop   +=   percent; \n";
            sHTMLx = sHTMLx + " lastScrollX   =   lastScrollX   +   percent;    \n";
            sHTMLx = sHTMLx + "  } \n";
            sHTMLx = sHTMLx + " } \n";
            sHTMLx = sHTMLx + "//-----------------------end   fun   \n";


            sHTMLx = sHTMLx + "scr=screen.width \n";
            // The screen width picks fixed left offsets: above 800 the left column sits at 6 px,
            // otherwise 145. Above 840 the right column sits at 920 px, otherwise 580.
            sHTMLx = sHTMLx + "left_1=(scr>800)?6:145   \n";
            sHTMLx = sHTMLx + "right_1=(scr>840)?920:580  \n";

            sHTMLx = sHTMLx + "document.write(\"<DIV   id=f1   style='left:   \"+left_1+\"px;   top:   215px;   POSITION:   absolute;'><table>";
            for (int i = 0; i < PicNum2; i++)
            {
                // Couplet pictures are fixed at 70 by 70. The width and height arguments are not
                // used in this branch.
                sHTMLx = sHTMLx + "<tr><td><img src=../" + picarray[i] + " border=0 width='70' height='70'></td></tr>";
            }
            sHTMLx = sHTMLx + "</table></div>\") \n";

            sHTMLx = sHTMLx + "document.write(\"<DIV   id=f2   style='left:   \"+right_1+\"px;   top:   215px;   POSITION:   absolute;'><table>";
            for (int i = PicNum2; i < PicNum; i++)
            {
                sHTMLx = sHTMLx + "<tr><td><img src=../" + picarray[i] + " border=0 width='70' height='70'></td></tr>";
            }
            sHTMLx = sHTMLx + "</table></div>\") \n";

            // The two columns are found through their ids f1 and f2, and heartBeat is called every
            // 50 ms.
            sHTMLx = sHTMLx + "action = window.setInterval(\"heartBeat(f1,f2)\", 50);  \n";

        }
        // Only the string built for the given adtype is written, while the branches for other
        // types stay empty.
        switch (adtype)
        {
            case 1:
                // An image ad is one document.write of a linked picture, with the description used
                // as alt text.
                sw.WriteLine("document.write(\"<a href='" + adurl + "' target='_blank'><img border=0 src=../" + picurl + " width='" + width + "' height='" + height + "' alt='" + exp + "'></a>\");");
                break;
            case 2:
                // The Flash markup is wrapped in a double-quoted document.write, which its single
                // quotes leave intact.
                sw.Write("document.write(\"" + r + "\");");
                break;
            case 3:
                sw.Write(str2);
                break;
            case 4:
                sw.Write(sHTMLx);
                break;
            case 5:
                sw.Write(sHTML);
                break;
        }
        // The writer is flushed and closed only after the text has been written.
        sw.Flush();
        sw.Close();
    }
}
