/*
 * Serves the screens where an exam committee head assigns a main teacher and up to three sub
 * teachers to each course. Index and the GET Create first look up the active committee (STATUS 1)
 * headed by the session user, then use its year, and for Create also its program and semester, to
 * list course and teacher rows joined from MASTER_COURSE and MASTER_SECTION_COURSE. The POST
 * Create reads parallel comma-joined form fields and, for each course code and year, updates the
 * matching MASTER_SECTION_COURSE row or inserts a new one. The JSON actions return teacher search
 * results, department and program lists, and the course grid. All actions share one Entities
 * context per controller instance, released in Dispose, and several expect the session to hold
 * faculty_id, dept_id, program_id and username.
 */
using IUMS.Entities;
using PagedList;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using IUMS.Manager;
using IUMS.Filter;
using DRAVATRO.Models;
using DRAVATRO.Models.Exam;

namespace DRAVATRO.Controllers.Exam
{
    [UserAuthenticationFilter]
    public class AssignExaminerController : Controller
    {
        /// <summary>
        /// Created with the controller and used by every action for its queries and saves; Dispose
        /// releases it.
        /// </summary>
        private Entities db = new Entities();
        //
        // GET: /AssignExaminer/
        public ActionResult Index(int? i)
        {
            int faculty_id = 0,dept_id=0,program_id=0;
            string username = "";
           
            // Convert.ToInt32 turns a missing session value into 0, which matches no ID in the
            // filters below, but a missing username makes ToString throw a NullReferenceException.
            faculty_id = Convert.ToInt32(Session["faculty_id"]);
            dept_id = Convert.ToInt32(Session["dept_id"]);
            program_id = Convert.ToInt32(Session["program_id"]);
            username = Session["username"].ToString();

            // The page size here must stay in step with the size passed to ToPagedList at the end
            // of the method.
            int Row_No = 100;
            int page_no = Convert.ToInt32(i);
            int start = 1;
            // Pages 0 and 1 and a null page all start at row 1; for page 3 the start is ((3 - 1) *
            // 100) + 1 = 201.
            if (page_no > 1)
            {
                start = ((page_no - 1) * Row_No) + 1;
            }
            ViewBag.start_row = start;

            // Each table is loaded in full by ToList and then filtered in memory, so these lists
            // hold only the faculty, department and program stored in the session.
            ViewData["faculty_list"] = new SelectList(db.MASTER_FACULTY.ToList().Where(x => x.ID == faculty_id), "ID", "FACULTY_NAME");
            ViewData["dept_list"] = new SelectList(db.MASTER_DEPARTMENT.ToList().Where(x => x.FACULTY_ID == faculty_id && x.ID == dept_id), "ID", "DEPARTMENT_NAME");
            ViewData["program_list"] = new SelectList(db.MASTER_ACADEMIC_PROGRAM.ToList().Where(x => x.DEPARTMENT_ID == dept_id && x.ID == program_id), "ID", "PROGRAM_NAME");
            ViewData["semester_list"] = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");

            // OrderByDescending works on the item values as strings, so "9" sorts before "10", and
            // the result is a sequence of SelectListItem, not a SelectList.
            ViewData["exam_year"] = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME").OrderByDescending(x => x.Value);
            ViewData["aca_session"] = new SelectList(db.MASTER_APPLICANT_SESSION.ToList(), "ID", "APPLICANT_SESSION").OrderByDescending(x => x.Value);

            // Only the first active committee headed by this user is used; with none, an empty
            // paged list is returned so the view still gets a model.
            var committee_info = db.ACA_EXAM_COMMITTEE.Where(x=>x.COMMITTEE_HEAD == username && x.STATUS == 1).FirstOrDefault();
            if (committee_info == null)
            {
                return View(new List<ExaminerModel>().ToPagedList(i ?? 1, Row_No));
            }

            // The course list is filtered by the committee's year alone, and each row's ID is the
            // MASTER_SECTION_COURSE ID.
            var courses = db.Database.SqlQuery<ExaminerModel>("SELECT T2.ID,T1.COURSE_CODE,T2.MAIN_TEACHER,T2.SUB_TEACHER,T2.SUB_TEACHER_2,T2.SUB_TEACHER_3 FROM MASTER_COURSE T1 INNER JOIN MASTER_SECTION_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE WHERE T1.YEAR=" + committee_info.YEAR).ToList();

            // With 100 rows per page, page 2 shows rows 101 to 200 of the query result.
            var result = (courses).ToList().ToPagedList(i ?? 1, Row_No);
            return View(result);
        }

