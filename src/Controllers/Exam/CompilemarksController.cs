/*
 * Serves exam committee heads who compile examiner marks for each course into final totals and
 * grades. The active committee row (COMMITTEE_HEAD equal to the session username, STATUS 1) sets
 * the program and year that Index, get_courses and the marks-saving Create accept. Index and
 * get_courses list the courses with each examiner's submission state. The GET Create loads one
 * course and its student mark rows. The POST Create writes averaged, internal and total marks per
 * row and, on final compile, assigns grades. get_dept and get_programme return the lists behind
 * dependent dropdowns.
 */
using IUMS.Entities;
using IUMS.Filter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using DRAVATRO.Models;
using PagedList;

namespace DRAVATRO.Controllers.Exam
{
    [UserAuthenticationFilter]
    public class CompilemarksController : Controller
    {
        /// <summary>
        /// One context per controller instance, so every query and SaveChanges in a request shares
        /// its change tracking.
        /// </summary>
        private Entities db = new Entities();
        /// <summary>
        /// i is the 1-based page number from the pager; null means the first page.
        /// </summary>
        public ActionResult Index(int? i)
        {
            // Session values read with Convert.ToInt32 become 0 when absent, while a missing
            // username makes ToString throw before any query runs.
            var cst = new { username = Session["username"].ToString(), faculty_id = Convert.ToInt32(Session["faculty_id"]), dept_id = Convert.ToInt32(Session["dept_id"]), program_id = Convert.ToInt32(Session["program_id"]) };

            int id = Convert.ToInt32(Session["userid"]);

            int pageSize = 100;
            // Convert.ToInt32 on a null int? yields 0, which the check below treats like page 1.
            int pages = Convert.ToInt32(i);
            int startRow = 1;
            if (pages > 1)
            {
                // Gives the running row number the view starts counting from, e.g. page 3 gives (3
                // - 1) * 100 + 1 = 201.
                startRow = ((pages - 1) * pageSize) + 1;
            }
            ViewBag.start_row = startRow;


            //faculty
            SelectList faculty_list = new SelectList(db.MASTER_FACULTY.ToList().Where(x => x.ID == cst.faculty_id), "ID", "FACULTY_NAME");
            // Faculty, department and program lists are each narrowed to the ids stored in the
            // session, so a user only sees their own unit.
            ViewData["faculty_list"] = faculty_list;

            SelectList dept_list = new SelectList(db.MASTER_DEPARTMENT.ToList().Where(x => x.FACULTY_ID == cst.faculty_id && x.ID == cst.dept_id ), "ID", "DEPARTMENT_NAME");
            ViewData["dept_list"] = dept_list;

            SelectList program_list = new SelectList(db.MASTER_ACADEMIC_PROGRAM.ToList().Where(x => x.DEPARTMENT_ID == cst.dept_id && x.ID == cst.program_id), "ID", "PROGRAM_NAME");
            ViewData["program_list"] = program_list;

            SelectList semester_list = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");
            ViewData["semester_list"] = semester_list;

            SelectList exam_year = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME");
            // Value and text are both YEAR_NAME, sorted as strings in descending order so later
            // years come first.
            ViewData["exam_year"] = exam_year.OrderByDescending(x => x.Value);
            // The committee this user actively heads decides which program and year of courses are
            // listed.
            var committee = db.ACA_EXAM_COMMITTEE.Where(x => x.COMMITTEE_HEAD == cst.username && x.STATUS == 1).FirstOrDefault();
            if (committee == null)
            {
                // Without an active committee the view still renders, with an empty page.
                return View(new List<ExammarksModel>().ToPagedList(i ?? 1, pageSize));
            }

            // Groups student course rows by course code within the committee's program and year.
            // Since 'Pending' sorts before 'Submited', MAX shows the first examiner as submitted
            // when any row is final (value 2), while MIN shows the second and third as submitted
            // only when every row is.
            var exam_marks = db.Database.SqlQuery<ExammarksModel>(
                    " SELECT MIN(T2.ORDER_BY) AS ORDER_BY,MIN(T2.ID) AS ID,T2.COURSE_CODE,MAX(T2.COURSE_NAME) AS COURSE_NAME,MAX(T3.PROGRAM_NAME) AS PROGRAM_NAME," +
                    " MAX(CASE WHEN T4.IS_FINAL_FIRST_EXAMINER = 2 THEN 'Submited' ELSE 'Pending' END) AS FIRST_EXAMINER_STATUS, "+
                    " MIN(CASE WHEN T4.IS_FINAL_SECOND_EXAMINER = 2 THEN 'Submited' ELSE 'Pending' END) AS SECOND_EXAMINER_STATUS, "+
                    " MIN(CASE WHEN T4.IS_FINAL_THIRD_EXAMINER = 2 THEN 'Submited' ELSE 'Pending' END) AS THIRD_EXAMINER_STATUS " +
                    " FROM MASTER_SECTION_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE = T2.COURSE_CODE " +
                    " INNER JOIN ACA_SEMESTER_STD_COURSE T4 ON T1.COURSE_CODE = T4.COURSE_CODE AND T4.YEAR = T1.YEAR AND T2.PROGRAM_ID = T4.PROGRAM_ID " +
                    " INNER JOIN MASTER_ACADEMIC_PROGRAM T3 ON T2.PROGRAM_ID = T3.ID WHERE T2.PROGRAM_ID=" + committee.PROGRAM_ID + " AND T2.YEAR=" + committee.YEAR + " GROUP BY T2.COURSE_CODE ORDER BY ORDER_BY ASC").ToList().ToPagedList(i ?? 1, pageSize);
            return View(exam_marks);
        }


