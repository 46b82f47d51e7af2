/*
 * Builds the view data for two report header partials, an exam committee block and a tabulation
 * header, from one Entities context owned by the controller. ExamCommittee looks up the committee
 * for a program and year and then resolves each role's employee name. TabulationHeader reads
 * university, program, faculty, department, semester and level names in one SQL query. Dispose
 * releases the context when the controller is disposed.
 */
using DRAVATRO.Models.Reports;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using IUMS.Entities;

namespace DRAVATRO.Controllers.Reports
{
    public class ReportPartialController : Controller
    {
        // GET: /ReportPartial/
        private Entities db = new Entities();
        
        public ActionResult Index()
        {
            return View();
        }
       
        [AllowAnonymous]
        public ActionResult ExamCommittee(int program_id, int semester_id, int exam_year)
        {   
            // The empty fallback keeps the role lookups below from dereferencing null, so with no
            // matching committee each lookup compares against the new object's default member
            // values.
            var exam_committee = db.ACA_EXAM_COMMITTEE.Where(x => x.PROGRAM_ID == program_id && x.YEAR == exam_year).FirstOrDefault() ?? new ACA_EXAM_COMMITTEE();

            // Each of the four roles takes its own query, and an unmatched id yields null, which
            // the ?. below turns into a null name.
            var head_details = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.COMMITTEE_HEAD).FirstOrDefault();
            var member1_details = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.MEMBER1).FirstOrDefault();
            var member2_details = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.MEMBER2).FirstOrDefault();
            var member3_details = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.MEMBER3).FirstOrDefault();

            ViewBag.head_name = head_details?.EMPLOYEE_NAME;
            ViewBag.member1_name = member1_details?.EMPLOYEE_NAME;
            ViewBag.member2_name = member2_details?.EMPLOYEE_NAME;
            ViewBag.member3_name = member3_details?.EMPLOYEE_NAME;
            return View();
        }

         [AllowAnonymous]
        public ActionResult TabulationHeader(int program_id, int semester_id, int exam_year, int level_id)
        {
            // The program and semester ids choose the left-joined rows, and the level comes from
            // the semester's LEVEL_ID, falling back to level_id only when that is null: semester
            // level 3 with level_id 2 gives level 3.
            var data = db.Database.SqlQuery<ReportheaderModel>
                   (
                   "SELECT T1.REPORT_ADDRESS,T1.UNIVERSITY_NAME,T2.ID AS PROGRAM_ID,T2.PROGRAM_NAME,T2.FACULTY_ID,T3.FACULTY_NAME,T2.DEPARTMENT_ID,T4.DEPARTMENT_NAME,T5.ID AS SEMESTER_ID,T5.SEMESTER_NAME,T5.LEVEL_ID,T6.LEVEL_NAME " +
                   "FROM REPORT_ADDRESS T1 " +
                   "LEFT JOIN MASTER_ACADEMIC_PROGRAM T2 ON T2.ID = " + program_id + " " +
                   "LEFT JOIN MASTER_FACULTY T3 ON T2.FACULTY_ID = T3.ID " +
                   "LEFT JOIN MASTER_DEPARTMENT T4 ON T2.DEPARTMENT_ID = T4.ID " +
                   "LEFT JOIN MASTER_SEMESTER T5 ON T5.ID = " + semester_id + " " +
                   "LEFT JOIN MASTER_LEVEL T6 ON T6.ID = COALESCE(T5.LEVEL_ID, " + level_id + ")"
                   ).FirstOrDefault();
            ViewBag.uniname = data.UNIVERSITY_NAME;
            ViewBag.address = data.REPORT_ADDRESS;
            ViewBag.faculty = data.FACULTY_NAME;
            ViewBag.dept_name = data.DEPARTMENT_NAME;
            ViewBag.program = data.PROGRAM_NAME;
            // With LEVEL_NAME "L1" and SEMESTER_NAME "T2" this gives "L1 T2".
            ViewBag.semester = data.LEVEL_NAME + " " + data.SEMESTER_NAME;
            ViewBag.exam_year = exam_year;
            return View();
        }

        protected override void Dispose(bool disposing)
        {
            // The context is released only on an explicit dispose, not when called from a
            // finalizer.
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
