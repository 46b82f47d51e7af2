/*
 * Serves a yearly tabulation report. Index fills the faculty, department, program, level and year
 * dropdowns, and get_dept and get_programme refill the department and program lists when the
 * selection changes. get_result turns a level into a pair of semesters and runs raw SQL for each
 * student who has course rows in either semester. Each student gets two semester course lists, two
 * summaries and a combined year grade point with its letter grade. The course headers and exam
 * committee names are added once for the whole report, and everything goes back as one JSON
 * object.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using IUMS.Entities;
using System.Data.Entity.Validation;
using System.Data.Entity;
using IUMS.Filter;
using DRAVATRO.Models.Reports;
using DRAVATRO.Areas.ControllerSection.Models;

namespace DRAVATRO.Controllers.Reports
{
    [UserAuthenticationFilter]
    public class YearlyTabulationController : Controller
    {
        /// <summary>
        /// One context per controller instance is shared by every action below, so all queries in a
        /// request go through the same context.
        /// </summary>
        IUMS.Entities.Entities db = new IUMS.Entities.Entities();

        /// <summary>
        /// Builds the dropdowns with the session's faculty, department and program preselected. The
        /// faculty list is filtered to the session faculty only, so it holds at most that one
        /// entry.
        /// </summary>
        public ActionResult Index()
        {
            // Convert.ToInt32 turns a missing session value into 0, which preselects nothing. A
            // missing username makes ToString throw.
            int prog_id = Convert.ToInt32(Session["program_id"]);

            var faculty_id = Convert.ToInt32(Session["faculty_id"]);
            var dept_id = Convert.ToInt32(Session["dept_id"]);
            var username = Session["username"].ToString();
            var faculti = db.MASTER_FACULTY.ToList().Where(x => x.ID == faculty_id);
            SelectList facult_list = new SelectList(faculti, "ID", "FACULTY_NAME",faculty_id);
            ViewData["faculty_list"] = facult_list;
            var dt = new SelectList(db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList(), "ID", "DEPARTMENT_NAME",dept_id);
            ViewData["dept_list"] = dt;
            var progrm = new SelectList(db.MASTER_ACADEMIC_PROGRAM.Where(x => x.FACULTY_ID == faculty_id && x.DEPARTMENT_ID == dept_id).ToList(), "ID", "PROGRAM_NAME",prog_id);
            ViewData["program_list"] = progrm;
            var lvl = new SelectList(db.MASTER_LEVEL.ToList(), "ID", "LEVEL_NAME");
            // Levels are sorted by their display text, not by ID.
            var level = lvl.OrderBy(x => x.Text);
            ViewData["acyear_list"] = level;
            var exm_year = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME");
            // Years are sorted descending by the string value, so the list order is text order.
            var exm_yr = exm_year.OrderByDescending(x => x.Value);
            ViewData["exam_year"] = exm_yr;
            return View();
        }
        /// <summary>
        /// Reads the filter values from the request and returns the whole tabulation for one
        /// program, level and year.
        /// </summary>
        public JsonResult get_result()
        {
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            int dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            int programe_id = Convert.ToInt32(Request["PROGRAM_ID"]);
            int level_id = Convert.ToInt32(Request["LEVEL_ID"]);
            int exam_year = Convert.ToInt32(Request["YEAR"]);

            int  type11= 0;
            int type21 = 0;
            // Each level maps to two consecutive semesters, e.g. level 3 gives semesters 5 and 6.
            // Any other level leaves both at 0, which then matches only semester ID 0.
            if (level_id == 1)
            {
                type11 = 1;
                type21 = 2;
            }
            else if(level_id == 2)
            {
                type11 = 3;
                type21 = 4;
            }
            else if (level_id == 3)
            {
                type11 = 5;
                type21 = 6;
            }
            else if (level_id == 4)
            {
                type11 = 7;
                type21 = 8;
            }
            // Returns one row per student with course rows in either semester of that year and
            // program, ordered by student ID. ID holds the smallest semester-student ID in the
            // group.
            var lst1 = db.Database.SqlQuery<TabulationsheetModel>(" SELECT MIN(T1.SEMESTER_STUDENT_ID) AS ID,T2.STUDENT_ID FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T1.SEMESTER_STUDENT_ID = T2.ID WHERE T1.YEAR=" + exam_year + " AND T1.PROGRAM_ID=" + programe_id + " AND T1.SEMESTER_ID IN (" + type11 + "," + type21 + ") GROUP BY T2.STUDENT_ID ORDER BY T2.STUDENT_ID ASC").ToList();
            ArrayList In_pgm_Data = new ArrayList();
            string remarks = "";
            string remarks_grade = "";
            foreach (var Itm in lst1)
            {
                // The remarks are reset for each student so a student with no matching grade band
                // does not inherit the previous student's values.
                remarks = "";
                remarks_grade = "";
                var split = Itm.ID;
                // Lists the first-semester courses in the course ORDER_BY sequence. PS is credit
                // earned times grade point.
                var lstCoursGRd11 = db.Database.SqlQuery<TabulationsheetModel>(" SELECT T1.COURSE_CODE,T1.INTERNAL_MARKS,T1.FIRST_EXAMINER_MARKS,T1.SECOND_EXAMINER_MARKS,T1.THIRD_EXAMINER_MARKS,T1.TOTAL_MARKS,T1.GRADE_POINT,T1.LETTER_GRADE,T1.CREDIT_EARNED,(T1.CREDIT_EARNED*T1.GRADE_POINT) AS PS,T1.AVG_MARKS FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE INNER JOIN ACA_SEMESTER_OFFER_STD T3 ON T3.ID=T1.SEMESTER_STUDENT_ID WHERE T3.STUDENT_ID=" + Itm.STUDENT_ID + " AND T1.YEAR='" + exam_year + "' AND T1.SEMESTER_ID=" + type11 + " ORDER BY T2.ORDER_BY ASC ").ToList();
                // Works out TPS as the rounded sum of credit times grade point, AVG_POINT as the
                // average grade point to two decimals, and EC as the sum of credits. CASE turns
                // the NULLs from a student with no rows into 0, so the aggregate row and its
                // fields are always present.
                var query1 = db.Database.SqlQuery<Tabulationsummery>(" SELECT CASE WHEN ROUND(SUM(T1.CREDIT_EARNED*T1.GRADE_POINT)) IS NULL THEN 0 ELSE ROUND(SUM(T1.CREDIT_EARNED*T1.GRADE_POINT)) END TPS,CASE WHEN ROUND(AVG(T1.GRADE_POINT), 2) IS NULL THEN 0 ELSE ROUND(AVG(T1.GRADE_POINT), 2) END AVG_POINT,CASE WHEN SUM(T1.CREDIT_EARNED) IS NULL THEN 0 ELSE SUM(T1.CREDIT_EARNED) END EC FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T2.ID=T1.SEMESTER_STUDENT_ID WHERE T2.STUDENT_ID=" + Itm.STUDENT_ID + " AND T1.YEAR='" + exam_year + "'  AND T2.SEMESTER_ID=" + type11).FirstOrDefault();
                var avgGrade11 = query1.AVG_POINT;
                var avgTPS11 = query1.TPS;
                var avgEC11 = query1.EC;

                // Finds the letter grade whose band holds the semester average. The
                // null-conditional below leaves the letter null when no band matches.
                var sstuds1 = db.Database.SqlQuery<Tabulationsummery>("SELECT T2.LETTER_GRADE AS GPL FROM GRADE_SHEET_DETAIL T2 WHERE {0}>=T2.MINIMUM_GRADE AND {0}<= T2.MAXIMUM_GRADE", avgGrade11).FirstOrDefault();
                var gpLetter1 = sstuds1?.GPL;
                // Grouping by course code folds repeated rows for one course into a single row:
                // marks, points and credits take their minimum and the letter grade its maximum.
                var lstCoursGRd21 = db.Database.SqlQuery<TabulationsheetModel>(" SELECT T1.COURSE_CODE,MIN(T1.INTERNAL_MARKS) AS INTERNAL_MARKS,MIN(T1.FIRST_EXAMINER_MARKS) AS FIRST_EXAMINER_MARKS,MIN(T1.SECOND_EXAMINER_MARKS) AS SECOND_EXAMINER_MARKS,MIN(T1.THIRD_EXAMINER_MARKS) AS THIRD_EXAMINER_MARKS,MIN(T1.TOTAL_MARKS) AS TOTAL_MARKS,MIN(T1.GRADE_POINT) AS GRADE_POINT,MAX(T1.LETTER_GRADE) AS LETTER_GRADE,MIN(T1.CREDIT_EARNED) AS CREDIT_EARNED,MIN(T1.CREDIT_EARNED*T1.GRADE_POINT) AS PS,MIN(T1.AVG_MARKS) AS AVG_MARKS FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE INNER JOIN ACA_SEMESTER_OFFER_STD T3 ON T3.ID=T1.SEMESTER_STUDENT_ID WHERE T3.STUDENT_ID=" + Itm.STUDENT_ID + " AND T1.YEAR='" + exam_year + "' AND T1.SEMESTER_ID=" + type21 + " GROUP BY T1.COURSE_CODE,T2.ORDER_BY ORDER BY T2.ORDER_BY ASC ").ToList();
                var query2 = db.Database.SqlQuery<Tabulationsummery>(" SELECT CASE WHEN ROUND(SUM(T1.CREDIT_EARNED*T1.GRADE_POINT)) IS NULL THEN 0 ELSE ROUND(SUM(T1.CREDIT_EARNED*T1.GRADE_POINT)) END TPS,CASE WHEN ROUND(AVG(T1.GRADE_POINT), 2) IS NULL THEN 0 ELSE ROUND(AVG(T1.GRADE_POINT), 2) END AVG_POINT,CASE WHEN SUM(T1.CREDIT_EARNED) IS NULL THEN 0 ELSE SUM(T1.CREDIT_EARNED) END EC FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T2.ID=T1.SEMESTER_STUDENT_ID WHERE T2.STUDENT_ID=" + Itm.STUDENT_ID + " AND T1.YEAR='" + exam_year + "'  AND T2.SEMESTER_ID=" + type21).FirstOrDefault();
                var avgGrade22 = query2.AVG_POINT;
                var avgTPS22 = query2.TPS;
                var avgEC22 = query2.EC;

                var sstuds2 = db.Database.SqlQuery<Tabulationsummery>("SELECT T2.LETTER_GRADE AS GPL FROM GRADE_SHEET_DETAIL T2 WHERE {0}>=T2.MINIMUM_GRADE AND {0}<= T2.MAXIMUM_GRADE", avgGrade22).FirstOrDefault();
                var gpLetter2 = sstuds2?.GPL;

                // Both the points and the credits are halved, so the year figure is in effect
                // total points over total credits. For example, TPS 60 and 72 with EC 20 and 20
                // gives 66 / 20 = 3.3, written as "3.30".
                var avgGrade = (avgTPS11 + avgTPS22) / 2;
                var avgEC = (avgEC11 + avgEC22) / 2;
                // Zero credits across both semesters would divide by zero, so the figure becomes 0
                // and is later written as "0.00".
                var avgYear = avgEC == 0 ? 0 : avgGrade / avgEC;
                // The invariant culture keeps a dot as the decimal separator. The text is written
                // straight into the SQL below, and a comma separator would break the comparison.
                var avgyr = avgYear.ToString("F", System.Globalization.CultureInfo.InvariantCulture);
                var gradeyr = db.Database.SqlQuery<Tabulationsummery>("SELECT T2.LETTER_GRADE AS GPL,T2.REMARKS FROM GRADE_SHEET_DETAIL T2 WHERE " + avgyr + ">=T2.MINIMUM_GRADE AND " + avgyr + "<= T2.MAXIMUM_GRADE").FirstOrDefault();
                // When no band matches, the grade and remarks stay empty strings.
                if (gradeyr != null)
                {
                    remarks_grade = gradeyr.GPL;
                    remarks = gradeyr.REMARKS;

                }
                // The property names are what the client reads. Note that "remarks" carries the
                // year letter grade and "remarks1" carries the band's remarks text.
                var tabulationModel = new
                {
                    ID = Itm.STUDENT_ID,
                    lst21 = lstCoursGRd11,
                    lst22 = lstCoursGRd21,
                    Tabulationsumery11 = query1,
                    Tabulationsumery2 = query2,
                    gpLetter11 = gpLetter1,
                    gpLetter2 = gpLetter2,
                    remarks= remarks_grade,
                    yrfgpLetter12=avgyr,
                    remarks1= remarks
                };
                In_pgm_Data.Add(tabulationModel);
            }
            // The column headers for each semester come from MASTER_COURSE filtered by every
            // selection, in the same ORDER_BY sequence as the student course lists.
            var lstCoursHed1 = db.Database.SqlQuery<TabulationsheetModel>(" SELECT T1.ID,T1.COURSE_CODE,T1.COURSE_NAME,T1.COURSE_CREDIT,T1.COURSE_TYPE FROM MASTER_COURSE T1 WHERE T1.FACULTY_ID=" + faculty_id + " AND T1.DEPARTMENT_ID=" + dept_id + " AND T1.PROGRAM_ID=" + programe_id + " AND T1.LEVEL_ID=" + level_id + " AND T1.SEMESTER_ID="+type11+" AND T1.YEAR=" + exam_year + " ORDER BY T1.ORDER_BY ASC ").ToList();
            var lstCoursHed2 = db.Database.SqlQuery<TabulationsheetModel>(" SELECT T1.ID,T1.COURSE_CODE,T1.COURSE_NAME,T1.COURSE_CREDIT,T1.COURSE_TYPE FROM MASTER_COURSE T1 WHERE T1.FACULTY_ID=" + faculty_id + " AND T1.DEPARTMENT_ID=" + dept_id + " AND T1.PROGRAM_ID=" + programe_id + " AND T1.LEVEL_ID=" + level_id + " AND T1.SEMESTER_ID="+type21+" AND T1.YEAR=" + exam_year + " ORDER BY T1.ORDER_BY ASC").ToList();
            // Falls back to an empty committee so the member lookups below run without a null
            // check. They then find no employee, and every name is null.
            var exam_committee = db.ACA_EXAM_COMMITTEE.Where(x => x.PROGRAM_ID == programe_id && x.YEAR == exam_year).FirstOrDefault() ?? new ACA_EXAM_COMMITTEE();
            var emply = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.COMMITTEE_HEAD).FirstOrDefault();
            var emply1 = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.MEMBER1).FirstOrDefault();
            var emply2 = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.MEMBER2).FirstOrDefault();
            var emply3 = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.MEMBER3).FirstOrDefault();
            var emp = emply?.EMPLOYEE_NAME;
            var emp1 = emply1?.EMPLOYEE_NAME;
            var emp2 = emply2?.EMPLOYEE_NAME;
            var emp3 = emply3?.EMPLOYEE_NAME;
            var pr = new
            {
                result = lstCoursHed1,
                result1 = lstCoursHed2,
                result12 = In_pgm_Data,
                exr_name = emp,
                Mexr_name = emp1,
                Mexr_name1 = emp2,
                ExHou_name = emp3
            };
            // AllowGet is needed because the action is called with GET, and MVC otherwise refuses
            // to return JSON to a GET request.
            return Json(pr, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns every department of the chosen faculty to refill the department dropdown.
        /// </summary>
        public JsonResult get_dept()
        {
            var faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            var dept = db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList();
            return Json(dept, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the programs that match both the faculty and the department, the same filter
        /// Index uses for its program list.
        /// </summary>
        public JsonResult get_programme()
        {
            var faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            var dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            var programe = db.MASTER_ACADEMIC_PROGRAM.Where(x => x.FACULTY_ID == faculty_id && x.DEPARTMENT_ID == dept_id).ToList();
            return Json(programe, JsonRequestBehavior.AllowGet);
        }
    }
}
