/*
 * Serves a summary-of-results report for one program. Two pages fill drop-down lists from the
 * session's faculty, department and program, and the browser then calls the JSON actions to
 * cascade departments and programs and to fetch per-student GPA rows with the exam committee
 * names. ExportPdf runs a similar query and renders it as a PDF, reading its filters by
 * query-string position, so callers must send them in the order faculty, department, program,
 * semester, year, level. Viewer builds such a URL in that order. Every action reads through the
 * one Entities context that is created with each controller instance.
 */
using IUMS.Entities;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using IUMS.Manager;
using System.Data.Entity;
using DRAVATRO.Areas.ControllerSection.Models;
using System.Data.Entity.Infrastructure;
using IUMS.Filter;
using System.Data;
using DRAVATRO.Models.Reports;

namespace DRAVATRO.Controllers.Reports
{
    [UserAuthenticationFilter]
    public class SummeryResultController : Controller
    {
        //
        // GET: /SummeryResult/

        Entities db = new Entities();
        /// <summary>
        /// Prepares the semester-based report form. Faculty is limited to the session's faculty and
        /// preselected, and the department and program lists are narrowed by the session ids. A
        /// missing id in Session becomes 0 through Convert.ToInt32(null), while a missing username
        /// throws a NullReferenceException.
        /// </summary>
        public ActionResult Index()
        {
            int program_id = Convert.ToInt32(Session["program_id"]);
            int faculty_id = Convert.ToInt32(Session["faculty_id"]);
            int dept_id = Convert.ToInt32(Session["dept_id"]);
            string username = Session["username"].ToString();
            // The whole faculty table is loaded before filtering, so the filter runs in memory
            // rather than in SQL.
            var faculty_list = new SelectList(db.MASTER_FACULTY.ToList().Where(x => x.ID == faculty_id), "ID", "FACULTY_NAME", faculty_id);
            ViewData["faculty_list"] = faculty_list;
            var dept_list = new SelectList(db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList(), "ID", "DEPARTMENT_NAME", dept_id);
            ViewData["dept_list"] = dept_list;
            var program_list = new SelectList(db.MASTER_ACADEMIC_PROGRAM.Where(x => x.FACULTY_ID == faculty_id && x.DEPARTMENT_ID == dept_id).ToList(), "ID", "PROGRAM_NAME", program_id);
            ViewData["program_list"] = program_list;
            var semester_list = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");
            ViewData["semester_list"] = semester_list;
            var exam_year = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME");
            // Sorting compares the string Value, so years with the same number of digits come out
            // newest first, for example "2024" before "2023".
            ViewData["exam_year"] = exam_year.OrderByDescending(x => x.Value);
            return View();
        }

        /////////////////////////// Year Wise Summery ////////////////////////////
        public ActionResult YearlySummery()
        {
            // Same setup as Index, except that levels replace semesters, which matches the
            // optional LEVEL_ID filter ExportPdf accepts.
            int program_id = Convert.ToInt32(Session["program_id"]);
            int faculty_id = Convert.ToInt32(Session["faculty_id"]);
            int dept_id = Convert.ToInt32(Session["dept_id"]);
            string username = Session["username"].ToString();
            var faculty_list = new SelectList(db.MASTER_FACULTY.ToList().Where(x => x.ID == faculty_id), "ID", "FACULTY_NAME", faculty_id);
            ViewData["faculty_list"] = faculty_list;
            var dept_list = new SelectList(db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList(), "ID", "DEPARTMENT_NAME", dept_id);
            ViewData["dept_list"] = dept_list;
            var program_list = new SelectList(db.MASTER_ACADEMIC_PROGRAM.Where(x => x.FACULTY_ID == faculty_id && x.DEPARTMENT_ID == dept_id).ToList(), "ID", "PROGRAM_NAME", program_id);
            ViewData["program_list"] = program_list;
            var level_list = new SelectList(db.MASTER_LEVEL.ToList(), "ID", "LEVEL_NAME");
            ViewData["level_list"] = level_list;
            var exam_year = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME");
            ViewData["exam_year"] = exam_year.OrderByDescending(x => x.Value);
            return View();
        }