        // GET: /AssignExaminer/Details/5
        public ActionResult Details(decimal id)
        {
            // This action reads ACA_TEACHER_ASSIGN_TEMP, while Edit and DeleteConfirmed work on
            // MASTER_SECTION_COURSE.
            ACA_TEACHER_ASSIGN_TEMP aCA_TEACHER_ASSIGN_TEMP = db.ACA_TEACHER_ASSIGN_TEMP.Find(id);
            if (aCA_TEACHER_ASSIGN_TEMP == null)
            {
                return HttpNotFound();
            }

            return View(aCA_TEACHER_ASSIGN_TEMP);
        }

        public ActionResult Create()
        {
            int program_id = 0, faculty_id = 0, dept_id = 0;
            string username = "";
            program_id = Convert.ToInt32(Session["program_id"]);
            faculty_id = Convert.ToInt32(Session["faculty_id"]);
            dept_id = Convert.ToInt32(Session["dept_id"]);
            username = Session["username"].ToString();
            // The session IDs are passed as the selected values, so the form opens with the user's
            // own faculty, department and program chosen.
            ViewData["faculty_list"] = new SelectList(db.MASTER_FACULTY.ToList().Where(x => x.ID == faculty_id), "ID", "FACULTY_NAME", faculty_id);
            ViewData["dept_list"] = new SelectList(db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList(), "ID", "DEPARTMENT_NAME", dept_id);
            ViewData["program_list"] = new SelectList(db.MASTER_ACADEMIC_PROGRAM.Where(x => x.FACULTY_ID == faculty_id && x.DEPARTMENT_ID == dept_id).ToList(), "ID", "PROGRAM_NAME", program_id);
            ViewData["semester_list"] = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");

            ViewData["exam_year"] = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME").OrderByDescending(x => x.Value);

            var committee_info = db.ACA_EXAM_COMMITTEE.Where(x => x.COMMITTEE_HEAD == username && x.STATUS == 1).FirstOrDefault();
            if (committee_info == null)
            {
                ViewBag.course_list = new List<AssignExamminerModel>();
                return View();
            }
             // Unlike Index, the course rows here are narrowed by the committee's program, year
             // and semester.
             ViewBag.course_list = db.Database.SqlQuery<AssignExamminerModel>("SELECT T1.COURSE_CODE,T2.MAIN_TEACHER,T2.SUB_TEACHER,T2.SUB_TEACHER_2,T2.SUB_TEACHER_3 FROM MASTER_COURSE T1 INNER JOIN MASTER_SECTION_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE WHERE T1.PROGRAM_ID=" + committee_info.PROGRAM_ID + " AND T1.YEAR=" + committee_info.YEAR + " AND T1.SEMESTER_ID=" + committee_info.SEMESTER_ID).ToList();

            return View();
        }

        //
        // POST: /AssignExaminer/Create

        [HttpPost]
        [ValidateAntiForgeryToken]

