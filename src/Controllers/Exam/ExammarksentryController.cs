/*
 * Lets a course's teachers enter, import and export per-student exam marks. Each user acts as
 * first, second or third examiner according to whether the session user name equals MAIN_TEACHER,
 * SUB_TEACHER or SUB_TEACHER_2 on the course's section row. Index lists the courses the user
 * teaches. Create (GET) loads one course's students and the user's examiner number, and the Create
 * POST writes the posted marks back row by row after is_examiner confirms the role. ExportExcel
 * and ExportPdf build per-examiner mark lists through GetStudetns, secondexaminer_marks and
 * thirdexaminer_marks, and Importmarks reads a spreadsheet back into the same columns. All actions
 * share the one Entities context in db, and many of them read Session["username"], so the session
 * must hold a user name before they are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using IUMS.Entities;
using DRAVATRO.Library;
using System.IO;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Data;
using System.Data.OleDb;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using DRAVATRO.Models;
using PagedList;
using IUMS.Filter;
using Rotativa;
using DRAVATRO.Models.Exam;


namespace DRAVATRO.Controllers.Exam
{
    /// <summary>
    /// Applies UserAuthenticationFilter to every action of this controller.
    /// </summary>
    [UserAuthenticationFilter]
    public class ExammarksentryController : Controller
    {
        /// <summary>
        /// One Entities context per controller instance; every query and SaveChanges in the actions
        /// goes through it, and Dispose at the end releases it.
        /// </summary>
        private IUMS.Entities.Entities db = new IUMS.Entities.Entities();

        // GET: ExammarksentryController
        public ActionResult Index(int? i)
        {
            // Convert.ToInt32 turns a missing session value into 0, while
            // Session["username"].ToString() below throws if no user name is stored.
            int program_id = Convert.ToInt32(Session["program_id"]);
            int faculty_id = Convert.ToInt32(Session["faculty_id"]);
            int dept_id = Convert.ToInt32(Session["dept_id"]);
            string user_name =  Session["username"].ToString();


            // Each master table is loaded in full with ToList and then filtered in memory. The
            // faculty and department drop-downs hold only the user's own faculty and department,
            // and the program list only programs of the user's department.
            var faculty_list = new SelectList(db.MASTER_FACULTY.ToList().Where(x => x.ID == faculty_id), "ID", "FACULTY_NAME");
            ViewData["faculty_list"] = faculty_list;
            var dept_list = new SelectList(db.MASTER_DEPARTMENT.ToList().Where(x => x.FACULTY_ID == faculty_id && x.ID == dept_id), "ID", "DEPARTMENT_NAME");
            ViewData["dept_list"] = dept_list;
            var program_list = new SelectList(db.MASTER_ACADEMIC_PROGRAM.ToList().Where(x => x.DEPARTMENT_ID == dept_id), "ID", "PROGRAM_NAME");
            ViewData["program_list"] = program_list;
            var semester_list = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");
            ViewData["semester_list"] = semester_list;
            // Years and sessions are ordered by the option Value text in descending order, so
            // values are compared as strings.
            var exam_year = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME").OrderByDescending(x => x.Value);
            ViewData["exam_year"] = exam_year;
            var aca_session = new SelectList(db.MASTER_APPLICANT_SESSION.ToList(), "ID", "APPLICANT_SESSION").OrderByDescending(x => x.Value);
            ViewData["aca_session"] = aca_session;
            var level_id =  new SelectList(db.MASTER_LEVEL.ToList(),"ID","LEVEL_NAME").OrderBy(x => x.Value);
            ViewData["level_id"] = level_id;

            


            // Row number shown for the first row of the page, at 100 rows per page. For page 3,
            // counter = (3 - 1) * 100 + 1 = 201; a missing page or page 1 leaves it at 1.
            int size = 100;
            int p = Convert.ToInt32(i);
            int counter = 1;
            if (p > 1) { counter = ((p - 1) * size) + 1;}
            ViewBag.start_row = counter;

            // Optional filters from the query string or form; an empty or absent value adds no
            // condition.
            var semester_id = Request["SEMESTER_ID"];
            var program_id_condition = Request["PROGRAM_ID"];
            var year = Request["YEAR"];

            string condi = "";
            string WHERE1 = "";
            string WHERE3 = "";
            string WHERE4 = "";

            // Parameters for SqlQuery in placeholder order. Slots 0 to 2 hold the same '%user%'
            // pattern for the three teacher columns, so the user name matches as a substring in
            // any of them.
            var query_params = new List<object>();
            query_params.Add("%" + user_name + "%");
            query_params.Add("%" + user_name + "%");
            query_params.Add("%" + user_name + "%");

            // Each optional filter takes the next placeholder number from the current parameter
            // count before its value is added, keeping placeholder and value aligned. With
            // semester and program set, condi becomes ' AND T2.SEMESTER_ID={3} AND
            // T2.PROGRAM_ID={4}'.
            if (!string.IsNullOrEmpty(semester_id))
            {
                WHERE1 = " AND T2.SEMESTER_ID={" + query_params.Count + "}";
                query_params.Add(semester_id);
            }

            if (!string.IsNullOrEmpty(year))
            {
                WHERE3 = " AND T2.YEAR={" + query_params.Count + "}";
                query_params.Add(year);
            }

            if (!string.IsNullOrEmpty(program_id_condition))
            {
                WHERE4 = " AND T2.PROGRAM_ID={" + query_params.Count + "}";
                query_params.Add(program_id_condition);
            }

            condi = WHERE1 + WHERE3 + WHERE4;

            // Entity Framework turns the {n} placeholders into command parameters from
            // query_params. T2 is MASTER_COURSE, so the filters apply to the course's own
            // semester, year and program. The whole result is loaded before ToPagedList cuts out
            // the requested 100-row page, with a null page treated as page 1.
            var student = db.Database.SqlQuery<ExammarksModel>(" SELECT T2.ID,T2.COURSE_CODE,T2.COURSE_NAME FROM MASTER_SECTION_COURSE T1 INNER JOIN MASTER_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE WHERE (T1.MAIN_TEACHER LIKE {0} OR T1.SUB_TEACHER LIKE {1} OR SUB_TEACHER_2 LIKE {2})" + condi, query_params.ToArray()).ToList();
            IPagedList<ExammarksModel> reg_list = student.ToPagedList(i ?? 1, size);
            return View(reg_list);



        }

        // GET: ExammarksentryController/Details/5
        public ActionResult Details(decimal id)
        {
            // Looks the row up by primary key; a missing row gives 404.
            ACA_SEMESTER_STD_COURSE aCA_SEMESTER_STD_COURSE = db.ACA_SEMESTER_STD_COURSE.Find(id);
            if (aCA_SEMESTER_STD_COURSE == null)
            {
                return HttpNotFound();
            }
            return View(aCA_SEMESTER_STD_COURSE);
        }

        // GET: ExammarksentryController/Create
        public ActionResult Create(int? id)
        {
            int program_id = Convert.ToInt32(Session["program_id"]);
            int faculty_id = Convert.ToInt32(Session["faculty_id"]);
            int dept_id = Convert.ToInt32(Session["dept_id"]);
            string user_name = Session["username"].ToString();

            // examiner_no and is_final stay 0 when the user holds none of the three teacher names
            // for this course.
            int examiner_no = 0;
            int need_3rd = 0;
            int is_final = 0;

            // Loads the course with its program, semester and section teachers. FirstOrDefault
            // keeps one row, so when a course code has several section rows only the first
            // returned row's teachers are compared.
            var course_details = db.Database.SqlQuery<ExammarksModel>(" SELECT T1.EXAMINER_QTY,T1.INTERNAL_MARKS,T1.THEORY_MARKS,T1.COURSE_TYPE,T1.FULL_MARKS,T1.ID,T1.COURSE_CODE,T1.COURSE_NAME,T2.PROGRAM_NAME,T3.SEMESTER_NAME,T1.YEAR,T4.MAIN_TEACHER,T4.SUB_TEACHER,T4.SUB_TEACHER_2 FROM MASTER_COURSE T1  INNER JOIN MASTER_SEMESTER T3 ON T1.SEMESTER_ID=T3.ID  INNER JOIN MASTER_ACADEMIC_PROGRAM T2 ON T1.PROGRAM_ID=T2.ID INNER JOIN MASTER_SECTION_COURSE T4 ON T1.COURSE_CODE=T4.COURSE_CODE WHERE T1.ID='" + id + "' ").FirstOrDefault();
            if (course_details == null)
            {
                return HttpNotFound();
            }
            // The third examiner works only on rows flagged THIRD_EXAMINER_NEED = 1; every other
            // user sees the rows with the flag 0.
            if (course_details.SUB_TEACHER_2 == user_name) { need_3rd = 1; }

            var COURSE_CODE = course_details.COURSE_CODE;
            var YEAR = course_details.YEAR;
            ViewBag.course_details = course_details;

            // Students taking this course code in the course's year, split by that flag;
            // COURSE_CODE goes in as parameter {0}.
            var student_list = db.Database.SqlQuery<ExammarksModel>(" SELECT T1.ID,T1.COURSE_CODE,T1.IS_FINAL_FIRST_EXAMINER,T1.IS_FINAL_SECOND_EXAMINER,T1.IS_FINAL_THIRD_EXAMINER,T1.FIRST_EXAMINER_MARKS,T1.INTERNAL_MARKS,T1.SECOND_EXAMINER_MARKS,T1.THIRD_EXAMINER_MARKS,T2.STUDENT_ID FROM ACA_SEMESTER_STD_COURSE T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T1.SEMESTER_STUDENT_ID=T2.ID WHERE T1.COURSE_CODE={0} AND T1.YEAR=" + YEAR + " AND T1.THIRD_EXAMINER_NEED='" + need_3rd  + "'", COURSE_CODE).ToList();
            // The examiner number follows the first matching teacher column, in the order main,
            // sub, sub 2. is_final is read from the first student row only, and is 0 when the list
            // is empty.
            if (course_details.MAIN_TEACHER == user_name)
            {
                examiner_no = 1;
                is_final = student_list.FirstOrDefault()?.IS_FINAL_FIRST_EXAMINER ?? 0;
            }
            else if (course_details.SUB_TEACHER == user_name)
            {
                examiner_no = 2;
                is_final = student_list.FirstOrDefault()?.IS_FINAL_SECOND_EXAMINER ?? 0;
            }
            else if (course_details.SUB_TEACHER_2 == user_name)
            {
                examiner_no = 3;
                is_final = student_list.FirstOrDefault()?.IS_FINAL_THIRD_EXAMINER ?? 0;
            }
            
            // The Create POST reads examiner_no, is_final and examinar_qty back from form fields
            // of those names.
            ViewBag.examinar_no = examiner_no;
            ViewBag.is_final = is_final;
	        return View(student_list);
        }

        // POST: ExammarksentryController/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "ID,SEMESTER_STUDENT_ID,COURSE_CODE,COURSE_REGISTRATION_DATE,COURSE_TYPE,SUPL_INTERNAL_MARKS,FINAL_MARK,QUIZ_TEST,CLASS_TEST,ATTENDANCE,BEHAVIOR,PRESENTATION,ASSIGNMENT,LAB_TEST,PROJECT,PERFORMANCE,THEORETICAL,PRATICAL,OTHER,EXTERNAL_THESIS_EVALUTION,SUPERVISOR_THESIS_EVALUTION,REPORTED,REMARKS,SESSIONAL_FINAL,IS_FINAL,TOTAL_MARKS,LETTER_GRADE,GRADE_POINT,CREDIT_EARNED,STATUS,CREDIT_ATTEMPED,HEAD_STATUS,DEAN_STATUS,SECRETARY_STATUS,VC_STATUS,TOTAL_DAYS,PRESENT,ABSENT,IS_ATT_FINAL,PROGRAM_ID,SEMESTER_ID,YEAR,SESSION_ID,BATCH_ID,LEVEL_ID,SCHEDULE_ID,SECTION_ID,APPROVE,IS_SPL,IS_SPL_FINAL,SPL_HEAD,SPL_DEAN,IS_SPL_PUBLISH,IS_SUPPLE,IS_SUPPLE_FINAL,SUPPLE_HEAD,SUPPLE_DEAN,IS_SUPPLE_PUBLISH,SPL_SEC,IMP_RTK_STATUS,IS_FINAL_FIRST_EXAMINER,INTERNAL_MARKS,FIRST_EXAMINER_MARKS,SECOND_EXAMINER_MARKS,IS_FINAL_SECOND_EXAMINER,THIRD_EXAMINER_MARKS,AVG_MARKS,THIRD_EXAMINER_NEED,IS_FINAL_THIRD_EXAMINER,FIRST_SUPL_MARKS,SECOND_SUPL_MARKS,THIRD_SUPL_MARKS,IS_FINAL_FIRST_SUPLI,IS_FINAL_SECOND_SUPLI,IS_FINAL_THIRD_SUPLI,MID_TERM_MARK,TOTAL_MARKS_SUPL,LETTER_GRADE_SUPL,GRADE_POINT_SUPL,CREDIT_EARNED_SUPL,INTERNAL_MARKS_SECOND_EXAMINER,INTERNAL_MARKS_FIRST_EXAMINER")] ACA_SEMESTER_STD_COURSE aCA_SEMESTER_STD_COURSE)
        {
            // Role and examiner count come from the posted form, not the database; is_examiner in
            // the loop is what ties examiner_no to the logged-in user for each row.
            int examinar_qty = Convert.ToInt32(Request["examinar_qty"]);
            int examiner_no = Convert.ToInt32(Request["examiner_no"]);
            int is_final = Convert.ToInt32(Request["is_final"]);

            // ASP.NET joins repeated form fields of one name with commas, so splitting on ','
            // gives one entry per student. Every marks list is matched to ID_LIST by position, so
            // the form must post the same number of values in the same order.
            var ID = Request["ID[]"];
            var ID_LIST = ID.Split(",".ToArray());

            var FIRST_EXAMINER_MARKS = Request["FIRST_EXAMINER_MARKS[]"];
            var SECOND_EXAMINER_MARKS = Request["SECOND_EXAMINER_MARKS[]"];
            var THIRD_EXAMINER_MARKS = Request["THIRD_EXAMINER_MARKS[]"];
            var INTERNAL_MARKS = Request["INTERNAL_MARKS[]"];
            var INTERNAL_MARKS1 = Request["INTERNAL_MARKS_FIRST_EXAMINER[]"];
            var INTERNAL_MARKS2 = Request["INTERNAL_MARKS_SECOND_EXAMINER[]"];

            var INTERNAL_MARKS1_LIST = new string[] { };
            var INTERNAL_MARKS2_LIST = new string[] { };
            var INTERNAL_MARKS_LIST = new string[] { };

            var FIRST_EXAMINER_MARKS_LIST = new string[] { };
            var SECOND_EXAMINER_MARKS_LIST = new string[] { };
            var THIRD_EXAMINER_MARKS_LIST = new string[] { };


            // Chooses which internal-marks field is read. With three examiners, the first and
            // second examiner each have their own column. Otherwise only the first examiner's
            // INTERNAL_MARKS[] is read, and other roles post no internal marks. Lists not chosen
            // stay empty and are never indexed.
            if (examinar_qty == 3 && examiner_no == 1)
            {
                INTERNAL_MARKS1_LIST = INTERNAL_MARKS1.Split(",".ToArray());
            }
            else if (examinar_qty ==3 && examiner_no == 2)
            {
                INTERNAL_MARKS2_LIST = INTERNAL_MARKS2.Split(",".ToArray());
            }
            else if(examiner_no ==1)
            {
                INTERNAL_MARKS_LIST = INTERNAL_MARKS.Split(",".ToArray());
            }

            // Only the posting examiner's own marks field is split; the other two lists stay
            // empty.
            if (examiner_no == 1)
            {
                FIRST_EXAMINER_MARKS_LIST = FIRST_EXAMINER_MARKS.Split(",".ToArray());
            }
            else if (examiner_no == 2)
            {
                SECOND_EXAMINER_MARKS_LIST = SECOND_EXAMINER_MARKS.Split(",".ToArray());
            }
            else if (examiner_no == 3)
            {
                THIRD_EXAMINER_MARKS_LIST = THIRD_EXAMINER_MARKS.Split(",".ToArray());
            }

            

            // The bound entity's ModelState decides whether any row is written at all.
            int exam_list = ID_LIST.Count();
            if (ModelState.IsValid)
            {
                // Each row is saved with its own SaveChanges, so a 403 answer or a conversion
                // error part way through leaves the earlier rows already updated.
                for (int i = 0; i < exam_list; i++)
                {
                    // The bound entity only carries the current ID between rows; the tracked row
                    // in data is what gets changed.
                    aCA_SEMESTER_STD_COURSE.ID = Convert.ToInt32(ID_LIST[i].ToString().Trim());
                    var data = db.ACA_SEMESTER_STD_COURSE.Where(c => c.ID == aCA_SEMESTER_STD_COURSE.ID).FirstOrDefault();
                    // The row must exist and its course code must name the user in the posted
                    // examiner slot; otherwise the request stops with 403.
                    if (data == null || !is_examiner(data.COURSE_CODE, examiner_no))
                    {
                        return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
                    }

                    // With examinar_qty 3 and examiner_no 2, INTERNAL_MARKS_SECOND_EXAMINER and
                    // SECOND_EXAMINER_MARKS are written. With examinar_qty 2 and examiner_no 1,
                    // INTERNAL_MARKS and FIRST_EXAMINER_MARKS are written. Examiner 3 writes only
                    // THIRD_EXAMINER_MARKS. Convert.ToDecimal throws on a blank or non-numeric
                    // entry.
                    if (examinar_qty == 3 && examiner_no == 1)
                    {
                        aCA_SEMESTER_STD_COURSE.INTERNAL_MARKS_FIRST_EXAMINER = Convert.ToDecimal(INTERNAL_MARKS1_LIST[i].ToString().Trim());
                        data.INTERNAL_MARKS_FIRST_EXAMINER = aCA_SEMESTER_STD_COURSE.INTERNAL_MARKS_FIRST_EXAMINER;
                    }
                    else if (examinar_qty == 3 && examiner_no == 2)
                    {
                        data.INTERNAL_MARKS_SECOND_EXAMINER = Convert.ToDecimal(INTERNAL_MARKS2_LIST[i].ToString().Trim());
                    }
                    else if (examiner_no == 1)
                    {
                        data.INTERNAL_MARKS = Convert.ToDecimal(INTERNAL_MARKS_LIST[i].ToString().Trim());
                    }

                    // is_final from the form is copied into the posting examiner's own final flag
                    // on every row.
                    if (examiner_no == 1)
                    {
                       data.IS_FINAL_FIRST_EXAMINER = is_final;
                       data.FIRST_EXAMINER_MARKS = Convert.ToDecimal(FIRST_EXAMINER_MARKS_LIST[i].ToString().Trim());
                     
                    }
                    else if (examiner_no == 2)
                    {
                        data.IS_FINAL_SECOND_EXAMINER = is_final;
                      
                        data.SECOND_EXAMINER_MARKS = Convert.ToDecimal(SECOND_EXAMINER_MARKS_LIST[i].ToString().Trim());
                       
                    }
                    else if (examiner_no == 3)
                    {
                        data.IS_FINAL_THIRD_EXAMINER = is_final;
                        data.THIRD_EXAMINER_MARKS = Convert.ToDecimal(THIRD_EXAMINER_MARKS_LIST[i].ToString().Trim());
                    }
                     
                    db.SaveChanges();
                }

                

                
                 // Success returns to the course list; an invalid model shows the view again with
                 // the bound entity.
                 return RedirectToAction("Index");
            }

            return View(aCA_SEMESTER_STD_COURSE);
        }
        // GET: ExammarksentryController/Edit/5
        public ActionResult Edit(decimal id)
        {
            // Same key lookup and 404 rule as Details.
            ACA_SEMESTER_STD_COURSE aCA_SEMESTER_STD_COURSE = db.ACA_SEMESTER_STD_COURSE.Find(id);
            if (aCA_SEMESTER_STD_COURSE == null)
            {
                return HttpNotFound();
            }
            return View(aCA_SEMESTER_STD_COURSE);
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "ID,SEMESTER_STUDENT_ID,COURSE_CODE,COURSE_REGISTRATION_DATE,COURSE_TYPE,SUPL_INTERNAL_MARKS,FINAL_MARK,QUIZ_TEST,CLASS_TEST,ATTENDANCE,BEHAVIOR,PRESENTATION,ASSIGNMENT,LAB_TEST,PROJECT,PERFORMANCE,THEORETICAL,PRATICAL,OTHER,EXTERNAL_THESIS_EVALUTION,SUPERVISOR_THESIS_EVALUTION,REPORTED,REMARKS,SESSIONAL_FINAL,IS_FINAL,TOTAL_MARKS,LETTER_GRADE,GRADE_POINT,CREDIT_EARNED,STATUS,CREDIT_ATTEMPED,HEAD_STATUS,DEAN_STATUS,SECRETARY_STATUS,VC_STATUS,TOTAL_DAYS,PRESENT,ABSENT,IS_ATT_FINAL,PROGRAM_ID,SEMESTER_ID,YEAR,SESSION_ID,BATCH_ID,LEVEL_ID,SCHEDULE_ID,SECTION_ID,APPROVE,IS_SPL,IS_SPL_FINAL,SPL_HEAD,SPL_DEAN,IS_SPL_PUBLISH,IS_SUPPLE,IS_SUPPLE_FINAL,SUPPLE_HEAD,SUPPLE_DEAN,IS_SUPPLE_PUBLISH,SPL_SEC,IMP_RTK_STATUS,IS_FINAL_FIRST_EXAMINER,INTERNAL_MARKS,FIRST_EXAMINER_MARKS,SECOND_EXAMINER_MARKS,IS_FINAL_SECOND_EXAMINER,THIRD_EXAMINER_MARKS,AVG_MARKS,THIRD_EXAMINER_NEED,IS_FINAL_THIRD_EXAMINER,FIRST_SUPL_MARKS,SECOND_SUPL_MARKS,THIRD_SUPL_MARKS,IS_FINAL_FIRST_SUPLI,IS_FINAL_SECOND_SUPLI,IS_FINAL_THIRD_SUPLI,MID_TERM_MARK,TOTAL_MARKS_SUPL,LETTER_GRADE_SUPL,GRADE_POINT_SUPL,CREDIT_EARNED_SUPL,INTERNAL_MARKS_SECOND_EXAMINER,INTERNAL_MARKS_FIRST_EXAMINER")] ACA_SEMESTER_STD_COURSE aCA_SEMESTER_STD_COURSE)
        {
            // Both the row's stored course code and the posted one must belong to the user in some
            // examiner role. A row can therefore neither be edited in another teacher's course nor
            // moved into one.
            var stored_course_code = db.ACA_SEMESTER_STD_COURSE.Where(c => c.ID == aCA_SEMESTER_STD_COURSE.ID).Select(c => c.COURSE_CODE).FirstOrDefault();
            if (stored_course_code == null || !is_examiner(stored_course_code, 0) || !is_examiner(aCA_SEMESTER_STD_COURSE.COURSE_CODE, 0))
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            }
            if (ModelState.IsValid)
            {
                // Marking the detached entity Modified makes SaveChanges write every mapped column
                // from the bound values.
                db.Entry(aCA_SEMESTER_STD_COURSE).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();


                return RedirectToAction("Index");
            }
            return View(aCA_SEMESTER_STD_COURSE);
        }

        // GET: ExammarksentryController/Delete/5
        public ActionResult Delete(decimal id)
        {
            ACA_SEMESTER_STD_COURSE aCA_SEMESTER_STD_COURSE = db.ACA_SEMESTER_STD_COURSE.Find(id);
            if (aCA_SEMESTER_STD_COURSE == null)
            {
                return HttpNotFound();
            }
            return View(aCA_SEMESTER_STD_COURSE);
        }

        // POST: ExammarksentryController/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(decimal id)
        {
            // A missing row gives 404 before the role check; deletion then needs the user in any
            // examiner role for the row's course.
            ACA_SEMESTER_STD_COURSE aCA_SEMESTER_STD_COURSE = db.ACA_SEMESTER_STD_COURSE.Find(id);
            if (aCA_SEMESTER_STD_COURSE == null)
            {
                return HttpNotFound();
            }
            if (!is_examiner(aCA_SEMESTER_STD_COURSE.COURSE_CODE, 0))
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            }
            db.ACA_SEMESTER_STD_COURSE.Remove(aCA_SEMESTER_STD_COURSE);
            db.SaveChanges();
            return RedirectToAction("Index");
        }

        // The logged-in user examines the course as examiner examiner_no (1, 2 or 3), or as any of them when it is 0.
        private bool is_examiner(string course_code, int examiner_no)
        {
            string user_name = Session["username"].ToString();
            // && binds tighter than ||, so each role test pairs its examiner_no check with its own
            // teacher column. With examiner_no 2, only SUB_TEACHER is compared.
            return db.MASTER_SECTION_COURSE.Any(s => s.COURSE_CODE == course_code && ((examiner_no == 0 || examiner_no == 1) && s.MAIN_TEACHER == user_name || (examiner_no == 0 || examiner_no == 2) && s.SUB_TEACHER == user_name || (examiner_no == 0 || examiner_no == 3) && s.SUB_TEACHER_2 == user_name));
        }

        /// <summary>
        /// Rows for the first examiner's export: course rows joined to their semester offer,
        /// filtered by the offer's YEAR, the course code and the third-examiner flag. The query
        /// runs when the foreach enumerates it, and null marks become 0. INTERNAL_MARKS here is
        /// taken from the first examiner's internal column.
        /// </summary>
        public IList<ExportExaminMarksModel> GetStudetns(int? need_3rd_examiner,string year,string course_code)
        {
             var students = from e in db.ACA_SEMESTER_STD_COURSE
                        join d in db.ACA_SEMESTER_OFFER_STD
                       on e.SEMESTER_STUDENT_ID equals  d.ID
                        
                       where d.YEAR == year
                       && e.COURSE_CODE == course_code
                       && e.THIRD_EXAMINER_NEED == need_3rd_examiner
                        select new
                        {
                           STUDENT_ID = d.STUDENT_ID,
                           FIRST_EXAMINER_MARKS = e.FIRST_EXAMINER_MARKS,
                           INTERNAL_MARKS = e.INTERNAL_MARKS_FIRST_EXAMINER,
                        };

             // Sorting by student id gives the export a stable row order, which Importmarks does
             // not rely on since it matches rows by student id.
             students = students.OrderBy(x => x.STUDENT_ID);

            IList<ExportExaminMarksModel> obj = new List<ExportExaminMarksModel>();
            foreach (var item in students)
            {
                obj.Add(new ExportExaminMarksModel
                {
                    STUDENT_ID = item.STUDENT_ID,
                    FIRST_EXAMINER_MARKS = item.FIRST_EXAMINER_MARKS ?? 0,
                    INTERNAL_MARKS = item.INTERNAL_MARKS ?? 0,

                });
            }
            return obj;
        }

        /// <summary>
        /// Same selection as GetStudetns, but with the second examiner's marks and internal column.
        /// </summary>
        public IList<Export2nddExaminMarksModel> secondexaminer_marks(int? need_3rd_examiner, string year, string course_code)
        {
            var students = from e in db.ACA_SEMESTER_STD_COURSE
                           join d in db.ACA_SEMESTER_OFFER_STD
                          on e.SEMESTER_STUDENT_ID equals d.ID

                           where d.YEAR == year
                           && e.COURSE_CODE == course_code
                           && e.THIRD_EXAMINER_NEED == need_3rd_examiner
                           select new
                           {
                               STUDENT_ID = d.STUDENT_ID,
                               SECOND_EXAMINER_MARKS = e.SECOND_EXAMINER_MARKS,
                               INTERNAL_MARKS = e.INTERNAL_MARKS_SECOND_EXAMINER,
                           };

            students = students.OrderBy(x => x.STUDENT_ID);

            IList<Export2nddExaminMarksModel> obj = new List<Export2nddExaminMarksModel>();
            foreach (var item in students)
            {
                obj.Add(new Export2nddExaminMarksModel
                {
                    STUDENT_ID = item.STUDENT_ID,
                    SECOND_EXAMINER_MARKS = item.SECOND_EXAMINER_MARKS ?? 0,
                    INTERNAL_MARKS = item.INTERNAL_MARKS ?? 0,

                });
            }
            return obj;
        }

        /// <summary>
        /// Same selection again, with only the third examiner's marks; this role has no
        /// internal-marks column.
        /// </summary>
        public IList<Export3rdExaminMarksModel> thirdexaminer_marks(int? need_3rd_examiner, string year, string course_code)
        {
            var students = from e in db.ACA_SEMESTER_STD_COURSE
                           join d in db.ACA_SEMESTER_OFFER_STD
                          on e.SEMESTER_STUDENT_ID equals d.ID

                           where d.YEAR == year
                           && e.COURSE_CODE == course_code
                           && e.THIRD_EXAMINER_NEED == need_3rd_examiner
                           select new
                           {
                               STUDENT_ID = d.STUDENT_ID,
                               THIRD_EXAMINER_MARKS = e.THIRD_EXAMINER_MARKS,

                           };

            students = students.OrderBy(x => x.STUDENT_ID);

            IList<Export3rdExaminMarksModel> obj = new List<Export3rdExaminMarksModel>();
            foreach (var item in students)
            {
                obj.Add(new Export3rdExaminMarksModel
                {
                    STUDENT_ID = item.STUDENT_ID,
                    THIRD_EXAMINER_MARKS = item.THIRD_EXAMINER_MARKS ?? 0,

                });
            }
            return obj;
        } 

        // GET: ExammarksentryController/ExportExcel/5
        public ActionResult ExportExcel(int? id)
        {
            // need_3rd becomes 1 only for the third examiner, so the export uses the same
            // THIRD_EXAMINER_NEED split as Create. A user in no role leaves examiner_no 0 and
            // binds no data source to the grid.
            int need_3rd = 0;
            int examiner_no = 0;
            var user_name =  Session["username"].ToString();
            string file_name = "";


            var course_details = db.Database.SqlQuery<ExammarksModel>(" SELECT T1.EXAMINER_QTY,T1.INTERNAL_MARKS,T1.THEORY_MARKS,T1.COURSE_TYPE,T1.FULL_MARKS,T1.ID,T1.COURSE_CODE,T1.COURSE_NAME,T2.PROGRAM_NAME,T3.SEMESTER_NAME,T1.YEAR,T4.MAIN_TEACHER,T4.SUB_TEACHER,T4.SUB_TEACHER_2 FROM MASTER_COURSE T1  INNER JOIN MASTER_SEMESTER T3 ON T1.SEMESTER_ID=T3.ID  INNER JOIN MASTER_ACADEMIC_PROGRAM T2 ON T1.PROGRAM_ID=T2.ID INNER JOIN MASTER_SECTION_COURSE T4 ON T1.COURSE_CODE=T4.COURSE_CODE WHERE T1.ID='" + id + "' ").FirstOrDefault();
            // Role decides the file-name prefix and which helper supplies rows, tested in the
            // order main, sub, sub 2.
            if (course_details.MAIN_TEACHER == user_name)
            {
                examiner_no = 1;
                file_name = "1st_examiner";
            }
            else if (course_details.SUB_TEACHER == user_name)
            {
                examiner_no = 2;
                file_name = "2nd_examiner";
            }
            else if (course_details.SUB_TEACHER_2 == user_name)
            {
                need_3rd = 1;
                examiner_no = 3;
                file_name = "3rd_examiner";
            }

            // The year passed to the helpers is the course's YEAR as text, compared there with the
            // offer table's YEAR.
            var COURSE_CODE = course_details.COURSE_CODE;
            var YEAR = course_details.YEAR;
            var EXAMINER_QTY = course_details.EXAMINER_QTY;

            // The GridView generates its columns from the public properties of the export model it
            // is bound to.
            var gv = new GridView();
            if (examiner_no == 1)
            {
                gv.DataSource = GetStudetns(need_3rd, YEAR.ToString(), COURSE_CODE);
            }
            else if (examiner_no == 2)
            {
                gv.DataSource = secondexaminer_marks(need_3rd, YEAR.ToString(), COURSE_CODE);
            }
            else if (examiner_no == 3)
            {
                gv.DataSource = thirdexaminer_marks(need_3rd, YEAR.ToString(), COURSE_CODE);
            }
            



            
            // For example, a second examiner gets 2nd_examiner_, then the course code, an
            // underscore and the user name, with .xls added below.
            string excel_name = file_name + "_" + COURSE_CODE + "_" + user_name;
            gv.DataBind();
            // The grid is rendered as HTML and sent under an .xls name with an Excel content type.
            // Response.End ends the request, so the View returned after it does not reach the
            // client.
            Response.ClearContent();
            Response.Buffer = true;
            Response.AddHeader("content-disposition", "attachment; filename=" + excel_name + ".xls");
            Response.ContentType = "application/ms-excel";
            Response.Charset = "";
            StringWriter sw = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);
            gv.RenderControl(htw);
            Response.Output.Write(sw.ToString());
            Response.Flush();
            Response.End();
            return View();
        }

        // Importmarks

        public ActionResult Importmarks()
        {
            
            return View();
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Importmarks([Bind(Include = "ID,SEMESTER_STUDENT_ID,COURSE_CODE,COURSE_REGISTRATION_DATE,COURSE_TYPE,SUPL_INTERNAL_MARKS,FINAL_MARK,QUIZ_TEST,CLASS_TEST,ATTENDANCE,BEHAVIOR,PRESENTATION,ASSIGNMENT,LAB_TEST,PROJECT,PERFORMANCE,THEORETICAL,PRATICAL,OTHER,EXTERNAL_THESIS_EVALUTION,SUPERVISOR_THESIS_EVALUTION,REPORTED,REMARKS,SESSIONAL_FINAL,IS_FINAL,TOTAL_MARKS,LETTER_GRADE,GRADE_POINT,CREDIT_EARNED,STATUS,CREDIT_ATTEMPED,HEAD_STATUS,DEAN_STATUS,SECRETARY_STATUS,VC_STATUS,TOTAL_DAYS,PRESENT,ABSENT,IS_ATT_FINAL,PROGRAM_ID,SEMESTER_ID,YEAR,SESSION_ID,BATCH_ID,LEVEL_ID,SCHEDULE_ID,SECTION_ID,APPROVE,IS_SPL,IS_SPL_FINAL,SPL_HEAD,SPL_DEAN,IS_SPL_PUBLISH,IS_SUPPLE,IS_SUPPLE_FINAL,SUPPLE_HEAD,SUPPLE_DEAN,IS_SUPPLE_PUBLISH,SPL_SEC,IMP_RTK_STATUS,IS_FINAL_FIRST_EXAMINER,INTERNAL_MARKS,FIRST_EXAMINER_MARKS,SECOND_EXAMINER_MARKS,IS_FINAL_SECOND_EXAMINER,THIRD_EXAMINER_MARKS,AVG_MARKS,THIRD_EXAMINER_NEED,IS_FINAL_THIRD_EXAMINER,FIRST_SUPL_MARKS,SECOND_SUPL_MARKS,THIRD_SUPL_MARKS,IS_FINAL_FIRST_SUPLI,IS_FINAL_SECOND_SUPLI,IS_FINAL_THIRD_SUPLI,MID_TERM_MARK,TOTAL_MARKS_SUPL,LETTER_GRADE_SUPL,GRADE_POINT_SUPL,CREDIT_EARNED_SUPL,INTERNAL_MARKS_SECOND_EXAMINER,INTERNAL_MARKS_FIRST_EXAMINER")] ACA_SEMESTER_STD_COURSE aCA_SEMESTER_STD_COURSE, HttpPostedFileBase file, int? id )
        {

            // The course query joins only student rows with IS_FINAL = 0, so a course with no
            // unfinalised row returns nothing; the role flags come from the first such row
            // returned.
            var user_name = Session["username"].ToString();
            int examiner_no = 0;
            int examinar_qty = 0;

            

            var ExamDetails = db.Database.SqlQuery<ExammarksModel>(" SELECT T5.IS_FINAL_FIRST_EXAMINER,T5.IS_FINAL_SECOND_EXAMINER,T5.IS_FINAL_THIRD_EXAMINER,T1.EXAMINER_QTY,T1.INTERNAL_MARKS,T1.THEORY_MARKS,T1.COURSE_TYPE,T1.FULL_MARKS,T1.ID,T1.COURSE_CODE,T1.YEAR,T1.PROGRAM_ID,T1.SEMESTER_ID,T4.MAIN_TEACHER,T4.SUB_TEACHER,T4.SUB_TEACHER_2 FROM MASTER_COURSE T1  INNER JOIN MASTER_SEMESTER T3 ON T1.SEMESTER_ID=T3.ID  INNER JOIN MASTER_ACADEMIC_PROGRAM T2 ON T1.PROGRAM_ID=T2.ID INNER JOIN MASTER_SECTION_COURSE T4 ON T1.COURSE_CODE=T4.COURSE_CODE INNER JOIN ACA_SEMESTER_STD_COURSE T5 ON T1.COURSE_CODE=T5.COURSE_CODE AND T5.IS_FINAL=0 WHERE T1.ID='" + id + "' ").FirstOrDefault();

            if (ExamDetails != null)
            {
                var course_code = ExamDetails.COURSE_CODE;
                var course_examiner_qty = ExamDetails.EXAMINER_QTY;
                var year = ExamDetails.YEAR.ToString();
                var program_id = ExamDetails.PROGRAM_ID;
                var semester_id = ExamDetails.SEMESTER_ID;

                var is_final = 0;

                // examinar_qty here picks the sheet layout. The first examiner always uses the
                // three-column layout. The second uses it only when the course's EXAMINER_QTY is
                // 3, and the two-column layout otherwise. The third always uses two columns.
                if (ExamDetails.MAIN_TEACHER == user_name)
                {
                    examiner_no = 1;
                    examinar_qty = 3;
                    is_final = ExamDetails.IS_FINAL_FIRST_EXAMINER;
                }
                else if (ExamDetails.SUB_TEACHER == user_name)
                {
                    examiner_no = 2;
                    if (course_examiner_qty == 3) { examinar_qty = 3; } else { examinar_qty = 2; }

                    is_final = ExamDetails.IS_FINAL_SECOND_EXAMINER;
                }
                else if (ExamDetails.SUB_TEACHER_2 == user_name)
                {
                    examiner_no = 3;
                    examinar_qty = 2;
                    is_final = ExamDetails.IS_FINAL_THIRD_EXAMINER;
                }
                // The upload is processed only while the role's final flag is below 2. A user in
                // no role keeps examiner_no 0, so rows are looked up but no mark column is
                // written.
                if (is_final < 2)
                {
                    if (file != null && file.ContentLength > 0)
                    {
                        // Starts Excel through COM to read the sheet. Excel and the copy saved
                        // under ~/UploadFile are closed, quit and deleted in the finally block,
                        // even when reading fails.
                        var excelApp = new Microsoft.Office.Interop.Excel.Application();
                        string filePath = Path.Combine(Server.MapPath("~/UploadFile"), Path.GetFileName(file.FileName));
                        // Declared outside the row loop, so a value not read for a row keeps its
                        // earlier value. With the two-column layout, internal_marks stays 0, and
                        // the second examiner's internal column is written as 0.
                        decimal internal_marks = 0;
                        decimal fe_marks = 0;

                        file.SaveAs(filePath);
                        try
                        {
                            Microsoft.Office.Interop.Excel.Workbook excelWorkBook = excelApp.Workbooks.Open(filePath);
                            string excelWorkBookName = excelWorkBook.Name;
                            int count = excelWorkBook.Worksheets.Count;
                            // Only the first worksheet is read; Excel's COM collections are
                            // numbered from 1.
                            Microsoft.Office.Interop.Excel.Worksheet excelWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)excelWorkBook.Worksheets[1];
                            string excelWorkSheetName = excelWorkSheet.Name;

                            //store the range of cell within this worksheet
                            Microsoft.Office.Interop.Excel.Range excelRange = excelWorkSheet.UsedRange;
                            int rows = excelRange.Rows.Count;
                            int collumn = excelRange.Columns.Count;

                            string student_id = "";


                            // Row 1 is skipped as a header. Each later row, up to the row count of
                            // UsedRange, is one student with the student id in column 1.
                            for (int i = 2; i <= rows; i++)
                            {
                                student_id = Convert.ToString(((Microsoft.Office.Interop.Excel.Range)excelWorkSheet.Cells[i, 1]).Value);

                                // The student must have a semester offer for the course's year,
                                // semester and program, and a row for this course code in that
                                // offer. Rows failing either lookup are skipped without a message.
                                var ACA_EXAM = db.ACA_SEMESTER_OFFER_STD.Where(x => x.YEAR == year && x.SEMESTER_ID == semester_id && x.PROGRAM_ID == program_id && x.STUDENT_ID == student_id).FirstOrDefault();
                                if (ACA_EXAM == null)
                                {
                                    continue;
                                }

                                decimal exam_id = Convert.ToDecimal(ACA_EXAM.ID);

                                var std_course = db.ACA_SEMESTER_STD_COURSE.Where(C => C.SEMESTER_STUDENT_ID == exam_id && C.COURSE_CODE == course_code).FirstOrDefault();
                                if (std_course == null)
                                {
                                    continue;
                                }

                                // Three-column layout: column 2 is internal marks and column 3 the
                                // examiner's marks. Two-column layout: column 2 is the examiner's
                                // marks.
                                if (examinar_qty == 3)
                                {
                                    internal_marks = Convert.ToDecimal(((Microsoft.Office.Interop.Excel.Range)excelWorkSheet.Cells[i, 2]).Value);
                                    fe_marks = Convert.ToDecimal(((Microsoft.Office.Interop.Excel.Range)excelWorkSheet.Cells[i, 3]).Value);
                                }
                                else if (examinar_qty == 2)
                                {
                                    fe_marks = Convert.ToDecimal(((Microsoft.Office.Interop.Excel.Range)excelWorkSheet.Cells[i, 2]).Value);
                                }

                                if (examiner_no == 1)
                                {
                                    std_course.INTERNAL_MARKS_FIRST_EXAMINER = internal_marks;
                                    std_course.FIRST_EXAMINER_MARKS = fe_marks;
                                }
                                else if (examiner_no == 2)
                                {

                                    std_course.INTERNAL_MARKS_SECOND_EXAMINER = internal_marks;
                                    std_course.SECOND_EXAMINER_MARKS = fe_marks;
                                }
                                else if (examiner_no == 3)
                                {
                                    std_course.THIRD_EXAMINER_MARKS = fe_marks;

                                }

                                // Each student's marks are saved as soon as the row is read.
                                db.SaveChanges();
                            }
                        }
                        finally
                        {
                            excelApp.Workbooks.Close();
                            excelApp.Quit();
                            System.IO.File.Delete(filePath);
                        }
                    }
                    else
                    {
                        // Shown when no file or an empty file was posted.
                        ViewBag.Message = "Please select file with .xls/.xlsx extension!";
                    }
                }
                else
                {
                    ViewBag.Message = "Sorry This Course Already Submitted!";
                }
            }
            else {
                // Reached when the course query returns nothing, including for an unknown id.
                ViewBag.Message = "Sorry This Course Already Published!";
            }
            return View();
        }

	 



        public ActionResult ExportPdf(int? id=0)
        {


            DRAVATRO.Library.QrcodeGenerator qrcode = new DRAVATRO.Library.QrcodeGenerator();

            // First throws when no course has this id.
            var course = db.MASTER_COURSE.Where(x => x.ID == id).First();
            // Lists only rows with THIRD_EXAMINER_NEED = 0, with the first examiner's marks.
            IList<ExportExaminMarksModel> reg_list = GetStudetns(0, course.YEAR.ToString(), course.COURSE_CODE);

            ViewBag.qr_img = qrcode.GenerateQR("text");

            string footerPath = Server.MapPath(@"~/Views/Shared/Report/Printfooter.html");
            string headerPath = Server.MapPath(@"~/Views/Shared/Report/Printheader.html");
            // wkhtmltopdf switches: the shared header and footer HTML files, and a centred 'Page x
            // of y' footer in which [page] and [toPage] are filled in per page.
            var customSwitches = string.Format("--header-html  \"{0}\" " + "--footer-center \"Page [page] of [toPage] \" --header-spacing \"0\" "
              + "--footer-html \"{1}\" "
              + "--footer-spacing \"10\" --footer-font-size \"10\" --header-font-size \"10\" ", headerPath, footerPath);


            // Renders the ExportPdf partial view to an A4 landscape PDF named blr_pdf.pdf; the
            // margins are top, right, bottom and left in millimetres.
            return new Rotativa.PartialViewAsPdf("ExportPdf", reg_list)
            {


                PageOrientation = Rotativa.Options.Orientation.Landscape,
                PageSize = Rotativa.Options.Size.A4,
                PageMargins = new Rotativa.Options.Margins(20, 12, 20, 13),
                CustomSwitches = customSwitches,
                FileName = "blr_pdf.pdf",
            };
        }

        public ActionResult Viewer(int? id)
        {
            // Builds an absolute http URL on the current host for ExportPdf with this id, which
            // the view loads.
            string authority = System.Web.HttpContext.Current.Request.Url.Authority;
            string path = "http://" + authority + "/Exammarksentry/ExportPdf";
            ViewBag.filePath = path + "/" + id;
            return View();
        }



        public JsonResult get_semester()
        {
            // A missing LEVEL_ID converts to 0.
            int level_id = Convert.ToInt32(Request["LEVEL_ID"]);

            // Returns every semester of the level as JSON; AllowGet lets the list be fetched with
            // a GET request.
            List<MASTER_SEMESTER> getSemester = db.MASTER_SEMESTER.Where(x => x.LEVEL_ID == level_id).ToList();
            return Json(getSemester, JsonRequestBehavior.AllowGet);
        }

     

        /// <summary>
        /// Disposes the shared context together with the controller.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
