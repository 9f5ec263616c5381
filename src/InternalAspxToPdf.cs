/*
 * Captures the current Web Forms page's rendered HTML for a caller-supplied callback, then writes
 * a PDF byte array back as the response. RenderThisPageToHtml stores the callback in the request's
 * Items and hooks two page events. At PreRender the response is buffered and emptied. At
 * PreRenderComplete the page renders into a string that goes to the stored callback.
 * GenerateRespone then replaces the output with the PDF bytes and headers.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Mime;
using System.Web;
using System.Web.UI;

namespace IronPdf
{
    /// <summary>
    /// Suport for .Net Framework 4.6.2 and upwards.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class InternalAspxToPdf
    {
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void RenderThisPageToHtml(Action<string> renderAction)
        {
            // Kept with the current request, so requests rendering at the same time keep their own callbacks.
            HttpContext.Current.Items[typeof(AspxToPdfContext)] = new AspxToPdfContext { Callback = renderAction };
            // Must run while a page handles the request and before its PreRender, or the hooked
            // events never fire for it.
            Page page = HttpContext.Current.Handler as Page;
            page.PreRender += PagePreRender;
            page.PreRenderComplete += PagePreRenderComplete;
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Uri GetThisPageUrl()
        {
            return HttpContext.Current.Request.Url;
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static string GetThisPagePhysicalPath()
        {
            return HttpContext.Current.Request.PhysicalPath;
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void GenerateRespone(bool inline, byte[] document, string fileName)
        {
            Page page = HttpContext.Current.Handler as Page;
            // Clear drops page output already buffered, so only the PDF bytes are sent.
            page.Response.Clear();
            page.Response.BinaryWrite(document);
            page.Response.ContentType = "application/pdf";
            ContentDisposition contentDisposition = new ContentDisposition
            {
                FileName = fileName,
                Inline = inline
            };
            // For example, inline true and fileName "a.pdf" give "inline; filename=a.pdf"; inline
            // false gives "attachment" instead.
            page.Response.Headers.Add("Content-Disposition", contentDisposition.ToString());
            page.Response.Headers.Add("X-Content-Type-Options", "nosniff");
            page.Response.Flush();
        }

        /// <summary>
        /// The page is rendered into memory rather than the response, and the markup goes to the
        /// callback stored for this request.
        /// </summary>
        private static void PagePreRenderComplete(object sender, EventArgs args)
        {
            Page page = (Page)sender;
            // Each handler removes itself before its work, so a page instance triggers it only
            // once.
            page.PreRenderComplete -= PagePreRenderComplete;
            using (StringWriter stringWriter = new StringWriter())
            {
                using (HtmlTextWriter htmlTextWriter = new HtmlTextWriter(stringWriter))
                {
                    page.RenderControl(htmlTextWriter);
                    htmlTextWriter.Flush();
                    ((AspxToPdfContext)HttpContext.Current.Items[typeof(AspxToPdfContext)]).Callback(stringWriter.ToString());
                }
            }
        }

        private static void PagePreRender(object sender, EventArgs e)
        {
            Page page = (Page)sender;
            page.PreRender -= PagePreRender;
            // Buffering keeps the page's own output unsent, so later Clear calls can still discard
            // it.
            page.Response.BufferOutput = true;
            page.Response.Clear();
            page.Response.ClearHeaders();
        }

        private class AspxToPdfContext
        {
            public Action<string> Callback { get; internal set; }
        }
    }
}
