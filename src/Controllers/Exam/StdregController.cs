/*
 * Manages students' semester registration for exams, scoped to the faculty and department stored
 * in the session. Index and Details read registration rows through one raw SQL join limited to the
 * session's faculty and department. Index also applies optional semester, year, student and name
 * filters and shows 100 rows per page. The POST Create takes comma-joined student and checkbox
 * lists. For each student it adds a semester offer row when none exists for that semester, and for
 * checked students it adds a course row for each matching master course not yet registered. Edit
 * and Delete work on single offer rows, the get_ actions return JSON for cascading dropdowns, and
 * every action shares the one context that Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using IUMS.Entities;
using PagedList;
using DRAVATRO.Models;
using IUMS.Filter;
namespace DRAVATRO.Controllers.Exam
{
    [UserAuthenticationFilter]
    public class StdregController : Controller
    {
        /// <summary>
        /// One context per controller instance, shared by all actions, so entities tracked by one
        /// save stay tracked for later saves in the same request.
        /// </summary>
        private Entities db = new Entities();
        // GET: /Exam/Stdreg/
        public ActionResult Index(int? i)
        {
            // ToString throws if "username" or "userid" is missing from the session.
            // Convert.ToInt32 turns a missing numeric key into 0, which then filters the lists and
            // the query below by 0.
            string username = Session["username"].ToString();
            string usertype = Session["userid"].ToString();
            int programme_id = Convert.ToInt32(Session["program_id"]);
            int faculty_id = Convert.ToInt32(Session["faculty_id"]);
            int dept_id = Convert.ToInt32(Session["dept_id"]);
            // Each lookup table is loaded in full by ToList and then filtered in memory. Faculty
            // and department come from the session values, and programmes from the department.
            SelectList faculty = new SelectList(db.MASTER_FACULTY.ToList().Where(x => x.ID == faculty_id), "ID", "FACULTY_NAME");
            ViewData["faculty_list"] = faculty;
            SelectList dept = new SelectList(db.MASTER_DEPARTMENT.ToList().Where(x => x.FACULTY_ID == faculty_id && x.ID == dept_id), "ID", "DEPARTMENT_NAME");
            ViewData["dept_list"] = dept;
            SelectList programme = new SelectList(db.MASTER_ACADEMIC_PROGRAM.ToList().Where(x => x.DEPARTMENT_ID == dept_id), "ID", "PROGRAM_NAME");
            ViewData["program_list"] = programme;
            SelectList semester = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");
            ViewData["semester_list"] = semester;
            // Sorting on SelectListItem.Value compares text. Four-digit years sort correctly, but
            // session IDs do not sort as numbers: "9" comes before "10" in descending order.
            var exam_year = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME").OrderByDescending(x => x.Value);
            ViewData["exam_year"] = exam_year; var aca_session = new SelectList(db.MASTER_APPLICANT_SESSION.ToList(), "ID", "APPLICANT_SESSION").OrderByDescending(x => x.Value);
            ViewData["aca_session"] = aca_session; var level_id = new SelectList(db.MASTER_LEVEL.ToList(), "ID", "LEVEL_NAME").OrderBy(x => x.Value);
            ViewData["level_id"] = level_id;
            int pagesize = 100;
            // A null i converts to 0, so the first request is treated as page 1 both here and in
            // ToPagedList.
            int page = Convert.ToInt32(i);
            int start_row = 1;
            if (page > 1)
            {
                // Gives the overall number of the first row on the page. For example, page 3 gives
                // (2 * 100) + 1 = 201; pages 0 and 1 keep 1.
                start_row = ((page - 1) * pagesize) + 1;
            }
            ViewBag.start_row = start_row;
            string so = Request["SEMESTER_ID"];
            string ye = Request["YEAR"];
            string st = Request["STUDENT_ID"];
            string st_name = Request["FULL_NAME"];
            string filter = "";
            string st_1 = "";
            string st_2 = "";
            string st_3 = "";
            string st_4 = "";
            int semester_value;
            int year_value;
            // Semester and year are added only when they parse as integers, and the parsed number
            // is written into the SQL rather than the raw text. Non-numeric input is silently
            // ignored.
            if (!string.IsNullOrEmpty(so) && int.TryParse(so, out semester_value))
            {
                st_1 = " AND T1.SEMESTER_ID=" + semester_value;
            }
            if (!string.IsNullOrEmpty(ye) && int.TryParse(ye, out year_value))
            {
                st_2 = " AND T1.YEAR=" + year_value;
            }
            // Single quotes are doubled inside the quoted literal, so O'Neil becomes 'O''Neil'.
            if (!string.IsNullOrEmpty(st))
            {
                st_3 = " AND T1.STUDENT_ID='" + st.Replace("'", "''") + "'";
            }
            if (!string.IsNullOrEmpty(st_name))
            {
                // The % on both sides makes the name match anywhere in FULL_NAME. For example,
                // "ali" matches "Khalid".
                st_4 = " AND T2.FULL_NAME LIKE '%" + st_name.Replace("'", "''") + "%'";
            }
            // Empty pieces add nothing, so with no filters only the faculty and department
            // conditions remain.
            filter = st_1 + st_2 + st_3 + st_4;
            // The inner joins drop any registration whose student, faculty, department, programme
            // or semester has no matching row. Scope uses the student's own faculty and department
            // (T2), not those of the registration row. All matches are loaded, sorted by
            // STUDENT_ID in memory, and then ToPagedList takes page i (1 when null) of 100 rows.
            var all = db.Database.SqlQuery<StdregModel>(" SELECT T1.ID,T6.SEMESTER_NAME,T1.STUDENT_ID,T1.YEAR,T2.FULL_NAME,T3.FACULTY_NAME,T4.DEPARTMENT_NAME,T5.PROGRAM_NAME FROM ACA_SEMESTER_OFFER_STD T1 " +
                       "INNER JOIN ACADEMIC_STUDENT_PERSONAL T2 ON T1.STUDENT_ID = T2.STUDENT_ID " +
                       "INNER JOIN MASTER_FACULTY T3 ON T2.FACULTY_ID = T3.ID INNER JOIN MASTER_DEPARTMENT T4 ON T2.DEPARTMENT_ID = T4.ID " +
                       "INNER JOIN MASTER_ACADEMIC_PROGRAM T5 ON T2.PROGRAM_ID = T5.ID INNER JOIN MASTER_SEMESTER T6 ON T1.SEMESTER_ID=T6.ID " +
                       "WHERE T2.FACULTY_ID=" + faculty_id + " AND T2.DEPARTMENT_ID=" + dept_id + filter + "").ToList().Select(x => x).OrderBy(x => x.STUDENT_ID).AsEnumerable().ToPagedList(i ?? 1, pagesize);
            return View(all);
        }

        // GET: /Exam/Stdreg/Details/5
        public ActionResult Details(decimal id)
        {
            string username = Session["username"].ToString();
            string usertype = Session["userid"].ToString();
            int programme_id = Convert.ToInt32(Session["program_id"]);
            int faculty_id = Convert.ToInt32(Session["faculty_id"]);
            int dept_id = Convert.ToInt32(Session["dept_id"]);
            // Same join as Index, narrowed to one registration ID and still limited to the
            // session's faculty and department. A row from another department therefore yields
            // HttpNotFound.
            var students = db.Database.SqlQuery<StdregModel>(" SELECT T1.ID,T6.SEMESTER_NAME,T1.STUDENT_ID,T1.YEAR,T2.FULL_NAME,T3.FACULTY_NAME,T4.DEPARTMENT_NAME,T5.PROGRAM_NAME FROM ACA_SEMESTER_OFFER_STD T1 " +
                      "INNER JOIN ACADEMIC_STUDENT_PERSONAL T2 ON T1.STUDENT_ID = T2.STUDENT_ID " +
                      "INNER JOIN MASTER_FACULTY T3 ON T2.FACULTY_ID = T3.ID INNER JOIN MASTER_DEPARTMENT T4 ON T2.DEPARTMENT_ID = T4.ID " +
                      "INNER JOIN MASTER_ACADEMIC_PROGRAM T5 ON T2.PROGRAM_ID = T5.ID INNER JOIN MASTER_SEMESTER T6 ON T1.SEMESTER_ID=T6.ID " +
                      "WHERE T2.FACULTY_ID=" + faculty_id + " AND T2.DEPARTMENT_ID=" + dept_id + " AND T1.ID=" + id).FirstOrDefault();
            if (students == null)
            {
                return HttpNotFound();
            }
            return View(students);
        }

        // GET: /Exam/Stdreg/Create
        public ActionResult Create()
        {            
            // Fills the same dropdowns as Index except levels, so the form can post the programme,
            // semester, year and session used by the POST Create.
            string username = Session["username"].ToString();
            int usertype = Convert.ToInt32(Session["userid"]);
            int faculty_id = Convert.ToInt32(Session["faculty_id"]);
            int dept_id = Convert.ToInt32(Session["dept_id"]);
            int programme_id = Convert.ToInt32(Session["program_id"]);            
            SelectList faculty = new SelectList(db.MASTER_FACULTY.ToList().Where(x => x.ID == faculty_id), "ID", "FACULTY_NAME");
            ViewData["faculty_list"] = faculty;
            SelectList dept = new SelectList(db.MASTER_DEPARTMENT.ToList().Where(x => x.FACULTY_ID == faculty_id && x.ID == dept_id), "ID", "DEPARTMENT_NAME");
            ViewData["dept_list"] = dept;
            SelectList programme = new SelectList(db.MASTER_ACADEMIC_PROGRAM.ToList().Where(x => x.DEPARTMENT_ID == dept_id), "ID", "PROGRAM_NAME");
            ViewData["program_list"] = programme;
            SelectList semester = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");
            ViewData["semester_list"] = semester;
            var exam_year = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME").OrderByDescending(x => x.Value);
            ViewData["exam_year"] = exam_year;
            var aca_session = new SelectList(db.MASTER_APPLICANT_SESSION.ToList(), "ID", "APPLICANT_SESSION").OrderByDescending(x => x.Value);
            ViewData["aca_session"] = aca_session;
            return View();
        }

        // POST: /Exam/Stdreg/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult Create([Bind(Include = "ID,SEMESTER_STUDENT_ID,COURSE_REGISTRATION_DATE,PROGRAM_ID,SEMESTER_ID,YEAR,SESSION_ID,COURSE_CODE")] ACA_SEMESTER_STD_COURSE aCA_SEMESTER_STD_COURSE)
        {
            int status_id = 1;
            // These form values replace whatever was bound into the entity for programme,
            // semester, year and session. Convert.ToInt32 throws FormatException on non-numeric
            // text and gives 0 for a missing key.
            string program_id = Request["PROGRAM"];
            string faculty_id = Request["FACULTY"];
            string semester_id = Request["SEMESTER"];
            string year = Request["YEARS"];
            int session_id = Convert.ToInt32(Request["SESSION"]);
            int dept_id = Convert.ToInt32(Request["DEPARTMENT"]);
            // A repeated form key reads back as one comma-joined string. The i-th is_check value
            // pairs with the i-th STUDENT_ID, so both lists must be posted and be equally long.
            // Split on a missing (null) key throws.
            string reg_status = Request["is_check[]"];
            string students = Request["STUDENT_ID[]"];
            int faculty_id_in = Convert.ToInt32(faculty_id);
            aCA_SEMESTER_STD_COURSE.PROGRAM_ID = Convert.ToInt32(program_id);
            aCA_SEMESTER_STD_COURSE.SEMESTER_ID = Convert.ToInt32(semester_id);
            aCA_SEMESTER_STD_COURSE.YEAR = Convert.ToInt32(year);
            aCA_SEMESTER_STD_COURSE.SESSION_ID = Convert.ToInt32(session_id);
            string[] reg_statuscode = reg_status.Split(',').ToArray();            
            string[] students_data = students.Split(',').ToArray();
            int count = students_data.Count();
            // The timestamp is stored as text in the current culture's format, on both the offer
            // row and every course row.
            string record_date = System.DateTime.Now.ToString();
            aCA_SEMESTER_STD_COURSE.COURSE_REGISTRATION_DATE = record_date;
            // ModelState reflects only the bound fields. The same flag also decides the JSON
            // answer, so nothing is written when binding fails.
            if (ModelState.IsValid)
            {
                for (int i = 0; i < count;)
                {
                    ACA_SEMESTER_OFFER_STD sos = new ACA_SEMESTER_OFFER_STD();
                    decimal reg_id = default(decimal);
                    sos.STUDENT_ID = students_data[i].ToString().Trim();
                    // The existing-row check matches student and semester only, so an earlier
                    // registration for that semester in another year is reused rather than
                    // duplicated.
                    ACA_SEMESTER_OFFER_STD sos_exist = db.ACA_SEMESTER_OFFER_STD.Where(x => x.STUDENT_ID == sos.STUDENT_ID && x.SEMESTER_ID == aCA_SEMESTER_STD_COURSE.SEMESTER_ID).FirstOrDefault();
                    if (sos_exist == null)
                    {
                        // A zero key is sent with Add. After SaveChanges, sos.ID holds the key the
                        // database assigned, which becomes reg_id for the course rows.
                        sos.ID = default(decimal);
                        sos.SEMESTER_REGSTRATION_DATE = record_date;
                        sos.SESSION_ID = Convert.ToDecimal(Request["SESSION"]);
                        sos.STATUS = status_id;
                        sos.YEAR = year;
                        sos.SEMESTER_ID= Convert.ToDecimal(semester_id);
                        // Schedule, level, approval and admit-card flags are fixed at 1 for every
                        // new offer row, whatever level the student's courses have.
                        sos.SCHEDULE_ID = 1;
                        sos.RESULT_HOLD = default(decimal);
                        sos.PROGRAM_ID = Convert.ToDecimal(program_id);
                        sos.LEVEL_ID = 1;
                        sos.APPROVE = 1;
                        sos.GEN_ADMIT_CARD = 1;                       
                        db.ACA_SEMESTER_OFFER_STD.Add(sos);
                        db.SaveChanges();
                        reg_id = Convert.ToDecimal(sos.ID.ToString());
                    }
                    else
                    {
                        reg_id = Convert.ToDecimal(sos_exist.ID);
                    }
                    // Value 1 means the student's courses should be registered too. For example,
                    // students "S1,S2" with checks "1,0" give S1 an offer row plus courses, while
                    // S2 gets only the offer row (or the existing one).
                    int reg_statusstatus = Convert.ToInt32(reg_statuscode[i].ToString().Trim());
                    if (reg_statusstatus == 1)
                    {
                        // Courses are chosen by the faculty, department, programme, semester and
                        // year posted by the form. With no match, the student gets an offer row
                        // but no courses.
                        List<MASTER_COURSE> cou = db.MASTER_COURSE.Where(x => x.FACULTY_ID == faculty_id_in && x.PROGRAM_ID == aCA_SEMESTER_STD_COURSE.PROGRAM_ID && x.SEMESTER_ID == aCA_SEMESTER_STD_COURSE.SEMESTER_ID && x.YEAR == aCA_SEMESTER_STD_COURSE.YEAR && x.DEPARTMENT_ID == dept_id).ToList();
                        if (cou.Count > 0)
                        {
                            // Set once per student, and used both as the foreign key of each
                            // course row and in the duplicate check below.
                            aCA_SEMESTER_STD_COURSE.SEMESTER_STUDENT_ID = reg_id; 
                           foreach (MASTER_COURSE cou1 in cou)
                            {
                                aCA_SEMESTER_STD_COURSE.COURSE_CODE = cou1.COURSE_CODE;

                                // Checks by course code and semester registration, so posting the
                                // same form again adds only courses still missing.
                                ACA_SEMESTER_STD_COURSE st_sem = db.ACA_SEMESTER_STD_COURSE.Where(x => x.COURSE_CODE == aCA_SEMESTER_STD_COURSE.COURSE_CODE && x.SEMESTER_STUDENT_ID ==aCA_SEMESTER_STD_COURSE.SEMESTER_STUDENT_ID).FirstOrDefault(); 
                                if (st_sem == null) { 
                                    // One entity instance is reused for every insert. The key and
                                    // every mark, flag and status field are reset each time so
                                    // nothing carries over from the previous course. The entity is
                                    // detached after each save so the next Add treats it as a new
                                    // row rather than one already tracked.
                                    aCA_SEMESTER_STD_COURSE.ID = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.IS_FINAL = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.IS_FINAL_FIRST_EXAMINER = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.IS_FINAL_FIRST_SUPLI = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.IS_FINAL_SECOND_EXAMINER = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.IS_FINAL_SECOND_SUPLI = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.IS_FINAL_THIRD_EXAMINER = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.IS_FINAL_THIRD_SUPLI = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.IS_SPL = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.IS_SPL_FINAL = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.IS_SPL_PUBLISH = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.IS_SUPPLE = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.IS_SUPPLE_FINAL = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.IS_SUPPLE_PUBLISH = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.INTERNAL_MARKS_SECOND_EXAMINER = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.INTERNAL_MARKS_FIRST_EXAMINER = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.INTERNAL_MARKS_FIRST_EXAMINER = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.INTERNAL_MARKS = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.HEAD_STATUS = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.GRADE_POINT_SUPL = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.GRADE_POINT = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.FIRST_SUPL_MARKS = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.FIRST_EXAMINER_MARKS = default(decimal);
                                    // These two columns are text, so they start as "0" rather than
                                    // a numeric default.
                                    aCA_SEMESTER_STD_COURSE.FINAL_MARK = "0";
                                    aCA_SEMESTER_STD_COURSE.EXTERNAL_THESIS_EVALUTION = "0";
                                    aCA_SEMESTER_STD_COURSE.DEAN_STATUS = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.CREDIT_EARNED_SUPL = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.CREDIT_EARNED = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.AVG_MARKS = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.APPROVE = 1;
                                    aCA_SEMESTER_STD_COURSE.THIRD_EXAMINER_NEED = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.STATUS = 1;
                                    aCA_SEMESTER_STD_COURSE.TOTAL_MARKS = default(decimal);
                                    // Level and attempted credit are copied from the master
                                    // course, while all earned-credit and grade fields start at
                                    // zero.
                                    aCA_SEMESTER_STD_COURSE.LEVEL_ID = cou1.LEVEL_ID;
                                    aCA_SEMESTER_STD_COURSE.SECOND_EXAMINER_MARKS = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.THIRD_EXAMINER_MARKS = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.SECOND_SUPL_MARKS = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.THIRD_SUPL_MARKS = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.TOTAL_MARKS_SUPL = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.SUPL_AVG_MARKS = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.THIRD_SUPLI_NEED = default(decimal);
                                    aCA_SEMESTER_STD_COURSE.CREDIT_ATTEMPED = Convert.ToInt32(cou1.COURSE_CREDIT);
                                    db.ACA_SEMESTER_STD_COURSE.Add(aCA_SEMESTER_STD_COURSE);
                                    db.SaveChanges();
                                    // Without this Detach the context would still be tracking the
                                    // instance under its new key when it is added again for the
                                    // next course.
                                    db.Entry(aCA_SEMESTER_STD_COURSE).State = EntityState.Detached;
                                }
                        }
                        }

                    }
                    i++;
                }
            }
            // Answers the string "true" whenever binding succeeded, even if every student and
            // course already existed and nothing was inserted.
            string msg = ModelState.IsValid ? "true" : "false";
            return Json(msg, JsonRequestBehavior.AllowGet);
        }

        // GET: /Exam/Stdreg/Edit/5
        public ActionResult Edit(decimal id)
        {
            // Looks up by primary key only. Unlike Details, there is no faculty or department
            // check here.
            ACA_SEMESTER_OFFER_STD aCA_SEMESTER_OFFER_STD = db.ACA_SEMESTER_OFFER_STD.Find(id);
            if (aCA_SEMESTER_OFFER_STD == null)
            {
                return HttpNotFound();
            }
            return View(aCA_SEMESTER_OFFER_STD);
        }

        // POST: /Exam/Stdreg/Edit/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "ID,STUDENT_ID,SEMESTER_REGSTRATION_DATE,PROGRAM_ID,BATCH_ID,SEMESTER_ID,YEAR,SESSION_ID,LEVEL_ID,SCHEDULE_ID,APPROVE,IS_PRINT,PRINT_DATE,STATUS,RESULT_HOLD,GEN_ADMIT_CARD")] ACA_SEMESTER_OFFER_STD aCA_SEMESTER_OFFER_STD)
        {
            if (ModelState.IsValid)
            {
                // Marking the whole entity Modified writes every mapped column. Columns outside
                // the Bind list, or absent from the form, are saved with whatever value the binder
                // left, typically the type default.
                db.Entry(aCA_SEMESTER_OFFER_STD).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            // Redisplays the form with the posted values and validation errors when binding fails.
            return View(aCA_SEMESTER_OFFER_STD);
        }

        // GET: /Exam/Stdreg/Delete/5
        public ActionResult Delete(decimal id)
        {
            ACA_SEMESTER_OFFER_STD aCA_SEMESTER_OFFER_STD = db.ACA_SEMESTER_OFFER_STD.Find(id);
            if (aCA_SEMESTER_OFFER_STD == null)
            {
                return HttpNotFound();
            }
            return View(aCA_SEMESTER_OFFER_STD);
        }

        // POST: /Exam/Stdreg/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(decimal id)
        {
            // Re-reads by key so a stale or unknown ID yields HttpNotFound. This action removes
            // only the offer row itself.
            ACA_SEMESTER_OFFER_STD aCA_SEMESTER_OFFER_STD = db.ACA_SEMESTER_OFFER_STD.Find(id);
            if (aCA_SEMESTER_OFFER_STD == null)
            {
                return HttpNotFound();
            }
            db.ACA_SEMESTER_OFFER_STD.Remove(aCA_SEMESTER_OFFER_STD);
            db.SaveChanges();
            return RedirectToAction("Index");
        }

        public JsonResult get_students(ACADEMIC_STUDENT_PERSONAL sTUDENT_PERSONAL, int id = 0)
        {
            // Missing keys convert to 0. Only faculty, department, programme and session take part
            // in the query.
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            int dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            int programme_id = Convert.ToInt32(Request["PROGRAM_ID"]);
            int semester_id = Convert.ToInt32(Request["SEMESTER_ID"]);
            int year = Convert.ToInt32(Request["YEAR"]);
            int session_id = Convert.ToInt32(Request["SESSION_ID"]);
            // Selects just STUDENT_ID and FULL_NAME, so the other StdregModel fields stay at their
            // defaults in the JSON. The cast holds because ToList returns a List.
            var student = (List<StdregModel>)db.Database.SqlQuery<StdregModel>(" SELECT T1.STUDENT_ID,T1.FULL_NAME FROM ACADEMIC_STUDENT_PERSONAL T1 " +
                      "WHERE T1.FACULTY_ID=" + faculty_id + " AND T1.DEPARTMENT_ID=" + dept_id + " AND T1.PROGRAM_ID=" + programme_id + " AND T1.SESSION_ID=" + session_id).ToList();
            return Json(student, JsonRequestBehavior.AllowGet);
        }
        public JsonResult get_dept()
        {
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            // Returns full department entities for the chosen faculty to fill a dependent
            // dropdown; a missing FACULTY_ID filters by 0.
            var model = (from xx in db.MASTER_DEPARTMENT where xx.FACULTY_ID == faculty_id select xx).ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public JsonResult get_programme()
        {
            int faculty_id = Convert.ToInt32(Request["FACULTY_ID"]);
            int dept_id = Convert.ToInt32(Request["DEPARTMENT_ID"]);
            // Programmes must match both faculty and department, so a department posted with the
            // wrong faculty returns an empty list.
            var model = (from xx in db.MASTER_ACADEMIC_PROGRAM where xx.FACULTY_ID == faculty_id && xx.DEPARTMENT_ID == dept_id select xx).ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public JsonResult get_semester()
        {
            int level_id = Convert.ToInt32(Request["LEVEL_ID"]);
            // Semesters are filtered by level, which is how Index's level dropdown narrows the
            // semester list.
            var model = (from xx in db.MASTER_SEMESTER where xx.LEVEL_ID == level_id select xx).ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the shared context only on an explicit dispose, not during finalization.
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
