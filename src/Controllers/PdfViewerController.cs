/*
 * Passes the requested file path and a fixed page title to the default view through ViewBag.
 */
using IUMS.Entities; 
using System.Web.Mvc;

namespace DRAVATRO.Controllers
{
    public class PdfViewerController : Controller
    {
        public ActionResult Index(string filepath)
        {
            ViewBag.filePath = filepath;
            ViewBag.title = "Tabulation Sheet";
            return View();
        }
    }
}
