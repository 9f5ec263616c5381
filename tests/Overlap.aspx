<%@ Page Language="C#" %>
<%@ Import Namespace="IronPdf" %>
<script runat="server">
    // Test page: sends its HTML as name.pdf, after holding the request for wait milliseconds
    // between RenderThisPageToHtml and PreRenderComplete.
    protected void Page_Load(object sender, EventArgs e)
    {
        string name = Request.QueryString["name"];
        InternalAspxToPdf.RenderThisPageToHtml(html =>
        {
            InternalAspxToPdf.GenerateRespone(true, Encoding.UTF8.GetBytes(html), name + ".pdf");
            Response.End();
        });
        System.Threading.Thread.Sleep(int.Parse(Request.QueryString["wait"]));
    }
</script>