        /// <summary>
        /// id is a MASTER_COURSE row id chosen from the Index list.
        /// </summary>
        public ActionResult Create(int? id)
        {
            var cst = new { username = Session["username"].ToString(), userid = Convert.ToInt32(Session["userid"]), faculty_id = Convert.ToInt32(Session["faculty_id"]), dept_id = Convert.ToInt32(Session["dept_id"]), program_id = Convert.ToInt32(Session["program_id"]) };
            // A missing id becomes 0, which matches no course and so leads to the 404 below.
            id = Convert.ToInt32(id);
            ViewBag.examinar_no = 1;
            string course_code = "";
            // The course must belong to the session's faculty, department and program, so other
            // units' course ids also give 404.
            var course = db.Database.SqlQuery<ExammarksModel>(
              " SELECT T1.ID,T1.EXAMINER_QTY,T1.INTERNAL_MARKS,T1.THEORY_MARKS,T1.COURSE_TYPE,T1.FULL_MARKS," +
              " T1.COURSE_CODE,T1.COURSE_NAME,T2.PROGRAM_NAME,T3.SEMESTER_NAME,T1.YEAR " +
              " FROM MASTER_COURSE T1 INNER JOIN MASTER_SEMESTER T3 ON T1.SEMESTER_ID=T3.ID INNER JOIN MASTER_ACADEMIC_PROGRAM T2 ON T1.PROGRAM_ID=T2.ID WHERE T1.ID="+id+" AND T1.FACULTY_ID='"+cst.faculty_id+"' " +
              " AND T1.DEPARTMENT_ID='"+cst.dept_id+"' AND T1.PROGRAM_ID='"+cst.program_id+"' ").FirstOrDefault();

            if (course == null)
            {
                return HttpNotFound();
            }

            int year = 0;
            if (course != null)
            {
                course_code = course.COURSE_CODE;
                year = course.YEAR;
            }

            ViewBag.course_details = course;
            
            // Every student's row for this course code and year, joined to the offer table to show
            // the student id. These rows are the model the view edits and posts back.
            var sem_std_course = db.Database.SqlQuery<ExammarksModel>(
                " SELECT T1.ID,T1.THIRD_EXAMINER_NEED,T1.COURSE_CODE,T1.IS_FINAL,T1.IS_FINAL_FIRST_EXAMINER,"+
                " T1.IS_FINAL_SECOND_EXAMINER,T1.IS_FINAL_THIRD_EXAMINER,T1.FIRST_EXAMINER_MARKS,T1.INTERNAL_MARKS,"+
                " T1.SECOND_EXAMINER_MARKS,T1.THIRD_EXAMINER_MARKS,T2.STUDENT_ID " +
                " FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T1.SEMESTER_STUDENT_ID=T2.ID"+
                " WHERE T1.COURSE_CODE=@p0 AND T1.YEAR=@p1", course_code, year).ToList();

            // Any row flagged THIRD_EXAMINER_NEED = 1 marks the whole course as needing a third
            // examiner.
            var update_marks = db.ACA_SEMESTER_STD_COURSE.Where(x => x.COURSE_CODE == course_code && x.YEAR == year && x.THIRD_EXAMINER_NEED == 1).FirstOrDefault();

            // Compile and examiner final flags come from the first row only. With no rows,
            // IS_FINAL is null and the examiner flags convert to 0.
            ViewBag.final_compile = sem_std_course.FirstOrDefault()?.IS_FINAL;
            ViewBag.first_examiner_final = Convert.ToInt32(sem_std_course.FirstOrDefault()?.IS_FINAL_FIRST_EXAMINER);
            ViewBag.second_examiner_final = Convert.ToInt32(sem_std_course.FirstOrDefault()?.IS_FINAL_SECOND_EXAMINER);
            ViewBag.third_examiner_final = Convert.ToInt32(sem_std_course.FirstOrDefault()?.IS_FINAL_THIRD_EXAMINER);

            if (update_marks != null)
            {
                ViewBag.third_examiner_need = Convert.ToInt32(update_marks.THIRD_EXAMINER_NEED);
            }
            else
            {
                ViewBag.third_examiner_need = 0;
            }

            return View(sem_std_course);
        }

