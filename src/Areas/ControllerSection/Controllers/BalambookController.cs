/*
 * Builds a tabulation book of per-student, per-course marks for one program and session, either as
 * an HTML page (SearchResult) or as a landscape PDF (Printpdf). Index and SearchResult fill the
 * faculty, department, program and session dropdowns, and get_dept and get_programme return
 * departments and programs as JSON for a chosen faculty and department. Both report actions walk
 * every semester in ID order and run one marks query per course. They pass the results to the view
 * through ViewBag as parallel ArrayLists indexed by semester or course order. The view model
 * carries the student list and all GRADE_SHEET_DETAIL rows.
 */
using DRAVATRO.Areas.ControllerSection.Models;
using IUMS.Entities;
using Rotativa;
using Rotativa.Options;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace DRAVATRO.Areas.ControllerSection.Controllers
{
    /// <summary>
    /// Every action in this controller, including the JSON endpoints, runs behind this filter.
    /// </summary>
    [IUMS.Filter.UserAuthenticationFilter]
    public class BalambookController : Controller
    {
        /// <summary>
        /// One context per controller instance, shared by all the queries an action runs.
        /// </summary>
        Entities db = new Entities();
        // GET: ControllerSection/Balambook
        public ActionResult Index()
        {
            var fac_list = new SelectList(db.MASTER_FACULTY.ToList(), "ID", "FACULTY_NAME");
            ViewData["faculty_list"] = fac_list;

            // Filtering on FACULTY_ID == 0 keeps only departments with that ID, so this list
            // starts out restricted; get_dept returns the list for a real faculty.
            var dept_list = new SelectList(db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == 0).ToList(), "ID", "DEPARTMENT_NAME");
            ViewData["dept_list"] = dept_list;

            var program_list = new SelectList(db.MASTER_ACADEMIC_PROGRAM.Where(x => x.DEPARTMENT_ID == 0).ToList(), "ID", "PROGRAM_NAME");
            ViewData["program_list"] = program_list;

            // Sorting on Value sorts the ID as a string, so IDs 9 and 10 come out as "9" before
            // "10". The stored object is an ordered sequence of SelectListItem, not a SelectList.
            var aca_session = new SelectList(db.MASTER_APPLICANT_SESSION.ToList(), "ID", "APPLICANT_SESSION").OrderByDescending(x => x.Value);
            ViewData["aca_session"] = aca_session;
            return View();
        }

        /// <summary>
        /// Rebuilds the same dropdown data as Index so the returned view can show the search form
        /// again next to the results.
        /// </summary>
        [HttpPost]
        public ActionResult SearchResult()
        {
            #region LOCAL VARIABLE DECLARE
            var fac_list = new SelectList(db.MASTER_FACULTY.ToList(), "ID", "FACULTY_NAME");
            ViewData["faculty_list"] = fac_list;

            var dept_list = new SelectList(db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == 0).ToList(), "ID", "DEPARTMENT_NAME");
            ViewData["dept_list"] = dept_list;

            var program_list = new SelectList(db.MASTER_ACADEMIC_PROGRAM.Where(x => x.DEPARTMENT_ID == 0).ToList(), "ID", "PROGRAM_NAME");
            ViewData["program_list"] = program_list;

            var aca_session = new SelectList(db.MASTER_APPLICANT_SESSION.ToList(), "ID", "APPLICANT_SESSION").OrderByDescending(x => x.Value);
            ViewData["aca_session"] = aca_session;

            // Convert.ToInt32 turns a missing field (null) into 0 and throws FormatException on
            // non-numeric text. faculty_id and dept_id are read here, but the queries below filter
            // only by program and session.
            var faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            var dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            var program_id = Convert.ToInt32(Request["PROGRAM_ID"]);
            var session_id = Convert.ToInt32(Request["YEAR"]);
            // Set inside the course loop, so after a semester it holds the YEAR of that semester's
            // last course. A semester with no courses keeps the previous value, or 0 for the first
            // one, and its summary queries use that.
            int year = 0;
            #endregion

            #region Query
            // Students of the chosen session and program, ordered by STUDENT_ID. The inner joins
            // drop any student whose faculty, department, program or session row is missing.
            List<MarksheetStdInfo> studentInfo = db.Database.SqlQuery<MarksheetStdInfo>(@" SELECT T1.REG_NO,T1.ROLL,T1.ID,T1.STUDENT_ID,T1.FULL_NAME,T3.FACULTY_NAME,T4.DEPARTMENT_NAME,T5.PROGRAM_NAME,T6.APPLICANT_SESSION FROM ACADEMIC_STUDENT_PERSONAL T1 INNER JOIN MASTER_FACULTY T3 ON T1.FACULTY_ID=T3.ID INNER JOIN MASTER_DEPARTMENT T4 ON T1.DEPARTMENT_ID=T4.ID INNER JOIN MASTER_ACADEMIC_PROGRAM T5 ON T1.PROGRAM_ID=T5.ID INNER JOIN MASTER_APPLICANT_SESSION T6 ON T1.SESSION_ID=T6.ID WHERE T1.SESSION_ID='" + session_id + "' AND T1.PROGRAM_ID=" + program_id + " ORDER BY T1.STUDENT_ID ASC").ToList();
            var semester = db.MASTER_SEMESTER.OrderBy(x => x.ID).ToList();
            var course_list_arr = new ArrayList();
            var marks_list_arr = new ArrayList();
            var mark_summery_arr = new ArrayList();
            var yearly_mark_summery_arr = new ArrayList();
            var external_committee_list_arr = new ArrayList();


            #region PROCESSING
            // Fills the ArrayLists in step. course_list_arr, mark_summery_arr and
            // external_committee_list_arr get one entry per semester, and marks_list_arr gets one
            // entry per course across all semesters in the same order. If semester IDs are 1 to 8,
            // that gives 8 course lists and 4 yearly summaries.
            foreach (MASTER_SEMESTER i in semester)
            {
                int semester_id = Convert.ToInt32(i.ID);
                // Courses are ordered by ORDER_BY, and that order fixes each course's position in
                // marks_list_arr.
                var course_list = db.MASTER_COURSE.Where(x => x.SEMESTER_ID == semester_id && x.PROGRAM_ID == program_id).OrderBy(x => x.ORDER_BY).ToList();
                course_list_arr.Add(course_list);
                foreach (MASTER_COURSE cc in course_list)
                {
                    year = Convert.ToInt32(cc.YEAR.ToString());
                    // COUNTED_MARK is the larger of the supplementary and regular average: with
                    // SUPL_AVG_MARKS 45 and AVG_MARKS 52 it is 52. A NULL supplementary mark makes
                    // the comparison unknown, so AVG_MARKS is used. TOTAL_MARKS is INTERNAL_MARKS
                    // + AVG_MARKS, e.g. 20 + 45 = 65, and is NULL if either part is NULL. Because
                    // the WHERE filters on T1.COURSE_CODE, students with no row for this course
                    // drop out despite the LEFT JOINs. The course code goes in as parameter {0}.
                    var marks_list = db.Database.SqlQuery<BalambookModel>(@"SELECT T1.CREDIT_EARNED,T1.SUPL_AVG_MARKS,CASE WHEN T1.SUPL_AVG_MARKS>T1.AVG_MARKS THEN T1.SUPL_AVG_MARKS ELSE T1.AVG_MARKS END AS COUNTED_MARK,(T1.INTERNAL_MARKS+T1.AVG_MARKS) AS TOTAL_MARKS,T1.INTERNAL_MARKS,T1.AVG_MARKS,T1.LETTER_GRADE,T1.GRADE_POINT,T3.STUDENT_ID FROM ACADEMIC_STUDENT_PERSONAL T3 LEFT JOIN ACA_SEMESTER_OFFER_STD T2 ON T2.STUDENT_ID=T3.STUDENT_ID LEFT JOIN ACA_SEMESTER_STD_COURSE T1 ON T1.SEMESTER_STUDENT_ID=T2.ID INNER JOIN MASTER_FACULTY T4 ON T3.FACULTY_ID=T4.ID WHERE T1.COURSE_CODE={0} AND T3.SESSION_ID=" + session_id + " AND T3.PROGRAM_ID=" + program_id + " ORDER BY T3.STUDENT_ID ASC", cc.COURSE_CODE).ToList();
                    marks_list_arr.Add(marks_list);
                }
                var mark_summery = db.Database.SqlQuery<Tabulationsummery>(" SELECT * FROM SEMESTER_STD_GRADE_INFO T1 WHERE T1.PROGRAM_ID=" + program_id + " AND T1.YEAR=" + year + " AND T1.SEMESTER_ID=" + semester_id + "").ToList();
                mark_summery_arr.Add(mark_summery);

                var ecommittee_list = db.Database.SqlQuery<ExamCommitteeModel>(" SELECT * FROM EXAM_COMMITTEE_INFO T1 WHERE T1.PROGRAM_ID=" + program_id + " AND T1.YEAR=" + year + " AND T1.SEMESTER_ID=" + semester_id + "").ToList();
                external_committee_list_arr.Add(ecommittee_list);
                // A yearly summary is added only after even-numbered semester IDs, so
                // yearly_mark_summery_arr has one entry per even ID rather than one per semester.
                if (semester_id % 2 == 0)
                {
                    var yearly_mark_summery = db.Database.SqlQuery<Tabulationsummery>(" SELECT * FROM YEARLY_STD_GRADE_INFO T1 WHERE T1.PROGRAM_ID=" + program_id + " AND T1.YEAR=" + year + "").ToList();
                    yearly_mark_summery_arr.Add(yearly_mark_summery);
                }
            }
            // Counts students per letter grade and orders the grades by the highest STD_CGPA seen
            // in each, best first.
            var res_statistics = db.Database.SqlQuery<Tabulationsummery>(" SELECT T1.LETTER_GRADE,COUNT(*) AS CNT FROM FINAL_GRADE_SHEET T1 WHERE T1.PROGRAM_ID=" + program_id + " AND T1.SESSION_ID=" + session_id + " GROUP BY T1.LETTER_GRADE ORDER BY MAX(T1.STD_CGPA) DESC").ToList();
            ViewBag.res_statistics = res_statistics;
            ViewBag.course_list = course_list_arr;
            ViewBag.marks_list = marks_list_arr;
            ViewBag.mark_summery = mark_summery_arr;
            ViewBag.yearly_mark_summery = yearly_mark_summery_arr;
            ViewBag.exam_committee_list = external_committee_list_arr;
            #endregion
            #region List
            BalamViewModel balam_view = new BalamViewModel();
            // Loads every GRADE_SHEET_DETAIL row, with no filter by program or session.
            balam_view.GRADE_SHEET_DETAIL = db.GRADE_SHEET_DETAIL.ToList();
            balam_view.MarksheetStdInfo = studentInfo;
            #endregion
            #endregion
            return View(balam_view);
        }

        /// <summary>
        /// Gathers exactly the same data as SearchResult and renders the Printpdf partial view to a
        /// PDF with Rotativa instead of returning HTML.
        /// </summary>
        [HttpPost]
        public ActionResult Printpdf()
        {
            var faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            var dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            var program_id = Convert.ToInt32(Request["PROGRAM_ID"]);
            var session_id = Convert.ToInt32(Request["YEAR"]);
            int year = 0;

            #region Query
            List<MarksheetStdInfo> studentInfo = db.Database.SqlQuery<MarksheetStdInfo>(@" SELECT T1.REG_NO,T1.ROLL,T1.ID,T1.STUDENT_ID,T1.FULL_NAME,T3.FACULTY_NAME,T4.DEPARTMENT_NAME,T5.PROGRAM_NAME,T6.APPLICANT_SESSION FROM ACADEMIC_STUDENT_PERSONAL T1 INNER JOIN MASTER_FACULTY T3 ON T1.FACULTY_ID=T3.ID INNER JOIN MASTER_DEPARTMENT T4 ON T1.DEPARTMENT_ID=T4.ID INNER JOIN MASTER_ACADEMIC_PROGRAM T5 ON T1.PROGRAM_ID=T5.ID INNER JOIN MASTER_APPLICANT_SESSION T6 ON T1.SESSION_ID=T6.ID WHERE T1.SESSION_ID='" + session_id + "' AND T1.PROGRAM_ID=" + program_id + " ORDER BY T1.STUDENT_ID ASC").ToList();
            var semester = db.MASTER_SEMESTER.OrderBy(x => x.ID).ToList();
            var course_list_arr = new ArrayList();
            var marks_list_arr = new ArrayList();
            var mark_summery_arr = new ArrayList();
            var yearly_mark_summery_arr = new ArrayList();
            var external_committee_list_arr = new ArrayList();


            #region PROCESSING
            foreach (MASTER_SEMESTER i in semester)
            {
                int semester_id = Convert.ToInt32(i.ID);
                var course_list = db.MASTER_COURSE.Where(x => x.SEMESTER_ID == semester_id && x.PROGRAM_ID == program_id).OrderBy(x => x.ORDER_BY).ToList();
                course_list_arr.Add(course_list);
                foreach (MASTER_COURSE cc in course_list)
                {
                    // As in SearchResult, the year left after the last semester is the one passed
                    // to the header and footer below.
                    year = Convert.ToInt32(cc.YEAR.ToString());
                    var marks_list = db.Database.SqlQuery<BalambookModel>(@"SELECT T1.CREDIT_EARNED,T1.SUPL_AVG_MARKS,CASE WHEN T1.SUPL_AVG_MARKS>T1.AVG_MARKS THEN T1.SUPL_AVG_MARKS ELSE T1.AVG_MARKS END AS COUNTED_MARK,(T1.INTERNAL_MARKS+T1.AVG_MARKS) AS TOTAL_MARKS,T1.INTERNAL_MARKS,T1.AVG_MARKS,T1.LETTER_GRADE,T1.GRADE_POINT,T3.STUDENT_ID FROM ACADEMIC_STUDENT_PERSONAL T3 LEFT JOIN ACA_SEMESTER_OFFER_STD T2 ON T2.STUDENT_ID=T3.STUDENT_ID LEFT JOIN ACA_SEMESTER_STD_COURSE T1 ON T1.SEMESTER_STUDENT_ID=T2.ID INNER JOIN MASTER_FACULTY T4 ON T3.FACULTY_ID=T4.ID WHERE T1.COURSE_CODE={0} AND T3.SESSION_ID=" + session_id + " AND T3.PROGRAM_ID=" + program_id + " ORDER BY T3.STUDENT_ID ASC", cc.COURSE_CODE).ToList();
                    marks_list_arr.Add(marks_list);
                }
                var mark_summery = db.Database.SqlQuery<Tabulationsummery>(" SELECT * FROM SEMESTER_STD_GRADE_INFO T1 WHERE T1.PROGRAM_ID=" + program_id + " AND T1.YEAR=" + year + " AND T1.SEMESTER_ID=" + semester_id + "").ToList();
                mark_summery_arr.Add(mark_summery);

                var ecommittee_list = db.Database.SqlQuery<ExamCommitteeModel>(" SELECT * FROM EXAM_COMMITTEE_INFO T1 WHERE T1.PROGRAM_ID=" + program_id + " AND T1.YEAR=" + year + " AND T1.SEMESTER_ID=" + semester_id + "").ToList();
                external_committee_list_arr.Add(ecommittee_list);
                if (semester_id % 2 == 0)
                {
                    var yearly_mark_summery = db.Database.SqlQuery<Tabulationsummery>(" SELECT * FROM YEARLY_STD_GRADE_INFO T1 WHERE T1.PROGRAM_ID=" + program_id + " AND T1.YEAR=" + year + "").ToList();
                    yearly_mark_summery_arr.Add(yearly_mark_summery);
                }
            }
            var res_statistics = db.Database.SqlQuery<Tabulationsummery>(" SELECT T1.LETTER_GRADE,COUNT(*) AS CNT FROM FINAL_GRADE_SHEET T1 WHERE T1.PROGRAM_ID=" + program_id + " AND T1.SESSION_ID=" + session_id + " GROUP BY T1.LETTER_GRADE ORDER BY MAX(T1.STD_CGPA) DESC").ToList();
            ViewBag.res_statistics = res_statistics;
            ViewBag.course_list = course_list_arr;
            ViewBag.marks_list = marks_list_arr;
            ViewBag.mark_summery = mark_summery_arr;
            ViewBag.yearly_mark_summery = yearly_mark_summery_arr;
            ViewBag.exam_committee_list = external_committee_list_arr;
            #endregion
            #region List
            BalamViewModel balam_view = new BalamViewModel();
            balam_view.GRADE_SHEET_DETAIL = db.GRADE_SHEET_DETAIL.ToList();
            balam_view.MarksheetStdInfo = studentInfo;
            #endregion
            #endregion
            string footer_url = Server.MapPath("~/Views/Shared/Report/Printfooter.html");
            string header_url = Server.MapPath("~/Views/Shared/Report/Printheader.html");
            // Header and footer are absolute http URLs to Balampartial actions, so the PDF
            // renderer loads them as separate pages. The header also gets the session, and both
            // get the program and the last course year.
            string custom_sw = string.Format("--header-html  \"{0}\" --header-spacing \"10\" --footer-html \"{1}\" --title \"Balam Book\" --footer-spacing \"0\" ", Url.Action("Header", "Balampartial", new { program_id = program_id, course_year = year, ac_session_id = session_id }, protocol: "http"), Url.Action("Footer", "Balampartial", new { program_id = program_id, course_year = year }, protocol: "http"));
            // Rotativa's Margins take top, right, bottom, left in millimetres. The 90 mm top and
            // bottom leave room for the header and footer set in CustomSwitches.
            return new PartialViewAsPdf("Printpdf", balam_view)
            {
                PageOrientation = Orientation.Landscape,
                PageSize = Size.A1,
                PageMargins = new Margins(90, 12, 90, 13),
                IsGrayScale = true,
                IsJavaScriptDisabled = false,
                CustomSwitches = custom_sw,
                FileName = "balambook_pdf.pdf"
            };
        }

        /// <summary>
        /// Returns every MASTER_DEPARTMENT row for the faculty as JSON, and allows GET. A missing
        /// FACULTY_ID becomes 0.
        /// </summary>
        public JsonResult get_dept()
        {
            var faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            var department_list = db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList();
            return Json(department_list, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Filters programs by both faculty and department, so a department paired with the wrong
        /// faculty returns an empty list.
        /// </summary>
        public JsonResult get_programme()
        {
            var faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            var dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            var program = db.MASTER_ACADEMIC_PROGRAM.Where(x => x.FACULTY_ID == faculty_id && x.DEPARTMENT_ID == dept_id).ToList();
            return Json(program, JsonRequestBehavior.AllowGet);
        }
    }
}
