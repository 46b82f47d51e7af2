/*
 * Returns the default index view for the controller section, with the class-level authentication
 * filter applied to it.
 */
using System;
using System.Web;
using System.Web.Mvc;
using IUMS.Filter;

namespace DRAVATRO.Areas.ControllerSection.Controllers
{
    [UserAuthenticationFilter]
    public class DefaultController : Controller
    {
        // GET: /ControllerSection/Default/

        public ActionResult Index()
        {
            return View();
        }
    }
}
