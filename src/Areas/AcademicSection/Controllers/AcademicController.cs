/*
 * Serves the AcademicSection area's Index page by rendering its default view with no model.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace DRAVATRO.Areas.AcademicSection.Controllers
{
    public class AcademicController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
