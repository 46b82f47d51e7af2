/*
 * Serves the HRM payroll page. Each request first passes the user authentication filter.
 */
using System;
using System.Web;
using System.Web.Mvc;

using IUMS.Entities;
using IUMS.Filter;

namespace DRAVATRO.Areas.HRM
{
    [UserAuthenticationFilter]
    public class Hr_payrollController : Controller
    {
        // GET: HRM/Hr_payroll
        public ActionResult Index()
        {
            return View();
        }
    }
}
