/*
 * Manages supplementary examiner assignments, stored as MASTER_SECTION_COURSE rows with IS_SUPPLE
 * set to 1, each holding a course code and up to four teacher slots. Index and the Create form
 * read the caller's faculty, department and program from session, then find the logged-in user's
 * active ACA_EXAM_COMMITTEE row, whose program, year and semester drive the raw SQL course lists.
 * The Create POST takes parallel comma-joined form arrays and, per course, updates the matching
 * supplementary row or inserts a new one. The JSON actions feed cascading dropdowns and a teacher
 * autocomplete, and one Entities context per controller instance serves every action until Dispose
 * releases it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using PagedList;
using IUMS.Entities;
using IUMS.Manager;
using System.Data.Entity;
using System.Security.Cryptography;
using QRCoder;
using System.Data.SqlClient;
using System.Data.Common;
using DRAVATRO.Models.Exam;
using System.Web.SessionState;
using IUMS.Filter;
namespace DRAVATRO.Areas.Supplementary.Controllers
{
    [IUMS.Filter.UserAuthenticationFilter]
    public class AssignSupExaminerController : Controller
    {
        /// <summary>
        /// Shared by every action of this controller instance; the Create POST relies on its change
        /// tracking across loop iterations, which is why inserted entities are detached.
        /// </summary>
        private Entities db = new Entities();

        // GET: /AssignSupExaminer/
        public ActionResult Index(int? i)
        {

            // Convert.ToInt32 turns a missing session value into 0, which matches no IDs and
            // leaves the lists empty, while a missing username makes the ToString call throw.
            int program_id = Convert.ToInt32(Session["program_id"]);
            int faculty_id = Convert.ToInt32(Session["faculty_id"]);
            int dept_id = Convert.ToInt32(Session["dept_id"]);
            string username = Session["username"].ToString();
            int recSize = 100;
            // Convert.ToInt32 on a null page gives 0, which takes the same path as page 1.
            int pageNo = Convert.ToInt32(i);
            int startIndex = 1;

            if (pageNo > 1)
            {
                // Numbers the first row shown on the page, e.g. page 3 gives (3 - 1) * 100 + 1 =
                // 201, and pages 0 or 1 keep 1.
                startIndex = (pageNo - 1 ) * recSize + 1;

            }
            ViewBag.start_row = startIndex;

            
            // The whole table is loaded and then filtered in memory, so this list holds at most
            // the session faculty.
            SelectList fc = new SelectList(db.MASTER_FACULTY.ToList().Where(x => x.ID == faculty_id), "ID", "FACULTY_NAME");
            ViewData["faculty_list"] = fc;

            SelectList dp = new SelectList(db.MASTER_DEPARTMENT.ToList().Where(x => x.FACULTY_ID == faculty_id && x.ID == dept_id), "ID", "DEPARTMENT_NAME");
            ViewData["dept_list"] = dp;

            SelectList pm = new SelectList(db.MASTER_ACADEMIC_PROGRAM.ToList().Where(x => x.DEPARTMENT_ID == dept_id && x.ID == program_id), "ID", "PROGRAM_NAME");
            ViewData["program_list"] = pm;

            var selectList = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");

            ViewData["semester_list"] = selectList;

            SelectList yl = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME");
            // Ordering is by the string Value, so year names sort correctly only while they share
            // a length, e.g. "2024" before "2023".
            var yr = yl.OrderByDescending(x => x.Value);
            ViewData["exam_year"] = yr;

            SelectList se = new SelectList(db.MASTER_APPLICANT_SESSION.ToList(), "ID", "APPLICANT_SESSION");
            // IDs are compared as strings here, so "9" lands before "10".
            var as_session = se.OrderByDescending(x => x.Value);
            ViewData["aca_session"] = as_session;


            // Only the first active committee headed by this user is used, and with none the view
            // gets an empty page.
            var aca_exam = db.ACA_EXAM_COMMITTEE.Where(x => x.COMMITTEE_HEAD == username && x.STATUS == 1).FirstOrDefault();
            if (aca_exam == null)
            {
                return View(new List<DRAVATRO.Models.ExaminerModel>().ToPagedList(i ?? 1, recSize));
            }
            // Only supplementary rows for the committee's program and year are returned, and ID is
            // the MASTER_SECTION_COURSE ID that Edit and DeleteConfirmed look up.
            var courseList = (db.Database.SqlQuery<DRAVATRO.Models.ExaminerModel>("SELECT T2.ID,T1.COURSE_CODE,T2.MAIN_TEACHER,T2.SUB_TEACHER,T2.SUB_TEACHER_2,T2.SUB_TEACHER_3 " +
                "FROM MASTER_COURSE T1 INNER JOIN MASTER_SECTION_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE WHERE T1.PROGRAM_ID=" + aca_exam.PROGRAM_ID + " AND T2.IS_SUPPLE=1 AND T1.YEAR=" + aca_exam.YEAR).ToList());
            int? p=i;
            // Pages in memory at 100 rows per page, matching the start_row numbering above.
            var pgf = courseList.ToPagedList(p ?? 1, recSize);

            return View(pgf);
        }

        //
        // GET: /AssignSupExaminer/Details/5

        public ActionResult Details(decimal id)
        {
            // Looks the id up in ACA_TEACHER_ASSIGN_TEMP and returns 404 when no row matches.
            ACA_TEACHER_ASSIGN_TEMP aCA_TEACHER_ASSIGN_TEMP = db.ACA_TEACHER_ASSIGN_TEMP.Find(id);
            if (aCA_TEACHER_ASSIGN_TEMP == null)
            {
                return HttpNotFound();
            }
            return View(aCA_TEACHER_ASSIGN_TEMP);
        }

        //
        // GET: /AssignSupExaminer/Create

        public ActionResult Create()
        {
            
            int program_id = Convert.ToInt32(Session["program_id"]);
            int faculty_id = Convert.ToInt32(Session["faculty_id"]);
            int dept_id = Convert.ToInt32(Session["dept_id"]);
            
            string username = Session["username"].ToString();
            // The last argument preselects the session faculty in the dropdown.
            SelectList fc = new SelectList(db.MASTER_FACULTY.ToList().Where(x => x.ID == faculty_id), "ID", "FACULTY_NAME", faculty_id);
            ViewData["faculty_list"] = fc;

            // Unlike Index, every department of the faculty is listed, with the session department
            // preselected.
            SelectList dpt = new SelectList(db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList(), "ID", "DEPARTMENT_NAME", dept_id);
            ViewData["dept_list"] = dpt;

            SelectList prg = new SelectList(db.MASTER_ACADEMIC_PROGRAM.Where(x => x.FACULTY_ID == faculty_id && x.DEPARTMENT_ID == dept_id).ToList(), "ID", "PROGRAM_NAME", program_id);
            ViewData["program_list"] = prg;

            var selectList = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");

            ViewData["semester_list"] = selectList;

            SelectList yl = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME");
            var yr = yl.OrderByDescending(x => x.Value);
            ViewData["exam_year"] = yr;

            var aca_exam = db.ACA_EXAM_COMMITTEE.Where(x => x.COMMITTEE_HEAD == username && x.STATUS == 1).FirstOrDefault();
            if (aca_exam == null)
            {
                ViewBag.course_list = new List<AssignExamminerModel>();
                return View();
            }

            // Also filters by the committee's semester but not by IS_SUPPLE, so regular and
            // supplementary assignments both appear, and the view receives them through ViewBag
            // rather than as the model.
            ViewBag.course_list = (db.Database.SqlQuery<AssignExamminerModel>("SELECT T1.COURSE_CODE,T2.MAIN_TEACHER,T2.SUB_TEACHER,T2.SUB_TEACHER_2,T2.SUB_TEACHER_3 " +
                "FROM MASTER_COURSE T1 INNER JOIN MASTER_SECTION_COURSE T2 ON T1.COURSE_CODE=T2.COURSE_CODE WHERE T1.PROGRAM_ID=" + aca_exam.PROGRAM_ID + " AND T1.YEAR=" + aca_exam.YEAR + " AND T1.SEMESTER_ID=" + aca_exam.SEMESTER_ID).ToList());

            return View();
        }

        //
        // POST: /AssignSupExaminer/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "IS_SUPPLE,ID,COURSE_CODE,MAIN_TEACHER,SUB_TEACHER,SUB_TEACHER_2,SUB_TEACHER_3,SECTION_ID,YEAR,DEPARTMENT_ID")] MASTER_SECTION_COURSE aCA_TEACHER_ASSIGN_TEMP)
        {
            // Written to IS_SUPPLE on both the update and insert paths.
            int isSupple = 1;
            int program_id = Convert.ToInt32(Session["program_id"]);
            int faculty_id = Convert.ToInt32(Session["faculty_id"]);
            int dept_id = Convert.ToInt32(Session["dept_id"]);
            // Semester and year come from the form fields SEMESTER_ID1 and YEAR1, and a missing
            // field yields 0.
            int semester_id = Convert.ToInt32(Request["SEMESTER_ID1"]);
            string username = Session["username"].ToString();
            // A field name posted several times reads back as one comma-joined string, and the
            // split arrays are matched by position, so index i across all of them describes one
            // course row.
            string teachers1 = Request["MAIN_TEACHER[]"];
            string teachers2 = Request["SUB_TEACHER[]"];
            string teachers3 = Request["SUB_TEACHER_2[]"];
            string teachers4 = Request["SUB_TEACHER_3[]"];
            string _id = Request["ID[]"];
            string courseCode = Request["COURSE_CODE[]"];
            int year = Convert.ToInt32(Request["YEAR1"]);

            // Empty defaults let an absent teacher column pass the Count() > 0 guards below
            // without being indexed.
            string[] tm = new string[] { };
            string[] mt = new string[] { };
            string[] et = new string[] { };
            string[] qt = new string[] { };

            if (teachers1 != null)
            {
                tm = teachers1.Split(",".ToArray());
            }
            if (teachers2 != null)
            {
                mt = teachers2.Split(",".ToArray());
            }
            if (teachers3 != null)
            {
                et = teachers3.Split(",".ToArray());
            }
            if (teachers4 != null)
            {
                qt = teachers4.Split(",".ToArray());
            }

            // Both ID[] and COURSE_CODE[] must be posted, since they are split without a null
            // check.
            string[] sn = _id.Split(",".ToArray());
            string[] sc = courseCode.Split(",".ToArray());

            aCA_TEACHER_ASSIGN_TEMP.YEAR = year;
            aCA_TEACHER_ASSIGN_TEMP.DEPARTMENT_ID = dept_id;
            // Only holds until the insert branch, which overwrites SECTION_ID with the semester
            // ID.
            aCA_TEACHER_ASSIGN_TEMP.SECTION_ID = program_id;
            // The row count comes from MAIN_TEACHER[], e.g. "T1,null" gives two rows, so the
            // course code and other present teacher arrays need at least as many entries.
            int rowSize = tm.Count();
            if (ModelState.IsValid)
            {
                int i = 0;
                while (i < rowSize)
                {

                    aCA_TEACHER_ASSIGN_TEMP.COURSE_CODE = sc[i].ToString().Trim();
                    // The same bound object is reused for every row, so the slots are cleared
                    // first to keep one row's teachers from leaking into the next.
                    aCA_TEACHER_ASSIGN_TEMP.MAIN_TEACHER = aCA_TEACHER_ASSIGN_TEMP.SUB_TEACHER = aCA_TEACHER_ASSIGN_TEMP.SUB_TEACHER_2 = aCA_TEACHER_ASSIGN_TEMP.SUB_TEACHER_3 = null;

                        // The literal text "null" marks an empty slot posted by the form and
                        // leaves that slot null.
                        if (tm.Count() > 0 && tm[i].ToString().Trim() != "null")
                        {
                            aCA_TEACHER_ASSIGN_TEMP.MAIN_TEACHER = tm[i].ToString().Trim();
                        }

                        if (mt.Count() > 0 && mt[i].ToString().Trim() != "null")
                        {
                            aCA_TEACHER_ASSIGN_TEMP.SUB_TEACHER = mt[i].ToString().Trim();
                        }
                        if (et.Count() > 0 && et[i].ToString().Trim() != "null")
                        {
                            aCA_TEACHER_ASSIGN_TEMP.SUB_TEACHER_2 = et[i].ToString().Trim();
                        }
                        if (qt.Count() > 0 && qt[i].ToString().Trim() != "null")
                        {
                            aCA_TEACHER_ASSIGN_TEMP.SUB_TEACHER_3 = qt[i].ToString().Trim();
                        }

                    

                    aCA_TEACHER_ASSIGN_TEMP.DEPARTMENT_ID = dept_id;
                    aCA_TEACHER_ASSIGN_TEMP.YEAR = year;

                    // A course counts as already assigned when a supplementary row exists with the
                    // same course code and year, whatever its section or department.
                    var dupli = db.MASTER_SECTION_COURSE.Where(x => x.COURSE_CODE == aCA_TEACHER_ASSIGN_TEMP.COURSE_CODE && x.YEAR == year && x.IS_SUPPLE==1).FirstOrDefault();
                    if (dupli != null)
                    {
                        // Loads the same row again by its ID, giving the tracked instance whose
                        // changes SaveChanges writes.
                        var dupliUpdt = db.MASTER_SECTION_COURSE.Where(c => c.ID == dupli.ID).FirstOrDefault();
                        

                        // On update a "null" slot keeps the stored teacher, whereas the insert
                        // path stores null for it.
                        if (tm.Count() > 0 && tm[i].ToString().Trim() != "null")
                        {
                            dupliUpdt.MAIN_TEACHER = tm[i].ToString().Trim();
                        }

                        if (mt.Count() > 0 && mt[i].ToString().Trim() != "null")
                        {
                            dupliUpdt.SUB_TEACHER = mt[i].ToString().Trim();
                        }

                        if (et.Count() > 0 && et[i].ToString().Trim() != "null")
                        {
                            dupliUpdt.SUB_TEACHER_2 = et[i].ToString().Trim();
                        }

                        if (qt.Count() > 0 && qt[i].ToString().Trim() != "null")
                        {
                            dupliUpdt.SUB_TEACHER_3 = qt[i].ToString().Trim();
                        }


                        dupliUpdt.IS_SUPPLE = isSupple;
                        // Each row is saved on its own, so rows processed before a failure stay
                        // committed.
                        db.SaveChanges();
                    }
                    else
                    {
                        // The new ID is the current maximum plus one, e.g. 57 gives 58, and an
                        // empty table gives a null maximum, then 0, then 1.
                        int ida = Convert.ToInt32(db.MASTER_SECTION_COURSE.Max(x => (decimal?)x.ID)) + 1;

                        aCA_TEACHER_ASSIGN_TEMP.ID = ida;
                        aCA_TEACHER_ASSIGN_TEMP.IS_SUPPLE = isSupple;
                        aCA_TEACHER_ASSIGN_TEMP.SECTION_ID = semester_id;

                        db.MASTER_SECTION_COURSE.Add(aCA_TEACHER_ASSIGN_TEMP);
                        db.SaveChanges();
                        // Detaching lets the next iteration give the same object a new ID and add
                        // it as a fresh entity, not a change to the one just saved.
                        db.Entry(aCA_TEACHER_ASSIGN_TEMP).State = EntityState.Detached;
                    }
                    i++;
                }

                // Reached only after every posted row has been processed.
                return RedirectToAction("Index");
            }

            return View(aCA_TEACHER_ASSIGN_TEMP);
        }

        //
        // GET: /AssignSupExaminer/Edit/5

        public ActionResult Edit(decimal id)
        {
            // Looks up by MASTER_SECTION_COURSE ID, the ID column listed by Index.
            MASTER_SECTION_COURSE aCA_TEACHER_ASSIGN_TEMP = db.MASTER_SECTION_COURSE.Find(id);
            if (aCA_TEACHER_ASSIGN_TEMP == null)
            {
                return HttpNotFound();
            }
            return View(aCA_TEACHER_ASSIGN_TEMP);
        }

        //
        // POST: /AssignSupExaminer/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "IS_SUPPLE,ID,PROGRAM_ID,SESSION_ID,YEAR,BATCH_ID,LEVEL_ID,SEMESTER_ID,SCHEDULE_ID,SECTION_ID,COURSE_CODE,MAIN_TEACHER,SUB_TEACHER,SUB_TEACHER_2,SUB_TEACHER_3,PREVIOUS_MARK,USER_ID,DEPARTMENT_ID")] MASTER_SECTION_COURSE aCA_TEACHER_ASSIGN_TEMP)
        {
            string teachers1 = Request["MAIN_TEACHER[]"];
            string teachers2 = Request["SUB_TEACHER[]"];
            // These two fields are read as SUB_TEACHER2[] and SUB_TEACHER3[], without the
            // underscore the Create POST uses.
            string teachers3 = Request["SUB_TEACHER2[]"];
            string teachers4 = Request["SUB_TEACHER3[]"];
            string _id = Request["ID[]"];
            string courseCode = Request["COURSE_CODE[]"];

            string[] tm = teachers1.Split(",".ToArray());
            string[] mt = teachers2.Split(",".ToArray());
            string[] et = teachers3.Split(",".ToArray());
            string[] qt = teachers4.Split(",".ToArray());
            string[] sn = _id.Split(",".ToArray());
            string[] sc = courseCode.Split(",".ToArray());

            int rowSize = tm.Count();

            if (ModelState.IsValid)
            {
                int i = 0;
                while (i < rowSize)
                {
                    i++;
                }


                // Marking the bound entity Modified writes every mapped column from the posted
                // values, so a column not in the form is saved with its default.
                db.Entry(aCA_TEACHER_ASSIGN_TEMP).State = System.Data.Entity.EntityState.Modified;

                db.SaveChanges();
                return RedirectToAction("Index");
            }

            return View(aCA_TEACHER_ASSIGN_TEMP);
        }

        //
        // GET: /AssignSupExaminer/Delete/5

        public ActionResult Delete(decimal id)
        {
            ACA_TEACHER_ASSIGN_TEMP aCA_TEACHER_ASSIGN_TEMP = db.ACA_TEACHER_ASSIGN_TEMP.Find(id);
            if (aCA_TEACHER_ASSIGN_TEMP == null)
            {
                return HttpNotFound();
            }
            return View(aCA_TEACHER_ASSIGN_TEMP);
        }

        //
        // POST: /AssignSupExaminer/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(decimal id)
        {
            // Removes the MASTER_SECTION_COURSE row with this ID and returns to the list.
            MASTER_SECTION_COURSE aCA_TEACHER_ASSIGN_TEMP = db.MASTER_SECTION_COURSE.Find(id);
            db.MASTER_SECTION_COURSE.Remove(aCA_TEACHER_ASSIGN_TEMP);
            db.SaveChanges();
            return RedirectToAction("Index");
        }

        
        public JsonResult GetTeachers(string Prefix)
        {
            // Contains matches the prefix anywhere in either the employee ID or the name, and only
            // those two fields are returned.
            var NationList = from N in db.HR_PERSONALINFO
                             where N.EMPLOYEE_ID.Contains(Prefix) ||
                             N.EMPLOYEE_NAME.Contains(Prefix)
                             select new { N.EMPLOYEE_NAME, N.EMPLOYEE_ID };

            // AllowGet is required for MVC to return JSON to a GET request, as the autocomplete
            // sends.
            return Json(NationList, JsonRequestBehavior.AllowGet);

        }
         
        public JsonResult get_courses(MASTER_COURSE master_course, int id = 0)
        {
            string f = master_course.FACULTY_ID.ToString();
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            int dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
           
            int program_id = Convert.ToInt32(Request["PROGRAM_ID"]);
            int semester_id = Convert.ToInt32(Request["SEMESTER_ID"]);
            int year = Convert.ToInt32(Request["YEAR"]);
            // Filters come from the raw request values, and a missing one becomes 0. The LEFT JOIN
            // on course code and year keeps courses with no assignment, giving them null teachers,
            // and ID here is the MASTER_COURSE ID, unlike Index.
            List<DRAVATRO.Models.ExaminerModel> sections = db.Database.SqlQuery<DRAVATRO.Models.ExaminerModel>(" SELECT T1.ID,T1.COURSE_CODE,T2.MAIN_TEACHER,T2.SUB_TEACHER,T2.SUB_TEACHER_2,T2.SUB_TEACHER_3 FROM MASTER_COURSE T1 LEFT JOIN MASTER_SECTION_COURSE T2 ON T1.COURSE_CODE = T2.COURSE_CODE AND T1.YEAR=T2.YEAR WHERE T1.FACULTY_ID=" + faculty_id + " " +
                                                                "AND T1.DEPARTMENT_ID=" + dept_id + " AND T1.PROGRAM_ID=" + program_id + " " +
                                                                 "AND T1.SEMESTER_ID=" + semester_id + " AND T1.YEAR=" + year+"").ToList();
            return Json(sections, JsonRequestBehavior.AllowGet);
        }

        public JsonResult get_dept()
        {
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            // Serializes the full department entities for the faculty chosen in the dropdown.
            List<MASTER_DEPARTMENT> programs = db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList();
            return Json(programs, JsonRequestBehavior.AllowGet);
        }

        public JsonResult get_programme()
        {
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            int dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            // Programs are narrowed by both faculty and department so the third dropdown follows
            // the first two.
            List<MASTER_ACADEMIC_PROGRAM> levels = db.MASTER_ACADEMIC_PROGRAM.Where(x => x.FACULTY_ID == faculty_id && x.DEPARTMENT_ID == dept_id).ToList();
            return Json(levels, JsonRequestBehavior.AllowGet);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the shared context only when called from Dispose(), not from a
                // finalizer.
                db.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
