/*
 * Lets the head of an active exam committee list the supplementary-exam courses for the
 * committee's program and year, view one course's per-student examiner marks, and post compiled
 * supplementary marks and grades. Index and get_courses run the same grouped SQL, and get_courses
 * adds optional filters in which 0 means any value. Create GET loads one course within the
 * session's faculty, department and program, plus its student mark rows. Create POST reads
 * parallel comma-joined form arrays and updates each row, looking up a grade band when is_final is
 * 2. Index, Create POST and get_courses first find an ACA_EXAM_COMMITTEE row that has the session
 * username as head and STATUS 1.
 */
using PagedList;
using System;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using IUMS.Entities;
using DRAVATRO.Models;
using IUMS.Filter;


namespace DRAVATRO.Areas.Supplementary.Controllers
{
     [UserAuthenticationFilter]
    public class CompileSupmarksController : Controller
    {
       
         /// <summary>
         /// One context per controller instance, shared by every action; the POST Create's edits to
         /// tracked rows are written through it.
         /// </summary>
         private Entities db = new Entities();

         public ActionResult Index(int? i)
         {
             // Requires "username" in session; if it is absent, ToString throws before any query
             // runs.
             var username = Session["username"].ToString();
             // Convert.ToInt32 turns a missing session value into 0.
             int userid = Convert.ToInt32(Session["userid"]);
             int faculty_id = Convert.ToInt32(Session["faculty_id"]);
             int dept_id = Convert.ToInt32(Session["dept_id"]);
             int program_id = Convert.ToInt32(Session["program_id"]);
             //select list for faculty and department and programme
             int pageSize = 100; 
             int start_row = 1;
             // A null page number converts to 0, so null and 1 both keep start_row at 1; page 3
             // gives ((3 - 1) * 100) + 1 = 201, the row number the view shows first.
             int displayrec = Convert.ToInt32(i);
             if (displayrec > 1)
             {
                 start_row = ((displayrec - 1) * pageSize) + 1;
             }
             ViewBag.start_row = start_row;

             // The whole table is loaded and then filtered in memory, so the list holds only the
             // session's faculty.
             var faculty_list = new SelectList(
          db.MASTER_FACULTY.ToList().Where(x => x.ID == faculty_id),
          "ID",
          "FACULTY_NAME"
           );
             ViewData["faculty_list"] = faculty_list;

             var dept_list = new SelectList(
          db.MASTER_DEPARTMENT.ToList().Where(x => x.FACULTY_ID == faculty_id && x.ID == dept_id),
          "ID",
          "DEPARTMENT_NAME"
           );
             ViewData["dept_list"] = dept_list;
             var program_list = new SelectList(
          db.MASTER_ACADEMIC_PROGRAM.ToList().Where(x => x.DEPARTMENT_ID == dept_id && x.ID == program_id),
          "ID",
          "PROGRAM_NAME"
           );
             ViewData["program_list"] = program_list;

             var semester_list = new SelectList(
         db.MASTER_SEMESTER.ToList(),
         "ID",
         "SEMESTER_NAME"
          );
             ViewData["semester_list"] = semester_list;
             // SelectListItem.Value is a string, so years sort as text in descending order.
             var list_years = new SelectList(
         db.MASTER_YEAR.ToList(),
         "YEAR_NAME",
         "YEAR_NAME"
          ).OrderByDescending(x => x.Value);
             ViewData["exam_year"] = list_years;
            
             // The first active committee headed by this user supplies the PROGRAM_ID and YEAR
             // that scope the course query.
             var ex_committee = db.ACA_EXAM_COMMITTEE.Where(x => x.COMMITTEE_HEAD == username && x.STATUS == 1).FirstOrDefault();
             if (ex_committee == null)
             {
                 // A user who heads no committee gets an empty first page, with the select lists
                 // still filled.
                 return View(new System.Collections.Generic.List<ExammarksModel>().ToPagedList(i ?? 1, pageSize));
             }
             // Returns one row per course code among supplementary section courses (IS_SUPPLE=1).
             // Because 'Submited' sorts after 'Pending', MAX marks the first examiner Submited if
             // any student row is submitted, while MIN marks the second and third examiners
             // Submited only if every row is.
             var result = db.Database.SqlQuery<ExammarksModel>(" SELECT MIN(T2.ORDER_BY) AS ORDER_BY,MIN(T2.ID) AS ID,T2.COURSE_CODE,MAX(T2.COURSE_NAME) AS COURSE_NAME,MAX(T3.PROGRAM_NAME) AS PROGRAM_NAME,MAX(CASE WHEN T4.IS_FINAL_FIRST_EXAMINER = 2 THEN 'Submited' ELSE 'Pending' END) AS FIRST_EXAMINER_STATUS, MIN(CASE WHEN T4.IS_FINAL_SECOND_EXAMINER = 2 THEN 'Submited' ELSE 'Pending' END) AS SECOND_EXAMINER_STATUS, MIN(CASE WHEN T4.IS_FINAL_THIRD_EXAMINER = 2 THEN 'Submited' ELSE 'Pending' END) AS THIRD_EXAMINER_STATUS FROM MASTER_SECTION_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE = T2.COURSE_CODE INNER JOIN ACA_SEMESTER_STD_COURSE T4 ON T1.COURSE_CODE = T4.COURSE_CODE AND T4.YEAR = T1.YEAR AND T2.PROGRAM_ID = T4.PROGRAM_ID INNER JOIN MASTER_ACADEMIC_PROGRAM T3 ON T2.PROGRAM_ID = T3.ID WHERE T2.PROGRAM_ID={0} AND T1.IS_SUPPLE=1 AND T2.YEAR={1} GROUP BY T2.COURSE_CODE ORDER BY ORDER_BY ASC", ex_committee.PROGRAM_ID, ex_committee.YEAR).ToList();
            
             // The full result is fetched first, then paged in memory at 100 rows per page.
             return View(result.ToPagedList(i ?? 1, pageSize));
           
            
         }

        

