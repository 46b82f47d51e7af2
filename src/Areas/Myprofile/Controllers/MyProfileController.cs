/*
 * Serves the signed-in user's profile pages and handles password and profile changes through JSON
 * posts. Every action finds the user through the session value userid and reads username, so both
 * must be set or ToString throws. The data context is created with the controller and released in
 * Dispose.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using IUMS.Entities;
using IUMS.Manager;
using IUMS.Filter;
using DRAVATRO.Areas.Myprofile.Models;
using System.Data.Entity;
using DRAVATRO.Library;
namespace DRAVATRO.Areas.Myprofile.Controllers
{
    [UserAuthenticationFilter]
    public class MyProfileController : Controller
    {

        /// <summary>
        /// One context serves the whole request, so the user entity loaded in an action is the same
        /// one that SaveChanges writes.
        /// </summary>
        Entities db = new Entities();

        public ActionResult Index()
        {
            // Convert.ToInt32 turns a missing session value into 0. These three values and the
            // username are read here but not used afterwards.
            int program_id = Convert.ToInt32(Session["program_id"]);
            int faculty_id = Convert.ToInt32(Session["faculty_id"]);
            int dept_id = Convert.ToInt32(Session["dept_id"]);

            string USERNAME = Session["username"].ToString();
            int id = Convert.ToInt32(Session["userid"].ToString());

            // Returns the user whose ID equals the session userid. If no user matches, the view
            // gets null.
            return View(db.USERS.Where(x=>x.ID==id).FirstOrDefault());
        }

        /// <summary>
        /// ValidateAntiForgeryToken rejects posts that lack a valid anti-forgery token.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult Changepassword(USER uSER)

        {
            USER user;

            int id = Convert.ToInt32(Session["userid"].ToString());

            int program_id = Convert.ToInt32(Session["program_id"]);
            int faculty_id = Convert.ToInt32(Session["faculty_id"]);
            int dept_id = Convert.ToInt32(Session["dept_id"]);

            string USERNAME = Session["username"].ToString();

            user = db.USERS.Where(x => x.ID == id).FirstOrDefault();
            Applicationpassword applicationpassword = new Applicationpassword();
            // Compares the stored password with password_gen applied to the posted
            // CURRENT_PASSWORD, where a missing value counts as an empty string. If they differ,
            // the action returns false and nothing is changed.
            if (user.PASSWORD != applicationpassword.password_gen(Request["CURRENT_PASSWORD"] ?? ""))
            {
                return Json(false);
            }
            Emailer em = new Emailer();
            string pass = uSER.PASSWORD;
            // The mail body holds the new password as typed, before password_gen is applied.
            string body = "Dear "+user.FULL_NAME+" Your Login Information<br><p>Username: <b>"+user.USERNAME+"</b></p><p>Password:<b>"+pass+"</b></p>";

            string encrypt = applicationpassword.password_gen(pass);
            USER cu = db.USERS.Where(C => C.ID == id).FirstOrDefault();
            cu.PASSWORD = encrypt;
            // The new value is saved before any mail is sent, so the change holds whether or not
            // an email goes out.
            db.SaveChanges();

            // Mail goes to the posted EMAIL and username, not to the stored ones, and only when
            // EMAIL is not empty.
            if (!String.IsNullOrEmpty(uSER.EMAIL))
            {
                em.send_mail(uSER.EMAIL,body,"Change Password",uSER.USERNAME);
            }

            // A successful change returns the session username, and a failed check returns false,
            // so callers can tell the two apart.
            return Json(USERNAME , JsonRequestBehavior.AllowGet);

        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult change_profile(USER uSER)

        {

            int id = Convert.ToInt32(Session["userid"].ToString());

            int program_id = Convert.ToInt32(Session["program_id"]);
            int faculty_id = Convert.ToInt32(Session["faculty_id"]);
            int dept_id = Convert.ToInt32(Session["dept_id"]);

            string USERNAME = Session["username"].ToString();

            USER cu = db.USERS.Where(C => C.ID == id).FirstOrDefault();
            // All three fields are overwritten with the posted values, so a field left out of the
            // post becomes null.
            cu.FULL_NAME = uSER.FULL_NAME;
            cu.MOBILE = uSER.MOBILE;
            cu.EMAIL = uSER.EMAIL;
            db.SaveChanges();

            return Json(USERNAME, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Renders the log page with no model. The session reads still throw if userid or username
        /// is missing.
        /// </summary>
        public ActionResult Mylog()
        {
            int id = Convert.ToInt32(Session["userid"].ToString());
            int program_id = Convert.ToInt32(Session["program_id"]);
            int faculty_id = Convert.ToInt32(Session["faculty_id"]);
            int dept_id = Convert.ToInt32(Session["dept_id"]);
            string USERNAME = Session["username"].ToString();

            return View();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the data context only on an explicit dispose, not during finalization.
                db.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