        public JsonResult get_result()
        {
            // Absent or empty form values become 0, so the query then matches rows with id 0 and
            // usually returns an empty list.
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            int dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            int programe_id = Convert.ToInt32(Request["PROGRAM_ID"]);
            int semester_id = Convert.ToInt32(Request["SEMESTER_ID"]);
            int exam_year = Convert.ToInt32(Request["YEAR"]);
            // GPA is aliased to AVG_POINT so the columns map onto the Tabulationsummery properties
            // by name.
            var result = db.Database.SqlQuery<Tabulationsummery>(" SELECT T1.STUDENT_ID,T1.GPA AS AVG_POINT,T1.GPL,T1.REMARKS FROM SEMESTER_STD_GRADE_INFO T1"
                            +" WHERE T1.SEMESTER_ID="+semester_id+" AND T1.YEAR="+exam_year+" AND T1.PROGRAM_ID="+programe_id+" ORDER BY T1.STUDENT_ID ASC").ToList();
            // When no committee matches, an empty committee object is used, so the lookups below
            // still run and simply find no employee.
            var exam_committee = db.ACA_EXAM_COMMITTEE.Where(x => x.PROGRAM_ID == programe_id && x.SEMESTER_ID == semester_id && x.YEAR == exam_year).FirstOrDefault() ?? new ACA_EXAM_COMMITTEE();
            // The null-conditional operator makes each name null when no employee row matches, and
            // those nulls are serialized as-is.
            var chairman = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.COMMITTEE_HEAD).FirstOrDefault()?.EMPLOYEE_NAME;
            var member1 = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.MEMBER1).FirstOrDefault()?.EMPLOYEE_NAME;
            var member2 = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.MEMBER2).FirstOrDefault()?.EMPLOYEE_NAME;
            var member3 = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.MEMBER3).FirstOrDefault()?.EMPLOYEE_NAME;
            var response = new
            {
                result = result,
                chairman = chairman,
                member1 = member1,
                member2 = member2,
                member3 = member3
            };
            // AllowGet is required because MVC refuses to return JSON to a GET request otherwise.
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Feeds the department drop-down when the faculty changes.
        /// </summary>
        public JsonResult get_dept()
        {
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            var result = db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList();
            return Json(result, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Feeds the program drop-down once both a faculty and a department are known.
        /// </summary>
        public JsonResult get_programme()
        {
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            int dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            var result = db.MASTER_ACADEMIC_PROGRAM.Where(x => x.FACULTY_ID == faculty_id && x.DEPARTMENT_ID == dept_id).ToList();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public ActionResult ExportPdf(string FACULTY_ID, string DEPARTMENT_ID, string PROGRAM_ID, string SEMESTER_ID, string YEAR, string LEVEL_ID)
        {
            int semester_id = 0;
            int level_id = 0;
            string cond = "";
            // Values are read by index, so the method's named parameters are ignored and the order
            // of the query string decides the meaning.
            int faculty_id = Convert.ToInt32(Request.QueryString[0]);
            int dept_id = Convert.ToInt32(Request.QueryString[1]);
            int programe_id = Convert.ToInt32(Request.QueryString[2]);
            // A blank semester leaves semester_id at 0 and adds no semester condition, so all
            // semesters of the year are included.
            if (Request.QueryString[3] != "")
            {
                semester_id = Convert.ToInt32(Request.QueryString[3]);
                cond = " AND T1.SEMESTER_ID = "+ semester_id;
            }
            int exam_year = Convert.ToInt32(Request.QueryString[4]);
            if (Request.QueryString[5] != "")
            {
                level_id = Convert.ToInt32(Request.QueryString[5]);
                // cond is assigned here, not appended, so when both semester and level are given,
                // only the level condition reaches the query.
                cond = " AND T1.LEVEL_ID = " + level_id;
            }
            
            var result = db.Database.SqlQuery<Tabulationsummery>(" SELECT T1.STUDENT_ID,T1.GPA AS AVG_POINT,T1.GPL,T1.REMARKS FROM SEMESTER_STD_GRADE_INFO T1"
                            + " WHERE T1.YEAR=" + exam_year + " AND T1.PROGRAM_ID=" + programe_id + cond + " ORDER BY T1.STUDENT_ID ASC").ToList();
            TBSViewModel sub = new TBSViewModel();
            sub.Tabulationsummery = result;
            // wkhtmltopdf, which Rotativa drives, loads the header and footer pages as separate
            // requests, so their URLs are built as absolute http links carrying the same filters.
            // SEMESTER_ID is 0 when no semester was chosen.
            var switches = string.Format("--header-html  \"{0}\" --header-spacing \"0\" --footer-html \"{1}\" --title \"Summery Result\" " +
                        "--footer-spacing \"20\" --footer-font-size \"10\" --header-font-size \"10\" ",
            Url.Action("TabulationHeader", "ReportPartial", new
            {
                PROGRAM_ID = programe_id,
                SEMESTER_ID = semester_id,
                exam_year = exam_year,
                LEVEL_ID=level_id
            }, "http"),
            Url.Action("ExamCommittee", "ReportPartial", new
            {
                PROGRAM_ID = programe_id,
                SEMESTER_ID = semester_id,
                exam_year = exam_year,
            }, "http"));
            var partialViewResult = new Rotativa.PartialViewAsPdf("ExportPdf", sub);
            partialViewResult.PageOrientation = Rotativa.Options.Orientation.Portrait;
            partialViewResult.PageSize = Rotativa.Options.Size.Legal;//Size A4, Letter, Legal, Folio
            // The 50 top and 35 bottom margins leave room for the header and footer pages, with
            // the footer 20 units from the body.
            partialViewResult.PageMargins = new Rotativa.Options.Margins(50, 12, 35, 13);//(Top,Right,Bottom,Left)
            partialViewResult.CustomSwitches = switches;
            partialViewResult.FileName = "summery_result.pdf";
            return partialViewResult;
        }

        public ActionResult Viewer(string filePath, string DEPARTMENT_ID, string PROGRAM_ID, string SEMESTER_ID, string YEAR, string LEVEL_ID)
        {
            // filePath must already hold a query string with FACULTY_ID first, because the
            // parameters are appended with "&". For example,
            // "/SummeryResult/ExportPdf?FACULTY_ID=3" becomes
            // "...?FACULTY_ID=3&DEPARTMENT_ID=5&PROGRAM_ID=...", which keeps the positional order
            // ExportPdf reads.
            filePath = filePath + "&DEPARTMENT_ID=" + DEPARTMENT_ID + "&PROGRAM_ID=" + PROGRAM_ID + "&SEMESTER_ID=" + SEMESTER_ID + "&YEAR=" + YEAR + "&LEVEL_ID=" + LEVEL_ID;
            ViewBag.filePath = filePath;
            ViewBag.title = "Summery Result";
            return View();
        }
    }
}