        /// <summary>
        /// The form posts parallel comma-joined lists (ID[], avg_marks[], total_marks[],
        /// INTERNAL_MARKS[], THIRD_EXAMINER_NEED[]). Entry i of each list belongs to the same
        /// student row.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "ID,SEMESTER_STUDENT_ID,COURSE_CODE,COURSE_REGISTRATION_DATE,COURSE_TYPE,SUPL_INTERNAL_MARKS,FINAL_MARK,QUIZ_TEST,CLASS_TEST,ATTENDANCE,BEHAVIOR,PRESENTATION,ASSIGNMENT,LAB_TEST,PROJECT,PERFORMANCE,THEORETICAL,PRATICAL,OTHER,EXTERNAL_THESIS_EVALUTION,SUPERVISOR_THESIS_EVALUTION,REPORTED,REMARKS,SESSIONAL_FINAL,IS_FINAL,TOTAL_MARKS,LETTER_GRADE,GRADE_POINT,CREDIT_EARNED,STATUS,CREDIT_ATTEMPED,HEAD_STATUS,DEAN_STATUS,SECRETARY_STATUS,VC_STATUS,TOTAL_DAYS,PRESENT,ABSENT,IS_ATT_FINAL,PROGRAM_ID,SEMESTER_ID,YEAR,SESSION_ID,BATCH_ID,LEVEL_ID,SCHEDULE_ID,SECTION_ID,APPROVE,IS_SPL,IS_SPL_FINAL,SPL_HEAD,SPL_DEAN,IS_SPL_PUBLISH,IS_SUPPLE,IS_SUPPLE_FINAL,SUPPLE_HEAD,SUPPLE_DEAN,IS_SUPPLE_PUBLISH,SPL_SEC,IMP_RTK_STATUS,IS_FINAL_FIRST_EXAMINER,INTERNAL_MARKS,FIRST_EXAMINER_MARKS,SECOND_EXAMINER_MARKS,IS_FINAL_SECOND_EXAMINER,THIRD_EXAMINER_MARKS,AVG_MARKS,THIRD_EXAMINER_NEED,IS_FINAL_THIRD_EXAMINER,FIRST_SUPL_MARKS,SECOND_SUPL_MARKS,THIRD_SUPL_MARKS,IS_FINAL_FIRST_SUPLI,IS_FINAL_SECOND_SUPLI,IS_FINAL_THIRD_SUPLI,MID_TERM_MARK,TOTAL_MARKS_SUPL,LETTER_GRADE_SUPL,GRADE_POINT_SUPL,CREDIT_EARNED_SUPL,INTERNAL_MARKS_SECOND_EXAMINER,INTERNAL_MARKS_FIRST_EXAMINER")] ACA_SEMESTER_STD_COURSE aCA_SEMESTER_STD_COURSE)
        {
            // 2 marks a final compile and 1 an intermediate save. These are the IS_FINAL values
            // Create reads back.
            decimal final_value = 2;
            decimal final_value_sec = 1;

            int examinar_qty = Convert.ToInt32(Request["examinar_qty"]);
            int examiner_no = Convert.ToInt32(Request["examiner_no"]);
            int is_final = Convert.ToInt32(Request["is_final"]);
            var id = Request["ID[]"];
            // Several posted values under one key arrive joined by commas, so splitting recovers
            // one id per row.
            string[] id_list = id.Split(",".ToArray());
            var avg_marks = Request["avg_marks[]"];
            var total_marks = Request["total_marks[]"];
            var INTERNAL_MARKS = Request["INTERNAL_MARKS[]"];
            var THIRD_EXAMINER_NEED = Request["THIRD_EXAMINER_NEED[]"];
            string[] avg_list = avg_marks.Split(",".ToArray());
            string[] total_list = total_marks.Split(",".ToArray());
            string[] intl_list = INTERNAL_MARKS.Split(",".ToArray());
            string[] third_examiner_list = THIRD_EXAMINER_NEED.Split(",".ToArray());
            // The loop runs over the id count, so each other list needs at least that many entries
            // or indexing throws.
            int id_count = id_list.Count();

            string username = Session["username"].ToString();
            // Only an active committee head may save. Otherwise the request is refused with 403.
            var committee = db.ACA_EXAM_COMMITTEE.Where(x => x.COMMITTEE_HEAD == username && x.STATUS == 1).FirstOrDefault();
            if (committee == null)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            }

