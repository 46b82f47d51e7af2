/*
 * Builds a tabulation sheet of per-course marks and grades for every student in one program,
 * semester and year, and returns it as JSON for the page or as a landscape PDF. Index fills the
 * selection lists from session values, while get_dept and get_programme serve cascading faculty,
 * department and program choices. get_result and ExportPdf run the same chain of raw SQL for each
 * student: find the semester record, load course rows, sum the credit-weighted points, average the
 * grade points, then map that average to a letter grade through grade-sheet ranges. Viewer builds
 * the ExportPdf URL, whose query-string order must match the positional reads there. All actions
 * share one Entities context per controller instance.
 */
using IUMS.Entities;
using DRAVATRO.Models.Reports;
using PagedList;
using Rotativa;
using Rotativa.Options;
using System;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using DRAVATRO.Models;
using System.Linq.Expressions;
using IUMS.Filter;
using System.Collections;
using System.Collections.Generic;
using DRAVATRO.Areas.ControllerSection.Models;

namespace DRAVATRO.Controllers.Reports
{
    /// <summary>
    /// Every action in this controller passes through UserAuthenticationFilter.
    /// </summary>
    [UserAuthenticationFilter]
    public class TabulationSheetController : Controller
    {
        Entities db = new Entities();

        public ActionResult Index()
        {
            // Convert.ToInt32 turns a missing session value into 0, but the username read throws
            // if that session entry is absent, so the session must already hold it.
            int programe_id = Convert.ToInt32(Session["program_id"]);
            var faculty_id = Convert.ToInt32(Session["faculty_id"]);
            var dept_id = Convert.ToInt32(Session["dept_id"]);
            var username = Session["username"].ToString();

            // All faculties are loaded and then filtered in memory, so the list only offers the
            // session's faculty, preselected.
            SelectList faculty_list = new SelectList(
            db.MASTER_FACULTY.ToList().Where(x => x.ID == faculty_id),
            "ID", "FACULTY_NAME", faculty_id);

            ViewData["faculty_list"] = faculty_list;

            var dept_list = new SelectList(db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList(), "ID", "DEPARTMENT_NAME", dept_id);

            ViewData["dept_list"] = dept_list;

            var program_list = new SelectList(db.MASTER_ACADEMIC_PROGRAM.Where(x => x.FACULTY_ID == faculty_id && x.DEPARTMENT_ID == dept_id).ToList(), "ID", "PROGRAM_NAME", programe_id);

            ViewData["program_list"] = program_list;

            var semester_list = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");

            ViewData["semester_list"] = semester_list;

            // Ordering is on the string Value, so year names of equal length sort newest first;
            // the result is a sorted item sequence rather than a SelectList.
            var exam_year = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME").OrderByDescending(x => x.Value);
            ViewData["exam_year"] = exam_year;

            return View();
        }