        public ActionResult Create([Bind(Include = "ID,COURSE_CODE,MAIN_TEACHER,SUB_TEACHER,SUB_TEACHER_2,SUB_TEACHER_3,SECTION_ID,YEAR,DEPARTMENT_ID")] MASTER_SECTION_COURSE aCA_TEACHER_ASSIGN_TEMP)
        {
            int program_id = 0, faculty_id = 0, dept_id = 0, year = 0;
            int exam_semester = 0;
            string username = "";
            // Empty arrays are the default, so a teacher field missing from the form gives a count
            // of 0 and the Count() > 0 checks below skip it.
            string[] MAIN_TEACHER = new string[0], SUB_TEACHER = new string[0], SUB_TEACHER_2 = new string[0], SUB_TEACHER_3 = new string[0];
            program_id = Convert.ToInt32(Session["program_id"]);
            faculty_id = Convert.ToInt32(Session["faculty_id"]);
            dept_id = Convert.ToInt32(Session["dept_id"]);
            exam_semester = Convert.ToInt32(Request["SEMESTER_ID1"]);
            username = Session["username"].ToString();

            // A field posted several times under the same name comes back from Request as one
            // comma-joined string, and splitting it gives arrays in which index i refers to the
            // same course row across all fields.
            string main_teacher_ = Request["MAIN_TEACHER[]"];
            string sub_teacher_ = Request["SUB_TEACHER[]"];
            string sub_teacher_2_ = Request["SUB_TEACHER_2[]"];
            string sub_teacher_3_ = Request["SUB_TEACHER_3[]"];
            string id_ = Request["ID[]"];
            string course_code_ = Request["COURSE_CODE[]"];

            year = Convert.ToInt32(Request["YEAR1"]);
            if (main_teacher_ != null)
                MAIN_TEACHER = main_teacher_.Split(',').ToArray();
            if (sub_teacher_ != null)
                SUB_TEACHER = sub_teacher_.Split(',').ToArray();
            if (sub_teacher_2_ != null)
                SUB_TEACHER_2 = sub_teacher_2_.Split(',').ToArray();
            if (sub_teacher_3_ != null)
                SUB_TEACHER_3 = sub_teacher_3_.Split(',').ToArray();

            string[] ids1 = id_.Split(',').ToArray();
            string[] course_code1 = course_code_.Split(',').ToArray();

            aCA_TEACHER_ASSIGN_TEMP.YEAR = year;
            aCA_TEACHER_ASSIGN_TEMP.DEPARTMENT_ID = dept_id;
            // SECTION_ID starts as the program ID but is overwritten by the exam semester before
            // every insert.
            aCA_TEACHER_ASSIGN_TEMP.SECTION_ID = program_id;

            // The loop runs once per main teacher entry, so the course code array and any
            // non-empty sub teacher array need at least that many entries or indexing throws
            // IndexOutOfRangeException.
            int count = MAIN_TEACHER.Count();
            if (ModelState.IsValid)
            {
                for (int i = 0; i < count; i++)
                {
                    
                    aCA_TEACHER_ASSIGN_TEMP.COURSE_CODE = course_code1[i].ToString().Trim();
                    // The same entity object is reused for every row, so all teacher fields are
                    // cleared first; without this a row with no teacher would keep the previous
                    // row's name.
                    aCA_TEACHER_ASSIGN_TEMP.MAIN_TEACHER = aCA_TEACHER_ASSIGN_TEMP.SUB_TEACHER = aCA_TEACHER_ASSIGN_TEMP.SUB_TEACHER_2 = aCA_TEACHER_ASSIGN_TEMP.SUB_TEACHER_3 = null;
                    // The form sends the literal text "null" for an unselected teacher, and such
                    // entries leave the field null.
                    if (MAIN_TEACHER.Count() > 0 && MAIN_TEACHER[i].ToString().Trim() != "null")
                    {
                        aCA_TEACHER_ASSIGN_TEMP.MAIN_TEACHER = MAIN_TEACHER[i].ToString().Trim();
                    }
                    if (SUB_TEACHER.Count() > 0 && SUB_TEACHER[i].ToString().Trim() != "null")
                    {
                        aCA_TEACHER_ASSIGN_TEMP.SUB_TEACHER = SUB_TEACHER[i].ToString().Trim();
                    }
                    if (SUB_TEACHER_2.Count() > 0 && SUB_TEACHER_2[i].ToString().Trim() != "null")
                    {
                        aCA_TEACHER_ASSIGN_TEMP.SUB_TEACHER_2 = SUB_TEACHER_2[i].ToString().Trim();
                    }
                    if (SUB_TEACHER_3.Count() > 0 && SUB_TEACHER_3[i].ToString().Trim() != "null")
                    {
                        aCA_TEACHER_ASSIGN_TEMP.SUB_TEACHER_3 = SUB_TEACHER_3[i].ToString().Trim();
                    }
                    aCA_TEACHER_ASSIGN_TEMP.DEPARTMENT_ID = dept_id;
                    aCA_TEACHER_ASSIGN_TEMP.YEAR = year;

                    // An existing row counts as a match when it has the same course code and year,
                    // and only the first match is updated.
                    var dupli = (db.MASTER_SECTION_COURSE.Where(x => x.COURSE_CODE == aCA_TEACHER_ASSIGN_TEMP.COURSE_CODE && x.YEAR == year).FirstOrDefault());


                    if (dupli != null)
                    {
                        var update = db.MASTER_SECTION_COURSE.Where(c => c.ID == dupli.ID).FirstOrDefault();

                        // Only real values overwrite the stored teachers, so an entry of "null"
                        // leaves the saved teacher as it was instead of clearing it.
                        if (MAIN_TEACHER.Count() > 0 && MAIN_TEACHER[i].ToString().Trim() != "null")
                        {
                            update.MAIN_TEACHER = MAIN_TEACHER[i].ToString().Trim();
                        }
                        if (SUB_TEACHER.Count() > 0 && SUB_TEACHER[i].ToString().Trim() != "null")
                        {
                            update.SUB_TEACHER = SUB_TEACHER[i].ToString().Trim();
                        }
                        if (SUB_TEACHER_2.Count() > 0 && SUB_TEACHER_2[i].ToString().Trim() != "null")
                        {
                            update.SUB_TEACHER_2 = SUB_TEACHER_2[i].ToString().Trim();
                        }
                        if (SUB_TEACHER_3.Count() > 0 && SUB_TEACHER_3[i].ToString().Trim() != "null")
                        {
                            update.SUB_TEACHER_3 = SUB_TEACHER_3[i].ToString().Trim();
                        }
                        
                        db.SaveChanges();
                    }
                    else
                    {
                        // The new ID is the largest current ID plus 1: if the largest is 57 the
                        // new row gets 58, and on an empty table Max returns null, which converts
                        // to 0, giving 1.
                        int acaId = Convert.ToInt32(db.MASTER_SECTION_COURSE.Max(x => (decimal?)x.ID)) + 1;
                        aCA_TEACHER_ASSIGN_TEMP.ID = acaId;
                        aCA_TEACHER_ASSIGN_TEMP.SECTION_ID = exam_semester;
                        
                        db.MASTER_SECTION_COURSE.Add(aCA_TEACHER_ASSIGN_TEMP);
                        db.SaveChanges();
                        // Detaching stops the context from tracking this object, so the next pass
                        // can change it and add it as a new row without altering the row just
                        // saved.
                        db.Entry(aCA_TEACHER_ASSIGN_TEMP).State = EntityState.Detached;

                    }
                }

                // Each row is saved with its own SaveChanges call, so an error partway through
                // leaves the earlier rows saved.
                return RedirectToAction("Index");
            }

            // When model validation fails nothing is saved and the form is shown again with the
            // bound values.
            return View(aCA_TEACHER_ASSIGN_TEMP);
        }