            if (ModelState.IsValid)
            {
                for (int i = 0; i < id_count; i++)
                {
                    aCA_SEMESTER_STD_COURSE.ID = Convert.ToInt32(id_list[i].ToString().Trim());

                    // Each posted id must belong to the committee's program and year. Rows saved
                    // in earlier iterations stay saved when a later id is refused.
                    var update_marks = db.ACA_SEMESTER_STD_COURSE.Where(C => C.ID == aCA_SEMESTER_STD_COURSE.ID && C.PROGRAM_ID == committee.PROGRAM_ID && C.YEAR == committee.YEAR).FirstOrDefault();
                    if (update_marks == null)
                    {
                        return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
                    }
                    // Mark strings are parsed as integers, and a blank or non-numeric entry throws
                    // FormatException.
                    update_marks.AVG_MARKS = Convert.ToInt32(avg_list[i].ToString().Trim());
                    update_marks.IS_FINAL = is_final;
                    update_marks.INTERNAL_MARKS = Convert.ToInt32(intl_list[i].ToString().Trim());
                    update_marks.TOTAL_MARKS = Convert.ToInt32(total_list[i].ToString().Trim());

                    // Final compile: the grade band whose MINIMUM_MARKS..MAXIMUM_MARKS range
                    // contains the total supplies the grade. For example, a total of 72 in a 70–74
                    // band takes that band's letter and point.
                    if (is_final == 2)
                    {
                        var grade = db.GRADE_SHEET_DETAIL.Where(x => x.MINIMUM_MARKS <= update_marks.TOTAL_MARKS && x.MAXIMUM_MARKS >= update_marks.TOTAL_MARKS).FirstOrDefault();
                        update_marks.GRADE_POINT = Convert.ToDecimal(grade.GRADE_POINT);
                        // Credits count as earned, equal to those attempted, only when the grade
                        // point is above zero.
                        update_marks.CREDIT_EARNED = grade.GRADE_POINT > 0 ? update_marks.CREDIT_ATTEMPED : 0;
                        update_marks.LETTER_GRADE = grade.LETTER_GRADE;
                        update_marks.IS_FINAL = Convert.ToInt32(final_value);
                    }
                    else
                    {
                        update_marks.IS_FINAL = Convert.ToInt32(final_value_sec);
                        // Intermediate saves record the per-row third-examiner flag, which the GET
                        // Create reads back as third_examiner_need.
                        update_marks.THIRD_EXAMINER_NEED = Convert.ToInt32(third_examiner_list[i].ToString().Trim());
                    }
                    // Saving inside the loop commits each row on its own.
                    db.SaveChanges();
                }

                return RedirectToAction("Index");
            }

