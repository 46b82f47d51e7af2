/*
 * Handles sign-in and sign-out against the USERS table. The POST Login hashes the typed password
 * with Applicationpassword and looks up a row matching both the username and the hash. On a match
 * it copies the user's id, name, role and placement ids into the session, where
 * UserAuthenticationFilter checks "username"; Logout abandons that session. One Entities context
 * lives per controller instance and is disposed with it.
 */
using System.Linq;
using System.Web.Mvc;
using IUMS.Entities;
using IUMS.Manager;

namespace DRAVATRO.Controllers
{
    public class AccountController : Controller
    {
        private Entities db = new Entities();

        [AllowAnonymous]
        public ActionResult Login()
        {
            return View();
        }

        [AllowAnonymous]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Login(string USERNAME, string PASSWORD)
        {
            // Null is turned into the empty string first, since Encoding.GetBytes inside the
            // hasher throws on null.
            string password = new Applicationpassword().password_gen(PASSWORD ?? "");
            USER user = db.USERS.Where(x => x.USERNAME == USERNAME && x.PASSWORD == password).FirstOrDefault();
            if (user == null)
            {
                ViewBag.message = "Wrong username or password";
                return View();
            }
            Session["userid"] = user.ID;
            Session["username"] = user.USERNAME;
            Session["roleId"] = user.ROLE_ID;
            Session["faculty_id"] = user.FACULTY_ID;
            Session["dept_id"] = user.DEPARTMENT_ID;
            Session["program_id"] = user.PROGRAM_ID;
            Session["dept_head"] = user.DEPT_HEAD ?? 0;
            return RedirectToAction("Index", "Home", new { area = "" });
        }

        public ActionResult Logout()
        {
            Session.Abandon();
            return RedirectToAction("Login", new { area = "" });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
