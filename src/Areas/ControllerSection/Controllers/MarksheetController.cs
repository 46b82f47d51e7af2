/*
 * Serves a student marksheet screen. Index fills the dropdowns, small JSON actions feed cascading
 * selects and a student search, get_result and get_yearly_result return one semester's or a whole
 * level's course grades as JSON, and ExportPdf renders the same figures as a landscape A4 PDF that
 * Viewer points its page at. Every grade query picks, course by course, between regular and
 * supplementary columns. The term point is total points divided by earned credit, then matched
 * against GRADE_SHEET_DETAIL ranges to get a letter and remarks. The data actions share the one db
 * context field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using IUMS.Filter;
using DRAVATRO.Library;
using IUMS.Entities;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using Rotativa;
using DRAVATRO.Areas.ControllerSection.Models;

namespace DRAVATRO.Areas.ControllerSection.Controllers
{
    /// <summary>
    /// The filter attribute sits on the class, so it applies to every action below, including the
    /// JSON endpoints and the PDF export.
    /// </summary>
    [UserAuthenticationFilter]
    public class MarksheetController : Controller
    {
        /// <summary>
        /// One Entities context per controller instance, shared by every data action; nothing here
        /// disposes it.
        /// </summary>
        Entities db = new Entities();
        
        public ActionResult Index()
        {

            // Convert.ToInt32 turns a missing session value (null) into 0 rather than throwing.
            int program_id = Convert.ToInt32(Session["program_id"]);
            int faculty_id = Convert.ToInt32(Session["faculty_id"]);
            int dept_id = Convert.ToInt32(Session["dept_id"]);
            string username = Session["username"].ToString();

            var level = new SelectList(db.MASTER_LEVEL.ToList(), "ID", "LEVEL_NAME");
            // Ordering is on the SelectListItem Value, which is the ID as a string, so the order
            // is textual: "10" sorts before "2".
            ViewData["acyear_list"] = level.OrderBy(x => x.Value); ;

            var exam_acyr = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME");
            // Sorted descending on the year name text, so the list starts with the highest-sorting
            // name.
            ViewData["exam_year"] = exam_acyr.OrderByDescending(x => x.Value);

            var semester = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");
            ViewData["semester_list"] = semester.OrderBy(x => x.Value);
            return View();
        }

        /// <summary>
        /// Reads SEMESTER_ID, YEAR, STUDENT_ID and LEVEL_ID from the request. It returns a JSON
        /// array holding either nothing (student not found for that year and semester) or one
        /// object with the sheet, the totals, the letter, the remarks, the grade table and the
        /// student header.
        /// </summary>
        public JsonResult get_result()
        {
            string semesterid = Request["SEMESTER_ID"].ToString();

            int intsemesterid = 0;
            // An empty SEMESTER_ID leaves the semester at 0, which then goes into every query
            // below as SEMESTER_ID=0.
            if (semesterid != "") { intsemesterid = Convert.ToInt32(semesterid); }
            int yearid = Convert.ToInt32(Request["YEAR"]);
            string studentId = Request["STUDENT_ID"];
            int levelid = Convert.ToInt32(Request["LEVEL_ID"]);
           
            // The student id is sent as a query parameter, with null replaced by an empty string.
            // Year and semester are concatenated as integers. FirstOrDefault keeps the first
            // matching semester-offer row, whose ID becomes SEMESTER_STUDENT_ID.
            MarksheetStdInfo stdInfo = (db.Database.SqlQuery<MarksheetStdInfo>(" SELECT T1.REG_NO,T1.ROLL,T1.ID,T1.STUDENT_ID,T1.FULL_NAME,T2.ID AS SEMESTER_STUDENT_ID,T3.FACULTY_NAME,T4.DEPARTMENT_NAME,T5.PROGRAM_NAME,T6.APPLICANT_SESSION FROM ACADEMIC_STUDENT_PERSONAL T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T1.STUDENT_ID=T2.STUDENT_ID AND T1.PROGRAM_ID=T2.PROGRAM_ID INNER JOIN MASTER_FACULTY T3 ON T1.FACULTY_ID=T3.ID INNER JOIN MASTER_DEPARTMENT T4 ON T1.DEPARTMENT_ID=T4.ID INNER JOIN MASTER_ACADEMIC_PROGRAM T5 ON T1.PROGRAM_ID=T5.ID INNER JOIN MASTER_APPLICANT_SESSION T6 ON T1.SESSION_ID=T6.ID WHERE T2.YEAR=" + yearid + " AND T2.SEMESTER_ID=" + intsemesterid + " AND T1.STUDENT_ID={0}", studentId ?? "").FirstOrDefault());

            // Stays empty when the student is not found, so the client receives [] rather than
            // null.
            ArrayList returnData = new ArrayList();

            if (stdInfo != null)
            {
                string student_id = stdInfo.STUDENT_ID;
                int sstdid = stdInfo.SEMESTER_STUDENT_ID;

                // Only IS_FINAL=2 rows, in course ORDER_BY order. For each course, the regular
                // value is used when AVG_MARKS > SUPL_AVG_MARKS or when there is no supplementary
                // value; otherwise the supplementary one is used. Example: regular 55 and
                // supplementary 60 gives the supplementary marks, letter, point and credit. Equal
                // marks also pick supplementary, because > is false. Marks test TOTAL_MARKS_SUPL
                // for null, while the other columns test SUPL_AVG_MARKS.
                List<TabulationSheetModel> tabulationsheet = db.Database.SqlQuery<TabulationSheetModel>(" SELECT T1.INTERNAL_MARKS,T1.COURSE_CODE,T2.COURSE_NAME,T2.COURSE_CREDIT,CASE WHEN (T1.AVG_MARKS>T1.SUPL_AVG_MARKS OR T1.TOTAL_MARKS_SUPL IS NULL) THEN T1.AVG_MARKS ELSE T1.SUPL_AVG_MARKS END AVG_MARKS,CASE WHEN(T1.AVG_MARKS > T1.SUPL_AVG_MARKS OR T1.SUPL_AVG_MARKS IS NULL) THEN T1.LETTER_GRADE ELSE T1.LETTER_GRADE_SUPL END LETTER_GRADE,CASE WHEN(T1.AVG_MARKS > T1.SUPL_AVG_MARKS OR T1.SUPL_AVG_MARKS IS NULL) THEN T1.GRADE_POINT ELSE T1.GRADE_POINT_SUPL END GRADE_POINT,CASE WHEN(T1.AVG_MARKS > T1.SUPL_AVG_MARKS OR T1.SUPL_AVG_MARKS IS NULL) THEN T1.CREDIT_EARNED ELSE T1.CREDIT_EARNED_SUPL END CREDIT_EARNED FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE AND T1.SEMESTER_ID=T2.SEMESTER_ID AND T2.PROGRAM_ID=T1.PROGRAM_ID AND T1.YEAR=T2.YEAR WHERE T1.SEMESTER_STUDENT_ID=" + sstdid + " AND T1.SEMESTER_ID = " + intsemesterid + " AND T1.IS_FINAL=2 ORDER BY T2.ORDER_BY ASC ").ToList();
                // TPS is the sum of chosen grade point × chosen credit earned, AVG_POINT is their
                // mean point rounded to 2 places, and EC is the total credit earned. COALESCE
                // turns an empty set into 0s. This query filters by semester-student and YEAR
                // only, with no IS_FINAL or semester condition.
                Tabulationsummery tabulationsummery = db.Database.SqlQuery<Tabulationsummery>(" SELECT COALESCE(SUM((CASE WHEN (T1.AVG_MARKS>T1.SUPL_AVG_MARKS OR T1.TOTAL_MARKS_SUPL IS NULL) THEN T1.GRADE_POINT ELSE T1.GRADE_POINT_SUPL END)*(CASE WHEN (T1.AVG_MARKS>T1.SUPL_AVG_MARKS OR T1.TOTAL_MARKS_SUPL IS NULL) THEN T1.CREDIT_EARNED ELSE T1.CREDIT_EARNED_SUPL END)), 0) AS TPS,COALESCE(ROUND(AVG((CASE WHEN (T1.AVG_MARKS>T1.SUPL_AVG_MARKS OR T1.TOTAL_MARKS_SUPL IS NULL) THEN T1.GRADE_POINT ELSE T1.GRADE_POINT_SUPL END)), 2), 0) AS AVG_POINT,COALESCE(SUM(CASE WHEN (T1.AVG_MARKS>T1.SUPL_AVG_MARKS OR T1.TOTAL_MARKS_SUPL IS NULL) THEN T1.CREDIT_EARNED ELSE T1.CREDIT_EARNED_SUPL END), 0) AS EC FROM ACA_SEMESTER_STD_COURSE T1 WHERE T1.SEMESTER_STUDENT_ID=" + sstdid + " AND T1.YEAR=" + yearid + "").FirstOrDefault();

                var tps = tabulationsummery.TPS;
                var ec = tabulationsummery.EC;
                // Credit-weighted point: TPS 36 over EC 12 gives 3. An EC of 0 yields 0 instead of
                // dividing by zero.
                var gpl = ec == 0 ? 0 : tps / ec;

                // The point is written into the SQL text and matched to the grade row whose
                // MINIMUM_GRADE..MAXIMUM_GRADE range contains it. When no range matches, the
                // null-conditional reads below give null letter and remarks.
                Tabulationsummery gradepointletter = db.Database.SqlQuery<Tabulationsummery>("SELECT T2.LETTER_GRADE AS GPL,T2.REMARKS FROM GRADE_SHEET_DETAIL T2 WHERE " + gpl + ">=T2.MINIMUM_GRADE AND " + gpl + "<= T2.MAXIMUM_GRADE").FirstOrDefault();
                string gplvalue = gradepointletter?.GPL;
                string remarks = gradepointletter?.REMARKS;

                // The full grade scale, ordered by ID, goes to the client with the result.
                var grade_sheet_details = db.GRADE_SHEET_DETAIL.ToList().OrderBy(x => x.ID);

                // The anonymous property names become the JSON keys the page reads.
                var returnobj = new { tabulationsheet, tabulationsummery, gplvalue, grade_sheet_details, stdInfo, remarks };
                returnData.Add(returnobj);
            }

            return Json(returnData, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds a positional JSON array. Element 0 is {stdInfo, grade_sheet_details, sem_list},
        /// then comes one {tabulationsheet, tabulationsummery} per semester where the student was
        /// offered, and the last element is the remarks string (possibly null). The client must
        /// read it by position.
        /// </summary>
        public JsonResult get_yearly_result()
        {

            int yearid = Convert.ToInt32(Request["YEAR"]);
            string studentId = Request["STUDENT_ID"];
            int levelid = Convert.ToInt32(Request["LEVEL_ID"]);

            int intsemesterid = 0;
            // Every semester of the requested level is tried, in the order the database returns
            // them.
            var sem_list= db.MASTER_SEMESTER.Where(x=>x.LEVEL_ID == levelid).ToList();
            // No semester filter here, so this picks the first offer row for the year, just for
            // the header fields.
            MarksheetStdInfo stdInfo = (db.Database.SqlQuery<MarksheetStdInfo>(" SELECT T1.REG_NO,T1.ROLL,T1.ID,T1.STUDENT_ID,T1.FULL_NAME,T2.ID AS SEMESTER_STUDENT_ID,T3.FACULTY_NAME,T4.DEPARTMENT_NAME,T5.PROGRAM_NAME,T6.APPLICANT_SESSION FROM ACADEMIC_STUDENT_PERSONAL T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T1.STUDENT_ID=T2.STUDENT_ID AND T1.PROGRAM_ID=T2.PROGRAM_ID INNER JOIN MASTER_FACULTY T3 ON T1.FACULTY_ID=T3.ID INNER JOIN MASTER_DEPARTMENT T4 ON T1.DEPARTMENT_ID=T4.ID INNER JOIN MASTER_ACADEMIC_PROGRAM T5 ON T1.PROGRAM_ID=T5.ID INNER JOIN MASTER_APPLICANT_SESSION T6 ON T1.SESSION_ID=T6.ID WHERE T2.YEAR=" + yearid + " AND T1.STUDENT_ID={0}", studentId ?? "").FirstOrDefault());
            var grade_sheet_details = db.GRADE_SHEET_DETAIL.ToList().OrderBy(x => x.ID);

            ArrayList returnData = new ArrayList();
            // Added even when stdInfo is null, so the array always has at least this element and
            // the trailing remarks.
            var obj = new {stdInfo,grade_sheet_details,sem_list };
            returnData.Add(obj);
            decimal remarks_point = 0;
            int result_semesters = 0;
            foreach (MASTER_SEMESTER sem in sem_list)
            {
                intsemesterid = Convert.ToInt32(sem.ID);
                // Per semester, only the semester-student id is needed to fetch that semester's
                // courses and totals.
                MarksheetStdInfo semInfo = (db.Database.SqlQuery<MarksheetStdInfo>(" SELECT T1.STUDENT_ID,T2.ID AS SEMESTER_STUDENT_ID FROM ACADEMIC_STUDENT_PERSONAL T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T1.STUDENT_ID=T2.STUDENT_ID AND T1.PROGRAM_ID=T2.PROGRAM_ID WHERE T2.YEAR=" + yearid + " AND T2.SEMESTER_ID=" + intsemesterid + " AND T1.STUDENT_ID={0}", studentId ?? "").FirstOrDefault());

                if (semInfo != null)
                {
                    string student_id = semInfo.STUDENT_ID;
                    int sstdid = semInfo.SEMESTER_STUDENT_ID;

                    List<TabulationSheetModel> tabulationsheet = db.Database.SqlQuery<TabulationSheetModel>(" SELECT T1.INTERNAL_MARKS,T1.COURSE_CODE,T2.COURSE_NAME,T2.COURSE_CREDIT,CASE WHEN (T1.AVG_MARKS>T1.SUPL_AVG_MARKS OR T1.TOTAL_MARKS_SUPL IS NULL) THEN T1.AVG_MARKS ELSE T1.SUPL_AVG_MARKS END AVG_MARKS,CASE WHEN(T1.AVG_MARKS > T1.SUPL_AVG_MARKS OR T1.SUPL_AVG_MARKS IS NULL) THEN T1.LETTER_GRADE ELSE T1.LETTER_GRADE_SUPL END LETTER_GRADE,CASE WHEN(T1.AVG_MARKS > T1.SUPL_AVG_MARKS OR T1.SUPL_AVG_MARKS IS NULL) THEN T1.GRADE_POINT ELSE T1.GRADE_POINT_SUPL END GRADE_POINT,CASE WHEN(T1.AVG_MARKS > T1.SUPL_AVG_MARKS OR T1.SUPL_AVG_MARKS IS NULL) THEN T1.CREDIT_EARNED ELSE T1.CREDIT_EARNED_SUPL END CREDIT_EARNED FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE AND T1.SEMESTER_ID=T2.SEMESTER_ID AND T2.PROGRAM_ID=T1.PROGRAM_ID AND T1.YEAR=T2.YEAR WHERE T1.SEMESTER_STUDENT_ID=" + sstdid + " AND T1.SEMESTER_ID = " + intsemesterid+ " AND T1.IS_FINAL=2 ORDER BY T2.ORDER_BY ASC ").ToList();
                    Tabulationsummery tabulationsummery = db.Database.SqlQuery<Tabulationsummery>(" SELECT COALESCE(SUM((CASE WHEN (T1.AVG_MARKS>T1.SUPL_AVG_MARKS OR T1.TOTAL_MARKS_SUPL IS NULL) THEN T1.GRADE_POINT ELSE T1.GRADE_POINT_SUPL END)*(CASE WHEN (T1.AVG_MARKS>T1.SUPL_AVG_MARKS OR T1.TOTAL_MARKS_SUPL IS NULL) THEN T1.CREDIT_EARNED ELSE T1.CREDIT_EARNED_SUPL END)), 0) AS TPS,COALESCE(ROUND(AVG((CASE WHEN (T1.AVG_MARKS>T1.SUPL_AVG_MARKS OR T1.TOTAL_MARKS_SUPL IS NULL) THEN T1.GRADE_POINT ELSE T1.GRADE_POINT_SUPL END)), 2), 0) AS AVG_POINT,COALESCE(SUM(CASE WHEN (T1.AVG_MARKS>T1.SUPL_AVG_MARKS OR T1.TOTAL_MARKS_SUPL IS NULL) THEN T1.CREDIT_EARNED ELSE T1.CREDIT_EARNED_SUPL END), 0) AS EC FROM ACA_SEMESTER_STD_COURSE T1 WHERE T1.SEMESTER_STUDENT_ID=" + sstdid + " AND T1.YEAR=" + yearid + "").FirstOrDefault();

                    var tps = tabulationsummery.TPS;
                    var ec = tabulationsummery.EC;
                    var gpl = ec == 0 ? 0 : tps / ec;

                    // Every found semester adds its point, even one with no final courses, which
                    // adds 0.
                    remarks_point = remarks_point + gpl;
                    // Only semesters with at least one listed course count toward the divisor used
                    // after the loop.
                    if (tabulationsheet.Count > 0) { result_semesters++; }

                    Tabulationsummery gradepointletter = db.Database.SqlQuery<Tabulationsummery>("SELECT T2.LETTER_GRADE AS GPL,T2.REMARKS FROM GRADE_SHEET_DETAIL T2 WHERE " + gpl + ">=T2.MINIMUM_GRADE AND " + gpl + "<= T2.MAXIMUM_GRADE").FirstOrDefault();
                    var returnobj = new { tabulationsheet,tabulationsummery };
                    returnData.Add(returnobj);
                }
            }
            // Plain mean of semester points, not credit-weighted: 3.5 and 3.0 give 6.5 / 2 = 3.25.
            // With no counted semesters, the sum is used as is.
            if (result_semesters > 0) { remarks_point = remarks_point / result_semesters; }
            // The averaged point is matched to a grade range the same way as a single term, and
            // only its REMARKS is kept.
            Tabulationsummery remarks = db.Database.SqlQuery<Tabulationsummery>("SELECT T2.LETTER_GRADE AS GPL,T2.REMARKS FROM GRADE_SHEET_DETAIL T2 WHERE " + remarks_point + ">=T2.MINIMUM_GRADE AND " + remarks_point + "<= T2.MAXIMUM_GRADE").FirstOrDefault();
            string remarks_ponit = remarks?.REMARKS;
            returnData.Add(remarks_ponit);

            return Json(returnData, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// A missing FACULTY_ID converts to 0, which filters departments by faculty 0.
        /// </summary>
        public JsonResult get_dept()
        {
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);

            var dept = db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList();

            return Json(dept, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Programs must match both the faculty and the department given.
        /// </summary>
        public JsonResult get_programme()
        {
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            int dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);

            var program = db.MASTER_ACADEMIC_PROGRAM.Where(x => x.FACULTY_ID == faculty_id && x.DEPARTMENT_ID == dept_id).ToList();

            return Json(program, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Semesters of one level, the same filter get_yearly_result and ExportPdf use for
        /// sem_list.
        /// </summary>
        public JsonResult get_semester()
        {
            int level_id = Convert.ToInt32(Request["LEVEL_ID"]);

            var semester = db.MASTER_SEMESTER.Where(x => x.LEVEL_ID == level_id).ToList();

            return Json(semester, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Matches the prefix anywhere in the student id or the full name (Contains), returning
        /// only name and id for the search box.
        /// </summary>
        public JsonResult get_student(string Prefix)
        {
            var StudentList = db.ACADEMIC_STUDENT_PERSONAL.Where(N => N.STUDENT_ID.Contains(Prefix) || N.FULL_NAME.Contains(Prefix)).Select(N => new { N.FULL_NAME, N.STUDENT_ID }).ToList();
            return Json(StudentList, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Expects "studentid,semester,year,level", for example "17,3,8,1". An empty second part
        /// ("17,,8,1") means the whole level. Fewer than four parts, or a non-numeric student id,
        /// throws while parsing.
        /// </summary>
        public ActionResult ExportPdf(string parameter)
        {
            string[] splParameter = parameter.Split(',');
            int studentid = Convert.ToInt32(splParameter[0]);
            string semester_id = splParameter[1];
            int semesterid = 0;
            if (semester_id != "") { semesterid = Convert.ToInt32(splParameter[1]); }
            int yearid = Convert.ToInt32(splParameter[2]);
            int levelid = Convert.ToInt32(splParameter[3]);
            
          
            DRAVATRO.Library.QrcodeGenerator qrgenerate = new DRAVATRO.Library.QrcodeGenerator();
            var sem_list = db.MASTER_SEMESTER.Where(x => x.LEVEL_ID == levelid).ToList();
            // A given semester narrows the list to that one semester of the level, so the loop
            // runs at most once.
            if(semesterid>0){ sem_list = db.MASTER_SEMESTER.Where(x => x.LEVEL_ID == levelid && x.ID == semesterid).ToList(); }
            // MASTER_LEVEL is joined on the constant level id only to bring LEVEL_NAME into the
            // header. The student id is quoted into the SQL as text.
            MarksheetStdInfo stdInfo = (db.Database.SqlQuery<MarksheetStdInfo>(" SELECT T7.LEVEL_NAME,T1.REG_NO,T1.ROLL,T1.ID,T1.STUDENT_ID,T1.FULL_NAME,T2.ID AS SEMESTER_STUDENT_ID,T3.FACULTY_NAME,T4.DEPARTMENT_NAME,T5.PROGRAM_NAME,T6.APPLICANT_SESSION FROM ACADEMIC_STUDENT_PERSONAL T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T1.STUDENT_ID=T2.STUDENT_ID AND T1.PROGRAM_ID=T2.PROGRAM_ID INNER JOIN MASTER_FACULTY T3 ON T1.FACULTY_ID=T3.ID INNER JOIN MASTER_DEPARTMENT T4 ON T1.DEPARTMENT_ID=T4.ID INNER JOIN MASTER_ACADEMIC_PROGRAM T5 ON T1.PROGRAM_ID=T5.ID INNER JOIN MASTER_APPLICANT_SESSION T6 ON T1.SESSION_ID=T6.ID INNER JOIN MASTER_LEVEL T7 ON T7.ID="+levelid+" WHERE T2.YEAR=" + yearid + " AND T1.STUDENT_ID='" + studentid + "'").FirstOrDefault());
            // Without a student record for that year, the response is a 404 and no PDF is
            // produced.
            if (stdInfo == null) { return HttpNotFound(); }
            var grade_sheet_details = db.GRADE_SHEET_DETAIL.ToList().OrderBy(x => x.ID);

            List<TabulationSheetModel> tabulationsheet = new List<TabulationSheetModel>();
            List<TabulationSheetModel> tabulationsheet1 = new List<TabulationSheetModel>();
            decimal gpl=0;
            int result_semesters = 0;
            foreach (MASTER_SEMESTER sem in sem_list) {

                semesterid = Convert.ToInt32(sem.ID);

                MarksheetStdInfo semInfo = (db.Database.SqlQuery<MarksheetStdInfo>(" SELECT T1.STUDENT_ID,T2.ID AS SEMESTER_STUDENT_ID FROM ACADEMIC_STUDENT_PERSONAL T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T1.STUDENT_ID=T2.STUDENT_ID AND T1.PROGRAM_ID=T2.PROGRAM_ID WHERE T2.YEAR=" + yearid + " AND T2.SEMESTER_ID=" + semesterid + " AND T1.STUDENT_ID='" + studentid + "'").FirstOrDefault());

                if(semInfo!=null)
{
                    string student_id = semInfo.STUDENT_ID;
                    int sstdid = semInfo.SEMESTER_STUDENT_ID;

                    var tabulationsheet_result = db.Database.SqlQuery<TabulationSheetModel>(" SELECT T1.INTERNAL_MARKS,T1.COURSE_CODE,T2.COURSE_NAME,T2.COURSE_CREDIT,CASE WHEN (T1.AVG_MARKS>T1.SUPL_AVG_MARKS OR T1.TOTAL_MARKS_SUPL IS NULL) THEN T1.AVG_MARKS ELSE T1.SUPL_AVG_MARKS END AVG_MARKS,CASE WHEN(T1.AVG_MARKS > T1.SUPL_AVG_MARKS OR T1.SUPL_AVG_MARKS IS NULL) THEN T1.LETTER_GRADE ELSE T1.LETTER_GRADE_SUPL END LETTER_GRADE,CASE WHEN(T1.AVG_MARKS > T1.SUPL_AVG_MARKS OR T1.SUPL_AVG_MARKS IS NULL) THEN T1.GRADE_POINT ELSE T1.GRADE_POINT_SUPL END GRADE_POINT,CASE WHEN(T1.AVG_MARKS > T1.SUPL_AVG_MARKS OR T1.SUPL_AVG_MARKS IS NULL) THEN T1.CREDIT_EARNED ELSE T1.CREDIT_EARNED_SUPL END CREDIT_EARNED FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE AND T1.SEMESTER_ID=T2.SEMESTER_ID AND T2.PROGRAM_ID=T1.PROGRAM_ID AND T1.YEAR=T2.YEAR WHERE T1.SEMESTER_STUDENT_ID=" + sstdid + " AND T1.SEMESTER_ID = " + semesterid+ " AND T1.IS_FINAL=2 ORDER BY T2.ORDER_BY ASC ").ToList();
                    Tabulationsummery tabulationsummery = db.Database.SqlQuery<Tabulationsummery>(" SELECT COALESCE(SUM((CASE WHEN (T1.AVG_MARKS>T1.SUPL_AVG_MARKS OR T1.TOTAL_MARKS_SUPL IS NULL) THEN T1.GRADE_POINT ELSE T1.GRADE_POINT_SUPL END)*(CASE WHEN (T1.AVG_MARKS>T1.SUPL_AVG_MARKS OR T1.TOTAL_MARKS_SUPL IS NULL) THEN T1.CREDIT_EARNED ELSE T1.CREDIT_EARNED_SUPL END)), 0) AS TPS,COALESCE(ROUND(AVG((CASE WHEN (T1.AVG_MARKS>T1.SUPL_AVG_MARKS OR T1.TOTAL_MARKS_SUPL IS NULL) THEN T1.GRADE_POINT ELSE T1.GRADE_POINT_SUPL END)), 2), 0) AS AVG_POINT,COALESCE(SUM(CASE WHEN (T1.AVG_MARKS>T1.SUPL_AVG_MARKS OR T1.TOTAL_MARKS_SUPL IS NULL) THEN T1.CREDIT_EARNED ELSE T1.CREDIT_EARNED_SUPL END), 0) AS EC FROM ACA_SEMESTER_STD_COURSE T1 WHERE T1.SEMESTER_STUDENT_ID=" + sstdid + " AND T1.YEAR=" + yearid + "").FirstOrDefault();

                    var tps = tabulationsummery.TPS;
                    var ec = tabulationsummery.EC;
                    // Same credit-weighted point as in get_result, per semester.
                    var gpl_point = ec == 0 ? 0 : tps / ec;

                    gpl = gpl + gpl_point;
                    if (tabulationsheet_result.Count > 0) { result_semesters++; }
                    Tabulationsummery gradepointletter = db.Database.SqlQuery<Tabulationsummery>("SELECT T2.LETTER_GRADE AS GPL,T2.REMARKS FROM GRADE_SHEET_DETAIL T2 WHERE " + gpl_point + ">=T2.MINIMUM_GRADE AND " + gpl_point + "<= T2.MAXIMUM_GRADE").FirstOrDefault();

                    // Odd semester IDs fill the first table and even IDs the second, which the
                    // view shows as its two sheets. With IDs 1 and 2, 1 goes to
                    // TabulationSheetModel and 2 to TabulationSheetModel1. A later semester with
                    // the same parity replaces the earlier list.
                    if (semesterid % 2 == 1)
                    {
                        tabulationsheet = tabulationsheet_result;
                    }
                    else
                    {
                        tabulationsheet1 = tabulationsheet_result;
                    }
                }
            }

            // Averaging happens only for a whole-level export. For one semester, gpl is already
            // that semester's point, from a single pass.
            if(semester_id=="" && result_semesters > 0) { gpl = gpl / result_semesters; }

            // Remarks come from the grade range containing the final point. If no range matches,
            // remarks_ponit is null.
            Tabulationsummery remarks = db.Database.SqlQuery<Tabulationsummery>("SELECT T2.LETTER_GRADE AS GPL,T2.REMARKS FROM GRADE_SHEET_DETAIL T2 WHERE " + gpl + ">=T2.MINIMUM_GRADE AND " + gpl + "<= T2.MAXIMUM_GRADE").FirstOrDefault();
            string remarks_ponit = remarks?.REMARKS;


            ViewModel viewModel = new ViewModel();
            ArrayList returnData = new ArrayList();
            // Headings list every semester in sem_list, including ones with no result for this
            // student.
            foreach (var semester in sem_list)
            {
                returnData.Add(semester.SEMESTER_NAME);
            }
            viewModel.MarksheetStdInfo = stdInfo;
            viewModel.GRADE_SHEET_DETAIL = grade_sheet_details;
            viewModel.TabulationSheetModel = tabulationsheet;
            viewModel.TabulationSheetModel1 = tabulationsheet1;

            ViewBag.semester_names = returnData;
            ViewBag.remarks = remarks_ponit;

            // The QR text combines the student's name, STUDENT_ID and session. Whatever GenerateQR
            // returns is handed to the view as is.
            string qr_data = "Result of " + stdInfo.FULL_NAME + " Roll No: " + stdInfo.STUDENT_ID + ", Session: " + stdInfo.APPLICANT_SESSION;
            ViewBag.qr_img = qrgenerate.GenerateQR(qr_data);
            ViewBag.exam_year = yearid;


            string FooterPth = Server.MapPath("~/Views/Shared/Report/Printfooter.html");
            string HeaderPth = Server.MapPath("~/Views/Shared/Report/Printheader.html");

            // Rotativa passes these switches to wkhtmltopdf, so the footer HTML file is drawn on
            // every page with 10pt text and 10 spacing.
            string customSwitches = string.Format("--footer-html \"{0}\" --footer-spacing \"10\" --footer-font-size \"10\" --header-font-size \"10\" ", FooterPth);

            // Renders the ExportMarkSheet partial with the view model to a landscape A4 PDF. The
            // margins are top 10, right 12, bottom 30, left 13, and the bottom margin leaves room
            // for the footer. FileName sets the download name.
            return new Rotativa.PartialViewAsPdf("ExportMarkSheet", viewModel)
            {
                PageOrientation = Rotativa.Options.Orientation.Landscape,
                PageSize = Rotativa.Options.Size.A4,
                PageMargins = new Rotativa.Options.Margins(10, 12, 30, 13),
                CustomSwitches = customSwitches,
                FileName = "marksheet_pdf.pdf"
            };


        }
        /// <summary>
        /// Builds an absolute http URL to ExportPdf on the current host and appends the same
        /// comma-separated parameter unchanged, for the Viewer view to load.
        /// </summary>
        public ActionResult Viewer(string parameter)
        {

            string http_auth = System.Web.HttpContext.Current.Request.Url.Authority;
            string filePath = "http://" + http_auth + "/ControllerSection/Marksheet/ExportPdf";

            ViewBag.filePath = filePath + "/?parameter=" + parameter;

            return View();
        }
    }


}
