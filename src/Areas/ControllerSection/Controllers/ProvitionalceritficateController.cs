/*
 * Renders this controller's Index page in the ControllerSection area, with the class-level filter
 * applied to every action.
 */
using System;
using System.Data.Entity;
using System.Web;
using System.Web.Mvc;
using IUMS.Entities;
using IUMS.Manager;
using IUMS.Filter;
using System.Data.SqlClient;
using DRAVATRO.Models;

using System.Drawing.Imaging;
using System.Drawing.Text;
using QRCoder;
namespace DRAVATRO.Areas.ControllerSection.Controllers
{
    [UserAuthenticationFilter]
    public class ProvitionalceritficateController : Controller
    {
        // GET: ControllerSection/Provitionalceritficate
        public ActionResult Index()
        {
            // With no view name given, MVC looks up a view named after the action, Index, in this
            // controller's view folder.
            return View();
        }

        private Entities db = new Entities();
    }
}