            // Invalid binding re-renders with the bound entity instead of the row list the GET
            // Create supplies.
            return View(aCA_SEMESTER_STD_COURSE);
        }

        /// <summary>
        /// Same grouped course query as Index, with optional filters from the request and no
        /// paging.
        /// </summary>
        public JsonResult get_courses(MASTER_COURSE mASTER_COURSE,int id=0)
        {
            var cst = new { username = Session["username"].ToString()};

            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            int dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            int program_id = Convert.ToInt32(Request["PROGRAM_ID"]);
            int semester_id = Convert.ToInt32(Request["SEMESTER_ID"]);
            // Missing filter values convert to 0.
            int year = Convert.ToInt32(Request["YEAR"]);
      

            //check exam committe created or not
            var committee = db.ACA_EXAM_COMMITTEE.Where(x => x.COMMITTEE_HEAD == cst.username && x.STATUS == 1).FirstOrDefault();
            if (committee == null)
            {
                return Json(new List<ExammarksModel>(), JsonRequestBehavior.AllowGet);
            }
            // Each "x IN (0, column)" clause is true when x is 0 or equals the column, so 0 means
            // no filter. For example, SEMESTER_ID 3 keeps only semester 3, while an absent
            // SEMESTER_ID keeps all semesters.
            var exam_marks = db.Database.SqlQuery<ExammarksModel>(
              " SELECT MIN(T2.ORDER_BY) AS ORDER_BY,MIN(T2.ID) AS ID,T2.COURSE_CODE,MAX(T2.COURSE_NAME) AS COURSE_NAME,MAX(T3.PROGRAM_NAME) AS PROGRAM_NAME," +
              " MAX(CASE WHEN T4.IS_FINAL_FIRST_EXAMINER = 2 THEN 'Submited' ELSE 'Pending' END) AS FIRST_EXAMINER_STATUS, "+
              " MIN(CASE WHEN T4.IS_FINAL_SECOND_EXAMINER = 2 THEN 'Submited' ELSE 'Pending' END) AS SECOND_EXAMINER_STATUS, "+
              " MIN(CASE WHEN T4.IS_FINAL_THIRD_EXAMINER = 2 THEN 'Submited' ELSE 'Pending' END) AS THIRD_EXAMINER_STATUS " +
              " FROM MASTER_SECTION_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE = T2.COURSE_CODE " +
              " INNER JOIN ACA_SEMESTER_STD_COURSE T4 ON T1.COURSE_CODE = T4.COURSE_CODE AND T4.YEAR = T1.YEAR AND T2.PROGRAM_ID = T4.PROGRAM_ID " +
              " INNER JOIN MASTER_ACADEMIC_PROGRAM T3 ON T2.PROGRAM_ID = T3.ID WHERE T2.PROGRAM_ID=" + committee.PROGRAM_ID + " AND T2.YEAR=" + committee.YEAR +
              " AND " + faculty_id + " IN (0, T2.FACULTY_ID) AND " + dept_id + " IN (0, T2.DEPARTMENT_ID) AND " + program_id + " IN (0, T2.PROGRAM_ID) AND " + semester_id + " IN (0, T2.SEMESTER_ID) AND " + year + " IN (0, T2.YEAR)" +
              " GROUP BY T2.COURSE_CODE ORDER BY ORDER_BY ASC").ToList();
            
            return Json(exam_marks, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Departments of the posted faculty for a cascading dropdown. An absent FACULTY_ID becomes
        /// 0.
        /// </summary>
        public JsonResult get_dept()
        {
            var cst = new { faculty_id = Convert.ToInt32(Request["FACULTY_ID"]) };

            List<MASTER_DEPARTMENT> dept_list = db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == cst.faculty_id).ToList();
            return Json(dept_list, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Programs matching both the posted faculty and department. Either id missing becomes 0.
        /// </summary>
        public JsonResult get_programme()
        {
            var cst = new { faculty_id = Convert.ToInt32(Request["FACULTY_ID"]), dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]) };

            List<MASTER_ACADEMIC_PROGRAM> programme_list = db.MASTER_ACADEMIC_PROGRAM.Where(x => x.FACULTY_ID == cst.faculty_id && x.DEPARTMENT_ID == cst.dept_id).ToList();
            return Json(programme_list, JsonRequestBehavior.AllowGet);
        }




    }
}
