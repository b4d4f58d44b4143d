<%@ Page Language="C#" AutoEventWireup="true" CodeFile="YX_Upfile.aspx.cs" Inherits="Admin_YX_Product_YX_Upfile" %>
<html>
<body>
<form id="form1" runat="server">
<asp:FileUpload ID="FileUpload1" runat="server" /> <asp:Button ID="Button1" runat="server" Text="上传" OnClick="Button1_Click" />
</form>
</body>
</html>
