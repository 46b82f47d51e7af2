// Stand-in for the Rotativa package (not served here): renders the view or action and converts the HTML with Debian's wkhtmltopdf.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using System.Web.Routing;
using Rotativa.Options;

namespace Rotativa.Options
{
    public enum Orientation { Landscape, Portrait }

    /// <summary>
    /// Just three sizes, whereas Rotativa's Size enum has many more, such as A0 to A9 and Letter.
    /// </summary>
    public enum Size { A1, A4, Legal }

    public class Margins
    {
        public int Top, Right, Bottom, Left;

        public Margins(int top, int right, int bottom, int left)
        {
            Top = top; Right = right; Bottom = bottom; Left = left;
        }
    }
}

namespace Rotativa
{
    public abstract class AsPdfResultBase : ActionResult
    {
        public Orientation? PageOrientation { get; set; }
        public Size? PageSize { get; set; }
        public Margins PageMargins { get; set; }
        public string CustomSwitches { get; set; }
        public string FileName { get; set; }
        public bool IsGrayScale { get; set; }
        public bool IsJavaScriptDisabled { get; set; }

        protected abstract string GetHtml(ControllerContext context);

        public override void ExecuteResult(ControllerContext context)
        {
            var pdf = BuildPdf(GetHtml(context), s => Load(context, s));
            var response = context.HttpContext.Response;
            response.ContentType = "application/pdf";
            if (FileName != null) response.AddHeader("Content-Disposition", "inline; filename=" + FileName);
            response.BinaryWrite(pdf);
        }

        protected static string Load(ControllerContext context, string location)
        {
            var uri = new Uri(new Uri("file:///"), location);
            if (uri.IsFile) return File.ReadAllText(uri.LocalPath);
            var http = context.HttpContext;
            string path = http.Request.FilePath, info = http.Request.PathInfo, query = http.Request.Url.Query.TrimStart('?');
            http.RewritePath(uri.AbsolutePath, "", uri.Query.TrimStart('?'));
            try
            {
                var writer = new StringWriter();
                http.Server.Execute(new MvcHandler(new RequestContext(http, RouteTable.Routes.GetRouteData(http))), writer, true);
                return writer.ToString();
            }
            finally
            {
                http.RewritePath(path, info, query);
            }
        }

        public byte[] BuildPdf(string html, Func<string, string> load)
        {
            var args = new List<string> { "--quiet", "--encoding", "utf-8" };
            if (PageSize != null) args.AddRange(new[] { "-s", PageSize.ToString() });
            if (PageOrientation != null) args.AddRange(new[] { "-O", PageOrientation.ToString() });
            if (PageMargins != null) args.AddRange(new[] { "-T", PageMargins.Top + "", "-R", PageMargins.Right + "", "-B", PageMargins.Bottom + "", "-L", PageMargins.Left + "" });
            if (IsGrayScale) args.Add("--grayscale");
            if (IsJavaScriptDisabled) args.Add("--disable-javascript");
            string header = "", footer = "";
            var switches = Regex.Matches(CustomSwitches ?? "", "(?:\"[^\"]*\"|[^\\s\"])+").Cast<Match>().Select(m => m.Value.Replace("\"", "")).ToList();
            // Header and footer HTML are inlined once, at the top and bottom of the body, whereas
            // Rotativa passes --header-html and --footer-html to wkhtmltopdf, which repeats them
            // on every page; here they are loaded through Load.
            for (int i = 0; i < switches.Count; i++)
                if (switches[i] == "--header-html") header = Body(load(switches[++i]));
                else if (switches[i] == "--footer-html") footer = Body(load(switches[++i]));
                else args.Add(switches[i]);
            int[] body = BodyBounds(html);
            html = html.Substring(0, body[0]) + header + Body(html) + footer + html.Substring(body[1]);

            string temp = Path.GetTempFileName(), htmlFile = temp + ".html", pdfFile = temp + ".pdf";
            File.WriteAllText(htmlFile, html);
            args.Add(htmlFile);
            args.Add(pdfFile);
            var start = new ProcessStartInfo("wkhtmltopdf", string.Join(" ", args.Select(a => "\"" + a.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""))) { UseShellExecute = false };
            using (var process = Process.Start(start)) process.WaitForExit();
            var pdf = File.ReadAllBytes(pdfFile);
            File.Delete(temp); File.Delete(htmlFile); File.Delete(pdfFile);
            return pdf;
        }

        static int[] BodyBounds(string html)
        {
            var open = Regex.Match(html, "<body[^>]*>", RegexOptions.IgnoreCase);
            int start = open.Success ? open.Index + open.Length : 0, end = html.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
            return new[] { start, end < start ? html.Length : end };
        }

        static string Body(string html)
        {
            int[] body = BodyBounds(html);
            return html.Substring(body[0], body[1] - body[0]);
        }
    }

    public class PartialViewAsPdf : AsPdfResultBase
    {
        string viewName;
        object model;

        public PartialViewAsPdf(string viewName, object model)
        {
            this.viewName = viewName;
            this.model = model;
        }

        protected override string GetHtml(ControllerContext context)
        {
            var view = ViewEngines.Engines.FindPartialView(context, viewName).View;
            var writer = new StringWriter();
            context.Controller.ViewData.Model = model;
            view.Render(new ViewContext(context, view, context.Controller.ViewData, context.Controller.TempData, writer), writer);
            return writer.ToString();
        }
    }

    public class ActionAsPdf : AsPdfResultBase
    {
        string actionName;
        object routeValues;

        public ActionAsPdf(string actionName, object routeValues = null)
        {
            this.actionName = actionName;
            this.routeValues = routeValues;
        }

        protected override string GetHtml(ControllerContext context)
        {
            // Rotativa hands this URL to wkhtmltopdf to fetch over HTTP; here Load runs the action
            // inside the current request through Server.Execute, sharing its session.
            return Load(context, new Uri(context.HttpContext.Request.Url, new UrlHelper(context.RequestContext).Action(actionName, routeValues)).ToString());
        }
    }
}