        // GET: /AssignExaminer/Edit/5
        public ActionResult Edit(decimal id)
        {
            MASTER_SECTION_COURSE aCA_TEACHER_ASSIGN_TEMP = db.MASTER_SECTION_COURSE.Find(id);
            if (aCA_TEACHER_ASSIGN_TEMP == null)
            {
                return HttpNotFound();
            }
           
            return View(aCA_TEACHER_ASSIGN_TEMP);
        }

        // POST: /AssignExaminer/Edit/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "ID,PROGRAM_ID,SESSION_ID,YEAR,BATCH_ID,LEVEL_ID,SEMESTER_ID,SCHEDULE_ID,SECTION_ID,COURSE_CODE,MAIN_TEACHER,SUB_TEACHER,SUB_TEACHER_2,SUB_TEACHER_3,PREVIOUS_MARK,USER_ID,DEPARTMENT_ID,IS_SUPPLE")] MASTER_SECTION_COURSE aCA_TEACHER_ASSIGN_TEMP)
        {
            string main_teacher_ = Request["MAIN_TEACHER[]"];
            string sub_teacher_ = Request["SUB_TEACHER[]"];
            string sub_teacher_2_ = Request["SUB_TEACHER2[]"];
            string sub_teacher_3_ = Request["SUB_TEACHER3[]"];
            string id_ = Request["ID[]"];
            string course_code_ = Request["COURSE_CODE[]"];


            string[] MAIN_TEACHER = main_teacher_.Split(',').ToArray();
            string[] SUB_TEACHER = sub_teacher_.Split(',').ToArray();
            string[] SUB_TEACHER_2 = sub_teacher_2_.Split(',').ToArray();
            string[] SUB_TEACHER_3 = sub_teacher_3_.Split(',').ToArray();
            string[] ids1 = id_.Split(',').ToArray();
            string[] course_code1 = course_code_.Split(',').ToArray();

            if (ModelState.IsValid)
            {
                // Marking the entity Modified writes every mapped column from the bound values, so
                // a property the form does not post is saved as its default value.
                db.Entry(aCA_TEACHER_ASSIGN_TEMP).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            return View(aCA_TEACHER_ASSIGN_TEMP);
        }

        // GET: /AssignExaminer/Delete/5
        public ActionResult Delete(decimal id)
        {
            // The confirmation page loads ACA_TEACHER_ASSIGN_TEMP, but the POST below removes the
            // MASTER_SECTION_COURSE row with the same key.
            ACA_TEACHER_ASSIGN_TEMP aCA_TEACHER_ASSIGN_TEMP = db.ACA_TEACHER_ASSIGN_TEMP.Find(id);
            if (aCA_TEACHER_ASSIGN_TEMP == null)
            {
                return HttpNotFound();
            }

            return View(aCA_TEACHER_ASSIGN_TEMP);
        }

        // POST: /AssignExaminer/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(decimal id)
        {
            MASTER_SECTION_COURSE aCA_TEACHER_ASSIGN_TEMP = db.MASTER_SECTION_COURSE.Find(id);
            db.MASTER_SECTION_COURSE.Remove(aCA_TEACHER_ASSIGN_TEMP);
            db.SaveChanges();
            return RedirectToAction("Index");
        }

        public JsonResult GetTeachers(string Prefix)
        {
            // A row matches when the prefix occurs anywhere in the employee ID or the name, so an
            // empty prefix matches every employee. The query runs when Json serializes it.
            var teachers = (from N in db.HR_PERSONALINFO where N.EMPLOYEE_ID.Contains(Prefix) || N.EMPLOYEE_NAME.Contains(Prefix) select new { N.EMPLOYEE_NAME, N.EMPLOYEE_ID });
            return Json(teachers, JsonRequestBehavior.AllowGet);
        }

        public JsonResult get_courses(MASTER_COURSE master_course, int id = 0)
        {

            string faculty1 = master_course.FACULTY_ID.ToString();
            int fac_id = Convert.ToInt32(Request["FACULTY_ID"]);
            int dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            int program_id = Convert.ToInt32(Request["PROGRAM_ID"]);
            int SEMESTER_ID = Convert.ToInt32(Request["SEMESTER_ID"]);
            int year = Convert.ToInt32(Request["YEAR"]);

            // The LEFT JOIN on course code and year keeps courses with no assignment, which come
            // back with null teachers. Here ID is the MASTER_COURSE ID, unlike in Index, and a
            // missing request value becomes 0 and matches nothing.
            var courses = db.Database.SqlQuery<ExaminerModel>(" SELECT T1.ID,T1.COURSE_CODE,T2.MAIN_TEACHER,T2.SUB_TEACHER,T2.SUB_TEACHER_2,T2.SUB_TEACHER_3 FROM MASTER_COURSE T1 LEFT JOIN MASTER_SECTION_COURSE T2 ON T1.COURSE_CODE = T2.COURSE_CODE AND T1.YEAR=T2.YEAR WHERE T1.FACULTY_ID=" + fac_id + " AND T1.DEPARTMENT_ID=" + dept_id + " AND T1.PROGRAM_ID=" + program_id + " AND T1.SEMESTER_ID=" + SEMESTER_ID + " AND T1.YEAR=" + year).ToList();

            return Json(courses, JsonRequestBehavior.AllowGet);

        }
        public JsonResult get_dept()
        {
            int fac_id = Convert.ToInt32(Request["FACULTY_ID"]);
            // The departments of the posted faculty, used to refill the department dropdown; a
            // missing FACULTY_ID gives 0.
            var dept = db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == fac_id).ToList();
            return Json(dept, JsonRequestBehavior.AllowGet);
        }



        public JsonResult get_programme()
        {
            int fac_id = Convert.ToInt32(Request["FACULTY_ID"]);
            int depart_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            // The programs must match both the faculty and the department, so a department from
            // another faculty returns an empty list.
            var dept = db.MASTER_ACADEMIC_PROGRAM.Where(x => x.FACULTY_ID == fac_id && x.DEPARTMENT_ID == depart_id).ToList();
            return Json(dept, JsonRequestBehavior.AllowGet);
        }


        protected override void Dispose(bool disposing)
        {
            // The context is released only on an explicit dispose, not when the call comes from a
            // finalizer.
            if (disposing)
            {
                db.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