        public JsonResult get_result()
        {
            // Request reads form or query fields by name; a missing field converts to 0 and
            // matches no rows.
            var faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            var dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            var programe_id = Convert.ToInt32(Request["PROGRAM_ID"]);
            var semester_id = Convert.ToInt32(Request["SEMESTER_ID"]);
            var exam_year = Convert.ToInt32(Request["YEAR"]);

            // Grouping by STUDENT_ID with MIN keeps one row per student, using the smallest
            // semester-student id as that student's key for the queries below.
            var list = db.Database.SqlQuery<TabulationsheetModel>(" SELECT MIN(T1.SEMESTER_STUDENT_ID) AS ID,T2.STUDENT_ID FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T1.SEMESTER_STUDENT_ID = T2.ID WHERE T1.SEMESTER_ID=" + semester_id + " AND T1.YEAR=" + exam_year + " AND T1.PROGRAM_ID=" + programe_id + " GROUP BY T2.STUDENT_ID ORDER BY T2.STUDENT_ID ASC").ToList();

            var result_list = new ArrayList();

            foreach (var item in list)
            {
                var semester_student_id = item.ID;

                // PS is earned credit times grade point, for example 3 credits at 3.5 give 10.5;
                // rows follow the course ORDER_BY column, and course filters use the master
                // course's faculty, department and program.
                List<TabulationsheetModel> query = db.Database.SqlQuery<TabulationsheetModel>(" SELECT T2.COURSE_TYPE,T2.COURSE_CREDIT,T1.COURSE_CODE,T1.INTERNAL_MARKS,T1.FIRST_EXAMINER_MARKS,T1.SECOND_EXAMINER_MARKS,T1.THIRD_EXAMINER_MARKS,T1.TOTAL_MARKS,T1.GRADE_POINT,T1.LETTER_GRADE,T1.CREDIT_EARNED,(T1.CREDIT_EARNED*T1.GRADE_POINT) AS PS,T1.AVG_MARKS,T2.COURSE_TYPE FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE WHERE T1.SEMESTER_STUDENT_ID=" + semester_student_id + " AND T2.FACULTY_ID = '" + faculty_id + "' AND T2.DEPARTMENT_ID = '" + dept_id + "' AND T2.PROGRAM_ID = '" + programe_id + "' AND T1.YEAR='" + exam_year + "' ORDER BY T2.ORDER_BY ASC ").ToList();

                // TPS sums PS over all the student's rows for this program and year, without the
                // faculty and department filter used above; AVG_POINT is an unweighted mean, for
                // example 4.0, 3.0 and 3.25 give 3.42.
                var summery = db.Database.SqlQuery<Tabulationsummery>(" SELECT SUM(T1.CREDIT_EARNED*T1.GRADE_POINT) AS TPS,ROUND(AVG(T1.GRADE_POINT), 2) AS AVG_POINT FROM ACA_SEMESTER_STD_COURSE T1 WHERE T1.SEMESTER_STUDENT_ID=" + semester_student_id + " AND T1.PROGRAM_ID = '" + programe_id + "' AND T1.YEAR='" + exam_year + "' ").FirstOrDefault();

                var point = summery.AVG_POINT;

                // The single argument fills both {0} placeholders as a query parameter, and the
                // first grade-sheet range containing the average supplies the letter.
                var lg = db.Database.SqlQuery<Tabulationsummery>("SELECT T2.LETTER_GRADE AS GPL FROM GRADE_SHEET_DETAIL T2 WHERE {0}>=T2.MINIMUM_GRADE AND {0}<= T2.MAXIMUM_GRADE", point).FirstOrDefault();

                // Stays null when no range contains the average.
                var gp_letter = lg?.GPL;

                // One entry per student, kept in STUDENT_ID order from the first query.
                var result = new { Student_id = item.STUDENT_ID, First = query, Second = summery, Third = gp_letter };

                result_list.Add(result);
            }
            // Column headers come from master courses for the selection, sorted in memory by
            // COURSE_CODE, whereas each student's rows follow ORDER_BY.
            var course = db.Database.SqlQuery<TabulationsheetModel>(" SELECT T1.ID,T1.COURSE_CODE,T1.COURSE_NAME,T1.COURSE_CREDIT,T1.COURSE_TYPE FROM MASTER_COURSE T1 WHERE T1.FACULTY_ID=" + faculty_id + " AND T1.DEPARTMENT_ID=" + dept_id + " AND T1.PROGRAM_ID=" + programe_id + " AND T1.SEMESTER_ID=" + semester_id + " AND T1.YEAR=" + exam_year).ToList().OrderBy(x => x.COURSE_CODE).ToList();

            // With no committee row an empty entity stands in, so the name lookups below find a
            // person only if an employee matches its default ids.
            var exam_committee = db.ACA_EXAM_COMMITTEE.Where(x => x.PROGRAM_ID == programe_id && x.SEMESTER_ID == semester_id && x.YEAR == exam_year).FirstOrDefault() ?? new ACA_EXAM_COMMITTEE();

            var c = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.COMMITTEE_HEAD).FirstOrDefault();
            var m1 = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.MEMBER1).FirstOrDefault();
            var m2 = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.MEMBER2).FirstOrDefault();
            var m3 = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.MEMBER3).FirstOrDefault();


            var committee_head = c?.EMPLOYEE_NAME;
            var member1 = m1?.EMPLOYEE_NAME;
            var member2 = m2?.EMPLOYEE_NAME;
            var member3 = m3?.EMPLOYEE_NAME;

            // committe1 carries the head's name and committee2 to committee4 carry members one to
            // three.
            var result1 = new { course_list = course, result_list, committe1 = committee_head, committee2 = member1, committee3 = member2, committee4 = member3 };

            // AllowGet lets the page fetch this data with a GET request.
            JsonResult json = Json(result1, JsonRequestBehavior.AllowGet);
            return json;
        }

        public ActionResult ExportPdf()
        {
            // Values are read by position, so the query string must list faculty, department,
            // program, semester and year in that order, as Viewer builds it.
            var faculty_id = Convert.ToInt32(Request.QueryString[0]);
            var dept_id = Convert.ToInt32(Request.QueryString[1]);
            var programe_id = Convert.ToInt32(Request.QueryString[2]);
            var semester_id = Convert.ToInt32(Request.QueryString[3]);
            var exam_year = Convert.ToInt32(Request.QueryString[4]);


            // Same student query as get_result, so the PDF and the page list the same students in
            // the same order.
            var list = db.Database.SqlQuery<TabulationsheetModel>(" SELECT MIN(T1.SEMESTER_STUDENT_ID) AS ID,T2.STUDENT_ID FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T1.SEMESTER_STUDENT_ID = T2.ID WHERE T1.SEMESTER_ID=" + semester_id + " AND T1.YEAR=" + exam_year + " AND T1.PROGRAM_ID=" + programe_id + " GROUP BY T2.STUDENT_ID ORDER BY T2.STUDENT_ID ASC").ToList();

            var result_list = new ArrayList();
            var summery_list = new ArrayList();
            var lg_list = new ArrayList();

            foreach (var item in list)
            {
                var semester_student_id = item.ID;

                List<TabulationsheetModel> query = db.Database.SqlQuery<TabulationsheetModel>(" SELECT T2.COURSE_TYPE,T2.COURSE_CREDIT,T1.COURSE_CODE,T1.INTERNAL_MARKS,T1.FIRST_EXAMINER_MARKS,T1.SECOND_EXAMINER_MARKS,T1.THIRD_EXAMINER_MARKS,T1.TOTAL_MARKS,T1.GRADE_POINT,T1.LETTER_GRADE,T1.CREDIT_EARNED,(T1.CREDIT_EARNED*T1.GRADE_POINT) AS PS,T1.AVG_MARKS,T2.COURSE_TYPE FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE WHERE T1.SEMESTER_STUDENT_ID=" + semester_student_id + " AND T2.FACULTY_ID = '" + faculty_id + "' AND T2.DEPARTMENT_ID = '" + dept_id + "' AND T2.PROGRAM_ID = '" + programe_id + "' AND T1.YEAR='" + exam_year + "' ORDER BY T2.ORDER_BY ASC ").ToList();

                var summery = db.Database.SqlQuery<Tabulationsummery>(" SELECT SUM(T1.CREDIT_EARNED*T1.GRADE_POINT) AS TPS,ROUND(AVG(T1.GRADE_POINT), 2) AS AVG_POINT FROM ACA_SEMESTER_STD_COURSE T1 WHERE T1.SEMESTER_STUDENT_ID=" + semester_student_id + " AND T1.PROGRAM_ID = '" + programe_id + "' AND T1.YEAR='" + exam_year + "' ").FirstOrDefault();

                var point = summery.AVG_POINT;

                var lg = db.Database.SqlQuery<Tabulationsummery>("SELECT T2.LETTER_GRADE AS GPL FROM GRADE_SHEET_DETAIL T2 WHERE {0}>=T2.MINIMUM_GRADE AND {0}<= T2.MAXIMUM_GRADE", point).FirstOrDefault();

                var letter = lg?.GPL;

                // The three lists stay parallel: index i in each belongs to student i of list.
                result_list.Add(query);
                summery_list.Add(summery);
                lg_list.Add(letter);
            }
            var course = db.Database.SqlQuery<TabulationsheetModel>(" SELECT T1.ID,T1.COURSE_CODE,T1.COURSE_NAME,T1.COURSE_CREDIT,T1.COURSE_TYPE FROM MASTER_COURSE T1 WHERE T1.FACULTY_ID=" + faculty_id + " AND T1.DEPARTMENT_ID=" + dept_id + " AND T1.PROGRAM_ID=" + programe_id + " AND T1.SEMESTER_ID=" + semester_id + " AND T1.YEAR=" + exam_year).ToList().OrderBy(x => x.COURSE_CODE).ToList();

            ViewBag.course_list = course;
            ViewBag.result_list = result_list;
            ViewBag.summery_list = summery_list;
            ViewBag.lg_list = lg_list;

            var stabulation = new TBSViewModel();
            // The view model receives the student list.
            stabulation.TabulationsheetModel = list;

            // Header and footer are absolute http URLs to partial actions that the PDF renderer
            // loads separately; level_id is passed as 0.
            var customSwitches = string.Format("--header-html  \"{0}\" --header-spacing \"0\" --footer-html \"{1}\" --title \"Tabulation Sheet\" --footer-spacing \"20\" --footer-font-size \"10\" --header-font-size \"10\" ", Url.Action("TabulationHeader", "ReportPartial", new { program_id = programe_id, semester_id, exam_year, level_id = 0 }, "http"), Url.Action("ExamCommittee", "ReportPartial", new { program_id = programe_id, semester_id, exam_year }, "http"));

            // Rotativa's Margins take top, right, bottom and left in that order, giving a wide top
            // margin for the header.
            var r1 = new Rotativa.PartialViewAsPdf("StabulationPdf", stabulation)
            {
                PageOrientation = Orientation.Landscape,
                PageSize = Rotativa.Options.Size.Legal,
                PageMargins = new Rotativa.Options.Margins(50, 12, 35, 13),
                CustomSwitches = customSwitches,
                FileName = "tabulation_sheet.pdf"
            };

            return r1;
        }

        /// <summary>
        /// Feeds the department choice after a faculty is picked; an absent FACULTY_ID becomes 0.
        /// </summary>
        public JsonResult get_dept()
        {
            var faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            var dept_list = db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList();
            JsonResult json = Json(dept_list, JsonRequestBehavior.AllowGet);
            return json;
        }

        /// <summary>
        /// Returns programs matching both the chosen faculty and department.
        /// </summary>
        public JsonResult get_programme()
        {
            var faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            var dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            var program_list = db.MASTER_ACADEMIC_PROGRAM.Where(x => x.FACULTY_ID == faculty_id && x.DEPARTMENT_ID == dept_id).ToList();
            JsonResult json = Json(program_list, JsonRequestBehavior.AllowGet);
            return json;
        }

        public ActionResult Viewer(int? id)
        {
            var url = Request.RawUrl;

            // Same positional reads as ExportPdf, so callers must keep the parameter order.
            var faculty_id = Convert.ToInt32(Request.QueryString[0]);
            var dept_id = Convert.ToInt32(Request.QueryString[1]);
            var programe_id = Convert.ToInt32(Request.QueryString[2]);
            var semester_id = Convert.ToInt32(Request.QueryString[3]);
            var exam_year = Convert.ToInt32(Request.QueryString[4]);

            // Authority holds the host plus any non-default port.
            var strCurentUrl = System.Web.HttpContext.Current.Request.Url.Authority;//to get actual URL 

            // The scheme is fixed to http and the parameters are written in the order ExportPdf
            // reads them by position.
            var filePath = "http://"
                          + strCurentUrl
                          + "/TabulationSheet/ExportPdf?FACULTY_ID=" + faculty_id + "&DEPARTMENT_ID=" + dept_id + "&PROGRAM_ID=" + programe_id + "&SEMESTER_ID=" + semester_id + "&YEAR=" + exam_year;

            // The view receives the PDF address and its title through ViewBag.
            ViewBag.filePath = filePath;
            ViewBag.title = "Tabulation Sheet";

            return View();
        }
    }
}