         //create method

         public ActionResult Create(int? id)
         {
           
             string username = Session["username"].ToString();
             int userid = Convert.ToInt32(Session["userid"]);
             int faculty_id = Convert.ToInt32(Session["faculty_id"]);
             int dept_id = Convert.ToInt32(Session["dept_id"]);
             int program_id = Convert.ToInt32(Session["program_id"]);

             // A null id becomes 0.
             id = Convert.ToInt32(id);
             ViewBag.examinar_no = 1;

             // The course must match the id and the session's faculty, department and program, or
             // the action returns 404.
             var courses = db.Database.SqlQuery<ExammarksModel>(" SELECT T1.ID,T1.EXAMINER_QTY,T1.INTERNAL_MARKS,T1.THEORY_MARKS,T1.COURSE_TYPE,T1.FULL_MARKS,T1.COURSE_CODE,T1.COURSE_NAME,T2.PROGRAM_NAME,T3.SEMESTER_NAME,T1.YEAR FROM MASTER_COURSE T1 INNER JOIN MASTER_SEMESTER T3 ON T1.SEMESTER_ID=T3.ID INNER JOIN MASTER_ACADEMIC_PROGRAM T2 ON T1.PROGRAM_ID=T2.ID WHERE T1.ID={0} AND T1.FACULTY_ID={1} AND T1.DEPARTMENT_ID={2} AND T1.PROGRAM_ID={3} ", id, faculty_id, dept_id, program_id).FirstOrDefault();
             if (courses == null)
             {
                 return HttpNotFound();
             }
             var course_code = "";
             int year = 0;
             if (courses != null)
             {
                 course_code = courses.COURSE_CODE;
                 year = courses.YEAR;

             }

             ViewBag.course_details = courses;

             // Mark rows are matched by course code and year with IS_SPL=1, and each is joined to
             // its semester offer row to get STUDENT_ID.
             var exam_markes = db.Database.SqlQuery<ExammarksModel>(" SELECT T1.ID,T1.THIRD_EXAMINER_NEED,T1.COURSE_CODE,T1.IS_FINAL,T1.IS_FINAL_FIRST_EXAMINER,T1.IS_FINAL_SECOND_EXAMINER,T1.IS_FINAL_THIRD_EXAMINER,T1.FIRST_EXAMINER_MARKS,T1.INTERNAL_MARKS,T1.SECOND_EXAMINER_MARKS,T1.THIRD_EXAMINER_MARKS,T2.STUDENT_ID FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T1.SEMESTER_STUDENT_ID=T2.ID WHERE T1.COURSE_CODE={0} AND T1.IS_SPL=1 AND T1.YEAR={1}", course_code, year).ToList();
             // This row is looked up by course code, year and THIRD_EXAMINER_NEED = 1 only,
             // without the IS_SPL condition used above.
             var final_compile = db.ACA_SEMESTER_STD_COURSE.FirstOrDefault(x => x.COURSE_CODE == course_code && x.YEAR == year && x.THIRD_EXAMINER_NEED == 1);

             // The status flags come from the first mark row only. With no rows, IS_FINAL stays
             // null and the examiner flags convert to 0.
             ViewBag.final_compile = exam_markes.FirstOrDefault()?.IS_FINAL;
             ViewBag.first_examiner_final = Convert.ToInt32(exam_markes.FirstOrDefault()?.IS_FINAL_FIRST_EXAMINER);
             ViewBag.second_examiner_final = Convert.ToInt32(exam_markes.FirstOrDefault()?.IS_FINAL_SECOND_EXAMINER);
             ViewBag.third_examiner_final = Convert.ToInt32(exam_markes.FirstOrDefault()?.IS_FINAL_THIRD_EXAMINER);

             if (final_compile != null)
             {

                 // Set to 1 when any row for this course and year needs a third examiner;
                 // otherwise set to 0.
                 ViewBag.third_examiner_need = Convert.ToInt32(final_compile.THIRD_EXAMINER_NEED);
             }
             else
             {
                 ViewBag.third_examiner_need = 0;
             }

             return View(exam_markes);
         }

        
         [HttpPost]
         [ValidateAntiForgeryToken]
         public ActionResult Create([Bind(Include = "ID,SEMESTER_STUDENT_ID,COURSE_CODE,COURSE_REGISTRATION_DATE,COURSE_TYPE,SUPL_INTERNAL_MARKS,FINAL_MARK,QUIZ_TEST,CLASS_TEST,ATTENDANCE,BEHAVIOR,PRESENTATION,ASSIGNMENT,LAB_TEST,PROJECT,PERFORMANCE,THEORETICAL,PRATICAL,OTHER,EXTERNAL_THESIS_EVALUTION,SUPERVISOR_THESIS_EVALUTION,REPORTED,REMARKS,SESSIONAL_FINAL,IS_FINAL,TOTAL_MARKS,LETTER_GRADE,GRADE_POINT,CREDIT_EARNED,STATUS,CREDIT_ATTEMPED,HEAD_STATUS,DEAN_STATUS,SECRETARY_STATUS,VC_STATUS,TOTAL_DAYS,PRESENT,ABSENT,IS_ATT_FINAL,PROGRAM_ID,SEMESTER_ID,YEAR,SESSION_ID,BATCH_ID,LEVEL_ID,SCHEDULE_ID,SECTION_ID,APPROVE,IS_SPL,IS_SPL_FINAL,SPL_HEAD,SPL_DEAN,IS_SPL_PUBLISH,IS_SUPPLE,IS_SUPPLE_FINAL,SUPPLE_HEAD,SUPPLE_DEAN,IS_SUPPLE_PUBLISH,SPL_SEC,IMP_RTK_STATUS,IS_FINAL_FIRST_EXAMINER,INTERNAL_MARKS,FIRST_EXAMINER_MARKS,SECOND_EXAMINER_MARKS,IS_FINAL_SECOND_EXAMINER,THIRD_EXAMINER_MARKS,AVG_MARKS,THIRD_EXAMINER_NEED,IS_FINAL_THIRD_EXAMINER,FIRST_SUPL_MARKS,SECOND_SUPL_MARKS,THIRD_SUPL_MARKS,IS_FINAL_FIRST_SUPLI,IS_FINAL_SECOND_SUPLI,IS_FINAL_THIRD_SUPLI,MID_TERM_MARK,TOTAL_MARKS_SUPL,LETTER_GRADE_SUPL,GRADE_POINT_SUPL,CREDIT_EARNED_SUPL,INTERNAL_MARKS_SECOND_EXAMINER,INTERNAL_MARKS_FIRST_EXAMINER")] ACA_SEMESTER_STD_COURSE aCA_SEMESTER_STD_COURSE)
         {
             // IS_SUPPLE_FINAL is set to 2 when marks are finalised and to 1 when they still go to
             // a third examiner.
             int final_marks = 2;
             int needs_third =1;
             int examinar_qty = Convert.ToInt32(Request["examinar_qty"]);

             int examiner_no = Convert.ToInt32(Request["examiner_no"]);

             int is_final = Convert.ToInt32(Request["is_final"]);

             var method = Request["ID[]"];

             // Repeated form fields with the same name arrive joined by commas, so ID[]=5 and
             // ID[]=9 give "5,9", which splits into ["5","9"]. Each array below is read at the
             // same index, so the view must post them in the same order and count.
             string[] keys = method.Split(",".ToArray());

             var avg_marks = Request["avg_marks[]"];

             var total_marks = Request["total_marks[]"];

             var internal_marks = Request["INTERNAL_MARKS[]"];

             var third_examiner_need = Request["THIRD_EXAMINER_NEED[]"];

             string[] pass = avg_marks.Split(",".ToArray());
             string[] total = total_marks.Split(",".ToArray());

             string[] internal_m = internal_marks.Split(",".ToArray());

             string[] third_examiner = third_examiner_need.Split(",".ToArray());

             //get count for keys 
             int count = keys.Count();

             string username = Session["username"].ToString();
             // Only an active committee head may save, and everyone else gets 403.
             var ex_committee = db.ACA_EXAM_COMMITTEE.Where(x => x.COMMITTEE_HEAD == username && x.STATUS == 1).FirstOrDefault();
             if (ex_committee == null)
             {
                 return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
             }

             // Validation covers only the bound entity; the posted arrays are parsed without
             // checks.
             if (ModelState.IsValid)
             {
                 for (int i = 0; i < count; i++)
                 {
                     // The bound entity's ID field holds the current key, and the query below
                     // reads it.
                     aCA_SEMESTER_STD_COURSE.ID = Convert.ToInt32(keys[i].ToString().Trim());

                     // The row must belong to the committee's program and year. A mismatch returns
                     // 403 partway through, after earlier rows have been saved, because
                     // SaveChanges runs once per row.
                     var update_marks = db.ACA_SEMESTER_STD_COURSE.Where(c => c.ID == aCA_SEMESTER_STD_COURSE.ID && c.PROGRAM_ID == ex_committee.PROGRAM_ID && c.YEAR == ex_committee.YEAR).FirstOrDefault();
                     if (update_marks == null)
                     {
                         return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
                     }
                     // Average and total must be integer strings; a value such as "72.5" makes
                     // Convert.ToInt32 throw.
                     update_marks.SUPL_AVG_MARKS = Convert.ToInt32(pass[i].ToString().Trim());
                     update_marks.IS_SUPPLE_FINAL = is_final;
                     update_marks.SUPL_INTERNAL_MARKS = internal_m[i].ToString().Trim(); ;
                     update_marks.TOTAL_MARKS_SUPL = Convert.ToInt32(total[i].ToString().Trim());
                     //if the is final is 2 then subpplimany exam mark sumbited for exam committee
                     //then need to update grade letter grade point
                     if (is_final == 2)
                     {
                         //get minimum marks and maximum marks to get grade 
                         var get_marks = db.GRADE_SHEET_DETAIL.Where(x => x.MINIMUM_MARKS <= update_marks.TOTAL_MARKS_SUPL && x.MAXIMUM_MARKS >= update_marks.TOTAL_MARKS_SUPL).FirstOrDefault();
                         // Every total must fall inside a band. For example, if a band has
                         // MINIMUM_MARKS 60 and MAXIMUM_MARKS 69, a total of 65 takes that band's
                         // grade point and letter.
                         update_marks.GRADE_POINT_SUPL = Convert.ToDecimal(get_marks.GRADE_POINT);
                         update_marks.LETTER_GRADE_SUPL = get_marks.LETTER_GRADE;
                         // A grade point above 0 earns the credit attempted; a grade point of 0
                         // earns 0 credit.
                         update_marks.CREDIT_EARNED_SUPL = get_marks.GRADE_POINT > 0 ? update_marks.CREDIT_ATTEMPED : 0;
                         //change the supl final only for this case other wise sent for third examiner  
                         update_marks.IS_SUPPLE_FINAL = final_marks;

                     }
                     else
                     {
                         // When not final, the row is left in the third-examiner stage, and the
                         // form's per-row value decides whether a third examiner is needed.
                         update_marks.IS_SUPPLE_FINAL = needs_third;
                         //update third examiner needs for examination committe 
                         update_marks.THIRD_SUPLI_NEED = Convert.ToInt32(third_examiner[i].ToString().Trim());
                     }
                     // Saving inside the loop commits each row on its own, so a later failure does
                     // not undo earlier rows.
                     db.SaveChanges();
                 }

                 return RedirectToAction("Index");

             };

             // Reached only when model validation fails; the bound entity is shown again.
             return View(aCA_SEMESTER_STD_COURSE);
         }

