<%@ Page Language="C#" %>
<%@ Import Namespace="IronPdf" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        UrlLiteral.Text = InternalAspxToPdf.GetThisPageUrl().ToString();
        PathLiteral.Text = InternalAspxToPdf.GetThisPagePhysicalPath();
        string pdf = Request.QueryString["pdf"];
        if (pdf == null) return;
        InternalAspxToPdf.RenderThisPageToHtml(html =>
        {
            // Here the caller's converter would turn the HTML into PDF bytes.
            InternalAspxToPdf.GenerateRespone(pdf == "inline", Encoding.UTF8.GetBytes(html), "Default.pdf");
            Response.End();
        });
    }
</script>
<!DOCTYPE html>
<html>
<body>
<p>URL: <asp:Literal ID="UrlLiteral" runat="server" /></p>
<p>Path: <asp:Literal ID="PathLiteral" runat="server" /></p>
</body>
</html>
