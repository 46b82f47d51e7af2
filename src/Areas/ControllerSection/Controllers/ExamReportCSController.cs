/*
 * Serves an exam tabulation screen for a signed-in user. Index fills the dropdown lists from
 * master tables, scoped by the faculty, department and programme ids held in the session. get_dept
 * and get_programme return the dependent lists as JSON when a higher choice changes. get_result
 * takes the chosen programme, semester and year and returns, for each student, the credit-weighted
 * grade point sum, the rounded average, and the letter grade and remarks whose band holds that
 * average, along with the course list. PrintPdf renders Index as a PDF, and every action shares
 * one entity context that Dispose releases.
 */
using DRAVATRO.Models;
using IUMS.Entities;
using Rotativa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DRAVATRO.Models.Reports;

namespace DRAVATRO.Areas.ControllerSection.Controllers
{
    [IUMS.Filter.UserAuthenticationFilter]
    public class ExamReportCSController : Controller
    {
        /// <summary>
        /// One context per controller instance, used by every action and released in Dispose.
        /// </summary>
        IUMS.Entities.Entities db = new IUMS.Entities.Entities();

        public ActionResult Index()
        {
            // Convert.ToInt32 turns a missing session value into 0 instead of throwing.
            int faculty_id = Convert.ToInt32(Session["faculty_id"]),
                dept_id = Convert.ToInt32(Session["dept_id"]),
                program_id = Convert.ToInt32(Session["program_id"]);
            string username = Session["username"].ToString();

            SelectList faculty_list = new SelectList(
                db.MASTER_FACULTY.ToList().Where(x => x.ID == faculty_id), "ID", "FACULTY_NAME", faculty_id);
            ViewData["faculty_list"] = faculty_list;

            SelectList dept_list = new SelectList(
                db.MASTER_DEPARTMENT.ToList().Where(x => x.FACULTY_ID == faculty_id), "ID", "DEPARTMENT_NAME", dept_id);
            ViewData["dept_list"] = dept_list;

            SelectList semester_list = new SelectList(
                db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");
            ViewData["semester_list"] = semester_list;

            SelectList program_list = new SelectList(
                db.MASTER_ACADEMIC_PROGRAM.ToList().Where(
                    x => x.FACULTY_ID == faculty_id && x.DEPARTMENT_ID == dept_id), "ID", "PROGRAM_NAME", program_id);
            ViewData["program_list"] = program_list;

            SelectList acyear_list = new SelectList(db.MASTER_LEVEL.ToList(), "ID", "LEVEL_NAME");
            ViewData["acyear_list"] = acyear_list;

            // Year names serve as both value and text and are sorted as strings, so same-length
            // years such as 2024 and 2023 come out latest first.
            IOrderedEnumerable<SelectListItem> exam_year = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME").OrderByDescending(x => x.Value);
            ViewData["exam_year"] = exam_year;

            return View();
        }
        public JsonResult get_result()
        {
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]),
                dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]),
                program_id = Convert.ToInt32(Request["PROGRAM_ID"]),
                academic_year_id = Convert.ToInt32(Request["LEVEL_ID"]),
                year = Convert.ToInt32(Request["YEAR"]),
                semester_id = Convert.ToInt32(Request["SEMESTER_ID"]);

            // Returns one row per student, where MIN keeps the lowest semester-student id among
            // that student's course rows for the semester, year and programme, and that id keys
            // the totals below. The {0}-style placeholders are sent as SQL parameters.
            List<TabulationsheetModel> result = db.Database.SqlQuery<TabulationsheetModel>(" SELECT MIN(T1.SEMESTER_STUDENT_ID) AS ID,T2.STUDENT_ID FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T1.SEMESTER_STUDENT_ID = T2.ID WHERE T1.SEMESTER_ID={0} AND T1.YEAR={1} AND T1.PROGRAM_ID={2} GROUP BY T2.STUDENT_ID ORDER BY T2.STUDENT_ID ASC",
                semester_id,
                year,
                program_id).ToList();

            ArrayList tabulation = new ArrayList();
            foreach (var item in result)
            {
                int semester_student_id = item.ID;
                // TPS sums credit times grade point over the student's course rows, so 3 credits
                // at 4.00 plus 2 at 3.00 gives 18. AVG_POINT is the unweighted mean of the grade
                // points, (4.00+3.00)/2 = 3.50, rounded to two places.
                SummeryResultModel tps = db.Database.SqlQuery<SummeryResultModel>(" SELECT SUM(T1.CREDIT_EARNED*T1.GRADE_POINT) AS TPS,ROUND(AVG(T1.GRADE_POINT), 2) AS AVG_POINT FROM ACA_SEMESTER_STD_COURSE T1 WHERE T1.SEMESTER_STUDENT_ID={0} AND T1.PROGRAM_ID = {1} AND T1.YEAR={2} ",
                    semester_student_id,
                    program_id,
                    year).FirstOrDefault();
                decimal avg_point = tps.AVG_POINT;
                // Picks the grade band whose minimum and maximum enclose the average, and both {0}
                // marks bind to that same value.
                SummeryResultModel grade = db.Database.SqlQuery<SummeryResultModel>("SELECT T2.LETTER_GRADE AS GPL, T2.REMARKS FROM GRADE_SHEET_DETAIL T2 WHERE {0}>=T2.MINIMUM_GRADE AND {0}<= T2.MAXIMUM_GRADE",
                    avg_point).FirstOrDefault();
                string gpl = grade.GPL;
                string remarks = grade.REMARKS;
                var obj = new
                {
                    STUDENT_ID = item.STUDENT_ID,
                    TALLY = tps,
                    GPL = gpl,
                    REMARKS = remarks
                };
                // Each anonymous object is serialized by its property names, and TALLY nests the
                // whole summary row.
                tabulation.Add(obj);
            }

            // Lists the courses for the same programme, semester and year, sorted by code after
            // loading, to head the sheet's columns.
            var subjects = db.Database.SqlQuery<SummeryResultModel>(" SELECT T1.ID,T1.COURSE_CODE,T1.COURSE_NAME,T1.COURSE_CREDIT " +
                " FROM MASTER_COURSE T1 WHERE T1.PROGRAM_ID={0} AND T1.SEMESTER_ID={1} AND T1.YEAR={2}",
                program_id,
                semester_id,
                year)
                .OrderBy(x => x.COURSE_CODE).ToList();
            var tabulationModel = new
            {
                subject = subjects,
                tabulation = tabulation
            };

            // AllowGet lets the page fetch this data with a GET request.
            return Json(tabulationModel, JsonRequestBehavior.AllowGet);
        }
        public ActionResult PrintPdf()
        {
            // Rotativa requests Index separately and converts its HTML output to a PDF.
            var all = new Rotativa.ActionAsPdf("Index");
            return all;
        }
        public JsonResult get_dept()
        {
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);

            // Unlike Index, this filter runs in the database, and the full entity rows are
            // serialized.
            var list = db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList();
            return Json(list, JsonRequestBehavior.AllowGet);
        }
        public JsonResult get_programme()
        {
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]),
                dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);

            var list = db.MASTER_ACADEMIC_PROGRAM.Where(
                    x => x.FACULTY_ID == faculty_id && x.DEPARTMENT_ID == dept_id).ToList();
            return Json(list, JsonRequestBehavior.AllowGet);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the shared context only on an explicit dispose, not from a finalizer.
                db.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
