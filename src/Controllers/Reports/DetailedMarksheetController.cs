/*
 * Serves a marksheet report page and the JSON data behind it, under UserAuthenticationFilter.
 * Index fills the dropdown lists from the faculty, department and program ids stored in session,
 * so those session keys must be set before the page loads. get_result reads the chosen faculty,
 * department, program, semester and year from the request. It runs raw SQL through the shared
 * context to build one course list per student, then adds the exam committee names. get_dept and
 * get_programme return the departments of a faculty and the programs of a department for cascading
 * choices.
 */
using DRAVATRO.Models.Reports;
using IUMS.Entities;
using IUMS.Filter;
using IUMS.Manager;
using QRCoder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web.Security;

namespace DRAVATRO.Controllers.Reports
{
    [UserAuthenticationFilter]
    public class DetailedMarksheetController : Controller
    {
        /// <summary>
        /// One context per controller instance, shared by every action below.
        /// </summary>
        private Entities db = new Entities();

        public ActionResult Index()
        {
            // Only program_id is assigned here; the comma declaration leaves faculty_id and
            // dept_id to the next lines. Convert.ToInt32 turns a missing session value into 0.
            int faculty_id, dept_id, program_id = Convert.ToInt32(Session["program_id"]);
            faculty_id = Convert.ToInt32(Session["faculty_id"]);
            dept_id = Convert.ToInt32(Session["dept_id"]);
            string username = Session["username"].ToString();
            // The faculty list holds only the session faculty, preselected, so no other faculty
            // can be picked here.
            var facultyList = new SelectList(db.MASTER_FACULTY.ToList().Where(x => x.ID == faculty_id), "ID", "FACULTY_NAME", faculty_id);
            ViewData["faculty_list"] = facultyList;

            var deptList = new SelectList(db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList(), "ID", "DEPARTMENT_NAME", dept_id);
            ViewData["dept_list"] = deptList;

            var programList = new SelectList(db.MASTER_ACADEMIC_PROGRAM.Where(x => x.FACULTY_ID == faculty_id && x.DEPARTMENT_ID == dept_id).ToList(), "ID", "PROGRAM_NAME", program_id);
            ViewData["program_list"] = programList;

            var semesterList = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");
            ViewData["semester_list"] = semesterList;

            // The values are year-name strings, so the descending sort compares text, not numbers.
            var exam_year = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME").OrderByDescending(x => x.Value);
            ViewData["exam_year"] = exam_year;

            return View();

        }



        /// <summary>
        /// Returns a six-item tuple serialized as Item1 to Item6. Item1 is the program's course
        /// list for the semester and year, Item2 is an ArrayList of (student id, courses) tuples,
        /// and the last four items are the committee head and three member names.
        /// </summary>
        public JsonResult get_result()
        {
            var student_army = new ArrayList();
            // Missing request values become 0 through Convert.ToInt32, and non-numeric text throws
            // FormatException.
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]), dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            int programe_id = Convert.ToInt32(Request["PROGRAM_ID"]);
            int semester_id = Convert.ToInt32(Request["SEMESTER_ID"]);
            int exam_year = Convert.ToInt32(Request["YEAR"]);

            // Groups enrolled course rows by student and keeps the smallest semester-student id as
            // that student's ID, giving one row per student ordered by student id.
            var result = db.Database.SqlQuery<DetailedMarkModel>(" SELECT MIN(T1.SEMESTER_STUDENT_ID) AS ID,T2.STUDENT_ID FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T1.SEMESTER_STUDENT_ID = T2.ID WHERE T1.SEMESTER_ID={0} AND T1.YEAR={1} AND T1.PROGRAM_ID={2} GROUP BY T2.STUDENT_ID ORDER BY T2.STUDENT_ID ASC", semester_id, exam_year, programe_id).ToList();

            foreach (DetailedMarkModel x in result)
            {
                int id = x.ID;


                // One query per student. PS is credit earned times grade point, e.g. 3 credits at
                // 3.5 gives 10.5. Courses are limited to the selected faculty, department and
                // program and sorted by the course ORDER_BY column.
                var single_student = db.Database.SqlQuery<DetailedMarkModel>(" SELECT T1.COURSE_CODE,T1.INTERNAL_MARKS,T1.FIRST_EXAMINER_MARKS,T1.SECOND_EXAMINER_MARKS,T1.THIRD_EXAMINER_MARKS,T1.TOTAL_MARKS,T1.GRADE_POINT,T1.LETTER_GRADE,T1.CREDIT_EARNED,(T1.CREDIT_EARNED*T1.GRADE_POINT) AS PS,T1.AVG_MARKS,T2.COURSE_TYPE FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE WHERE T1.SEMESTER_STUDENT_ID={0} AND T2.FACULTY_ID = {1} AND T2.DEPARTMENT_ID = {2} AND T2.PROGRAM_ID = {3} AND T1.YEAR={4} ORDER BY T2.ORDER_BY ASC ", id, faculty_id, dept_id, programe_id, exam_year).ToList();
                var packet = new Tuple<string, List<DetailedMarkModel>>(x.STUDENT_ID, single_student);
                student_army.Add(packet);
            }
            // Sorted in memory by course code after the query has run.
            var required_course_list = db.Database.SqlQuery<DetailedMarkModel>(" SELECT T1.ID,T1.COURSE_CODE,T1.COURSE_NAME,T1.COURSE_CREDIT,T1.COURSE_TYPE FROM MASTER_COURSE T1 WHERE T1.FACULTY_ID={0} AND T1.DEPARTMENT_ID={1} AND T1.PROGRAM_ID={2} AND T1.SEMESTER_ID={3} AND T1.YEAR={4}", faculty_id, dept_id, programe_id, semester_id, exam_year).ToList().OrderBy(x => x.COURSE_CODE).ToList();
            // Without a matching committee an empty instance is used, so the lookups below still
            // run.
            var exam_committee = db.ACA_EXAM_COMMITTEE.Where(x => x.PROGRAM_ID == programe_id && x.SEMESTER_ID == semester_id && x.YEAR == exam_year).FirstOrDefault() ?? new ACA_EXAM_COMMITTEE();

            var head = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.COMMITTEE_HEAD).FirstOrDefault();
            var member1 = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.MEMBER1).FirstOrDefault();
            var member2 = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.MEMBER2).FirstOrDefault();
            var member3 = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == exam_committee.MEMBER3).FirstOrDefault();

            // A missing employee gives a null name rather than an exception.
            string mHead = head?.EMPLOYEE_NAME;
            string mMember1 = member1?.EMPLOYEE_NAME;
            string mMember2 = member2?.EMPLOYEE_NAME;
            string mMember3 = member3?.EMPLOYEE_NAME;



            var packBall = new Tuple<List<DetailedMarkModel>, ArrayList, string, string, string, string>(required_course_list, student_army, mHead, mMember1, mMember2, mMember3);
            return Json(packBall, JsonRequestBehavior.AllowGet);
        }




        public JsonResult get_dept()
        {
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            // Departments of the requested faculty, serialized whole as JSON.
            List<MASTER_DEPARTMENT> deptSet = db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList();
            return Json(deptSet, JsonRequestBehavior.AllowGet);
        }

        public JsonResult get_programme()
        {

            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            int dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            // Programs that match both the faculty and the department.
            List<MASTER_ACADEMIC_PROGRAM> programSet = db.MASTER_ACADEMIC_PROGRAM.Where(x => x.FACULTY_ID == faculty_id && x.DEPARTMENT_ID == dept_id).ToList();
            return Json(programSet, JsonRequestBehavior.AllowGet);

        }


    }
}
