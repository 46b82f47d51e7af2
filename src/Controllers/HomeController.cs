/*
 * Serves the signed-in user's home dashboard and two static pages. Index reads the user's
 * identity, role and department from session, picks a scope, counts section courses in that scope
 * and how many distinct course codes have semester records with IS_FINAL=2, then puts the counts
 * and a percentage in ViewBag. One Entities context is made per controller instance, shared by the
 * actions and released in Dispose.
 */
namespace DRAVATRO.Controllers
{
    using IUMS.Entities;
    using System;
    using System.Linq;
    using System.Web.Mvc;
    using DRAVATRO.Areas.Myprofile.Models;
    using IUMS.Filter;
    using IUMS.Manager;
    using System.Data.SqlClient;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Rotativa;
    using QRCoder;

	/// <summary>
	/// The authentication filter on the class applies to each action below, About and Contact
	/// included.
	/// </summary>
	[UserAuthenticationFilter]
    public class HomeController : Controller
    {
		
        Entities db = new Entities();
        public ActionResult Index()
        {
			
			// Both dept_header and dept_head read the same session key. ToString throws if
			// dept_head, roleId, userid or username is absent, while Convert.ToInt32 turns an
			// absent program_id, faculty_id or dept_id into 0.
			int dept_header = Convert.ToInt32(Session["dept_head"].ToString());
            int dept_head = Convert.ToInt32(Session["dept_head"].ToString());
            int roleid = Convert.ToInt32(Session["roleId"].ToString());
            int userid = Convert.ToInt32(Session["userid"].ToString());
            int program_id = Convert.ToInt32(Session["program_id"]);
            int faculty_id = Convert.ToInt32(Session["faculty_id"]);
            int department_id = Convert.ToInt32(Session["dept_id"]);
            string username = Session["username"].ToString();
			
            int currentYear = DateTime.Now.Year;
			if(dept_header == 1)
			{
			// COUNT returns one row even when nothing matches, so FirstOrDefault yields a model
			// here. It counts section-course rows whose course, matched on code and year, belongs
			// to the department.
			DeptHeadModel viewMyCourse = db.Database.SqlQuery<DeptHeadModel>("SELECT COUNT(T1.ID) AS TOTAL_SUBJECT FROM MASTER_SECTION_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE AND T1.YEAR=T2.YEAR WHERE T2.DEPARTMENT_ID=" + department_id).FirstOrDefault();
            int total_subject = viewMyCourse.TOTAL_SUBJECT;
             // GROUP BY gives one row per course code with at least one IS_FINAL=2 semester
             // record, so this is a count of distinct codes, not rows.
             int pending = db.Database.SqlQuery<DeptHeadModel>("SELECT T3.COURSE_CODE FROM MASTER_SECTION_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE AND T1.YEAR=T2.YEAR INNER JOIN ACA_SEMESTER_STD_COURSE T3 ON T1.COURSE_CODE=T3.COURSE_CODE AND T2.SEMESTER_ID=T3.SEMESTER_ID AND T1.YEAR=T3.YEAR WHERE T2.DEPARTMENT_ID=" + department_id + " AND T3.IS_FINAL=2 GROUP BY T3.COURSE_CODE").ToList().Count();
        
            int rate = 0;
            if (total_subject > 0)
            {
                // Integer percentage, truncated. 6 of 8 gives 75 and 2 of 3 gives 66. The guard
                // avoids division by zero when the scope has no subjects.
                rate = (pending*100) / total_subject;
            }
			// ViewBag.pending is the remainder: 8 subjects with 6 published leaves 2.
			ViewBag.pending = (total_subject - pending);
            ViewBag.subjects = total_subject;
            ViewBag.published = pending;
            ViewBag.successrate = rate;
			}
			else if(dept_head == 1)
			{
				// Same queries and arithmetic as the branch above.
				DeptHeadModel viewMyCourse = db.Database.SqlQuery<DeptHeadModel>("SELECT COUNT(T1.ID) AS TOTAL_SUBJECT FROM MASTER_SECTION_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE AND T1.YEAR=T2.YEAR WHERE T2.DEPARTMENT_ID=" + department_id).FirstOrDefault();
            int total_subject = viewMyCourse.TOTAL_SUBJECT;
             int pending = db.Database.SqlQuery<DeptHeadModel>("SELECT T3.COURSE_CODE FROM MASTER_SECTION_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE AND T1.YEAR=T2.YEAR INNER JOIN ACA_SEMESTER_STD_COURSE T3 ON T1.COURSE_CODE=T3.COURSE_CODE AND T2.SEMESTER_ID=T3.SEMESTER_ID AND T1.YEAR=T3.YEAR WHERE T2.DEPARTMENT_ID=" + department_id + " AND T3.IS_FINAL=2 GROUP BY T3.COURSE_CODE").ToList().Count();
        
            int rate = 0;
            if (total_subject > 0)
            {
                rate = (pending*100) / total_subject;
            }
			ViewBag.pending = (total_subject - pending);
            ViewBag.subjects = total_subject;
            ViewBag.published = pending;
            ViewBag.successrate = rate;
			}
			else if(roleid == 5){
			// Role 5 runs no queries, and the dashboard shows zeros.
			ViewBag.pending =0;
            ViewBag.subjects = 0;
            ViewBag.published = 0;
            ViewBag.successrate = 0;
				
			}else{
			
			// Other users are scoped by username against any of the three teacher columns. The
			// single {0} placeholder is sent as a query parameter and is used in all three places.
			DeptHeadModel viewMyCourse = db.Database.SqlQuery<DeptHeadModel>("SELECT COUNT(ID) AS TOTAL_SUBJECT FROM MASTER_SECTION_COURSE WHERE MAIN_TEACHER={0} OR SUB_TEACHER={0} OR SUB_TEACHER_2={0}", username).FirstOrDefault();
            int total_subject = viewMyCourse.TOTAL_SUBJECT;
			int pending = db.Database.SqlQuery<DeptHeadModel>("SELECT T3.COURSE_CODE FROM MASTER_SECTION_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE AND T1.YEAR=T2.YEAR INNER JOIN ACA_SEMESTER_STD_COURSE T3 ON T1.COURSE_CODE=T3.COURSE_CODE AND T2.SEMESTER_ID=T3.SEMESTER_ID AND T1.YEAR=T3.YEAR WHERE  (T1.MAIN_TEACHER={0} OR T1.SUB_TEACHER={0} OR T1.SUB_TEACHER_2={0}) AND T3.IS_FINAL=2 GROUP BY T3.COURSE_CODE", username).ToList().Count();
        
            int rate = 0;
            if (total_subject > 0)
            {
                rate = (pending*100) / total_subject;
            }
			ViewBag.pending = (total_subject - pending);
            ViewBag.subjects = total_subject;
            ViewBag.published = pending;
            ViewBag.successrate = rate;
			}
            return View();
        }

        public ActionResult About()
        {
            ViewBag.Message = "Your application description page.";

            return View();
        }

        public ActionResult Contact()
        {
            ViewBag.Message = "Your contact page.";

            return View();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the context shared by the actions once the controller is disposed.
                db.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