         /// <summary>
         /// Filter values come from the request, and a missing one converts to 0. A filter of 0
         /// matches every course through "{n} IN (0, column)"; SEMESTER_ID=3 keeps only semester-3
         /// courses. PROGRAM_ID can only narrow results inside the committee's own program.
         /// </summary>
         public JsonResult get_courses(MASTER_COURSE mASTER_COURSE, int id = 0)
         {
             var username = Session["username"].ToString();
             int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
             int dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
             int program_id = Convert.ToInt32(Request["PROGRAM_ID"]);
             int semester_id = Convert.ToInt32(Request["SEMESTER_ID"]);
             int year = Convert.ToInt32(Request["YEAR"]);

             var ex_committee = db.ACA_EXAM_COMMITTEE.Where(x => x.COMMITTEE_HEAD == username && x.STATUS == 1).FirstOrDefault();
             if (ex_committee == null)
             {
                 // Users who head no committee get an empty JSON array instead of an error.
                 return Json(new System.Collections.Generic.List<ExammarksModel>(), JsonRequestBehavior.AllowGet);
             }
             var result = db.Database.SqlQuery<ExammarksModel>(" SELECT MIN(T2.ORDER_BY) AS ORDER_BY,MIN(T2.ID) AS ID,T2.COURSE_CODE,MAX(T2.COURSE_NAME) AS COURSE_NAME,MAX(T3.PROGRAM_NAME) AS PROGRAM_NAME,MAX(CASE WHEN T4.IS_FINAL_FIRST_EXAMINER = 2 THEN 'Submited' ELSE 'Pending' END) AS FIRST_EXAMINER_STATUS, MIN(CASE WHEN T4.IS_FINAL_SECOND_EXAMINER = 2 THEN 'Submited' ELSE 'Pending' END) AS SECOND_EXAMINER_STATUS, MIN(CASE WHEN T4.IS_FINAL_THIRD_EXAMINER = 2 THEN 'Submited' ELSE 'Pending' END) AS THIRD_EXAMINER_STATUS FROM MASTER_SECTION_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE = T2.COURSE_CODE INNER JOIN ACA_SEMESTER_STD_COURSE T4 ON T1.COURSE_CODE = T4.COURSE_CODE AND T4.YEAR = T1.YEAR AND T2.PROGRAM_ID = T4.PROGRAM_ID INNER JOIN MASTER_ACADEMIC_PROGRAM T3 ON T2.PROGRAM_ID = T3.ID WHERE T2.PROGRAM_ID={0} AND T1.IS_SUPPLE=1 AND T2.YEAR={1} AND {2} IN (0, T2.FACULTY_ID) AND {3} IN (0, T2.DEPARTMENT_ID) AND {4} IN (0, T2.PROGRAM_ID) AND {5} IN (0, T2.SEMESTER_ID) AND {6} IN (0, T2.YEAR) GROUP BY T2.COURSE_CODE ORDER BY ORDER_BY ASC", ex_committee.PROGRAM_ID, ex_committee.YEAR, faculty_id, dept_id, program_id, semester_id, year).ToList();
             return Json(result, JsonRequestBehavior.AllowGet);
         }
       
          /// <summary>
          /// Returns every department of the posted faculty; a missing FACULTY_ID becomes 0.
          /// </summary>
          public JsonResult get_dept()
        {
            var faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            var dept = db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList();
            return Json(dept, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the programs that match both the posted faculty and the posted department.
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
