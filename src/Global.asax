<%@ Application Language="C#" %>
<script runat="server">
    void Application_Start(object sender, EventArgs e)
    {
        // 网站地址，后台页面用作标题
        Application["http"] = System.Configuration.ConfigurationManager.AppSettings["http"];
    }
</script>
