/*
 * Manages course records for the signed-in user's faculty and department, which every action reads
 * from session keys that must be set before any request. Index lists active courses, optionally
 * narrowed by semester and year, and pages them. The Create and Edit pairs fill ViewData dropdowns
 * on GET and rebuild them on POST so a failed form can be shown again. Saves go through one shared
 * Entities context per controller instance. Delete only sets STATUS to 0, and two JSON actions
 * answer course-code availability and semester-by-level lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using IUMS.Entities;
using DRAVATRO.Models.Master;
using System.Data;
using System.Data.Entity;
using PagedList;
using LCMS.Library;
using IUMS.Filter;



namespace DRAVATRO.Controllers.Master
{
    /// <summary>
    /// The attribute sits on the class, so it applies to every action declared below.
    /// </summary>
    [UserAuthenticationFilter]
    public class MastercourseController : Controller
    {
        /// <summary>
        /// A single context is created with the controller, used by every action it serves, and
        /// released in Dispose at the end of the class.
        /// </summary>
        private Entities db = new Entities();


        public ActionResult Index(int? i)
        {
            // Convert.ToInt32 turns a missing session value into 0, so an absent faculty or
            // department gives empty dropdowns and no course rows rather than an error.
            int ProgramID = Convert.ToInt32(Session["program_id"]);
            int facultyID = Convert.ToInt32(Session["faculty_id"]);
            int deptID = Convert.ToInt32(Session["dept_id"]);
            // Calling ToString on a missing username session entry throws NullReferenceException,
            // so this action needs a populated session.
            String username = Session["username"].ToString();

            // ToList pulls the whole table into memory and the Where then runs in memory, keeping
            // only the session's faculty in the dropdown.
            var faculty_list = new SelectList(db.MASTER_FACULTY.ToList().Where(x => x.ID == facultyID), "ID", "FACULTY_NAME");
            ViewData["faculty_list"] = faculty_list;

            var dept_list = new SelectList(db.MASTER_DEPARTMENT.ToList().Where(x => x.FACULTY_ID == facultyID && x.ID == deptID), "ID", "DEPARTMENT_NAME");
            ViewData["dept_list"] = dept_list;

            // Here, and in the Create GET, programs are filtered by department alone; the Create
            // POST and both Edit actions also require the session program ID.
            var program_list = new SelectList(db.MASTER_ACADEMIC_PROGRAM.ToList().Where(x => x.DEPARTMENT_ID == deptID), "ID", "PROGRAM_NAME");
            ViewData["program_list"] = program_list;

            var semester_list = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");
            ViewData["semester_list"] = semester_list;

            // Sorting is on the Value string, not a number: values of equal length come out newest
            // first, but a value starting with "9" sorts above one starting with "10". The result
            // is an ordered sequence of SelectListItem, not a SelectList.
            var exam_year = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME").OrderByDescending(x => x.Value);
            ViewData["exam_year"] = exam_year;

            // This also sorts descending by the ID text, so string ordering applies here as well.
            var aca_session = new SelectList(db.MASTER_APPLICANT_SESSION.ToList(), "ID", "APPLICANT_SESSION").OrderByDescending(x => x.Value);
            ViewData["aca_session"] = aca_session;

            // This view sorts levels by Value, but the Create POST and both Edit actions sort them
            // by Text, so the order can differ between screens.
            var level_id = new SelectList(db.MASTER_LEVEL.ToList(), "ID", "LEVEL_NAME").OrderBy(x => x.Value);
            ViewData["level_id"] = level_id;

            int pageSize = 100;
            // A null page parameter means the first page.
            int pageNumber = (i ?? 1);
            var start_row = 1;
            if (pageNumber > 1)
            {
                // This gives the row number shown beside the first record of the page. For
                // example, page 3 with a page size of 100 gives (2 * 100) + 1 = 201.
                start_row = ((pageNumber - 1) * pageSize) + 1;
            }
            ViewBag.start_row = start_row;

            // The Request indexer reads these filters from the query string or the posted form,
            // whichever carries them.
            string SEMESTER_ID = Request["SEMESTER_ID"];
            string YEAR = Request["YEAR"];
            string sqlCond = "";
            string condSemester = "";
            string condYear = "";
            List<object> sqlParams = new List<object>();
            if (!String.IsNullOrEmpty(SEMESTER_ID))
            {
                // The placeholder index is taken before the value is added, so it always matches
                // that value's position in sqlParams. With only a semester it is {0}; with both
                // filters the semester is {0} and the year is {1}; with only a year, the year is
                // {0}.
                condSemester = " AND SEMESTER_ID={" + sqlParams.Count + "}";
                sqlParams.Add(SEMESTER_ID);
            }
            if (!String.IsNullOrEmpty(YEAR))
            {
                condYear = " AND YEAR={" + sqlParams.Count + "}";
                sqlParams.Add(YEAR);
            }
            sqlCond = condSemester + condYear;
            // The integer department and faculty IDs are written into the SQL text, while the
            // optional filters go in as parameters through the {n} placeholders. Only rows with
            // STATUS = 1 are returned, with columns mapped by name onto MastercourseModel. The
            // full result is loaded before paging.
            var data = db.Database.SqlQuery<MastercourseModel>("SELECT * FROM MASTER_COURSE WHERE DEPARTMENT_ID ="+ deptID + " AND FACULTY_ID ="+ facultyID + " AND STATUS =1" + sqlCond + "", sqlParams.ToArray()).ToList();

            // Paging happens in memory on the already loaded list.
            return View(data.ToPagedList(i ?? 1, pageSize));
        }


        //
        // GET: /Mastercourse/Details/5

        public ActionResult Details(decimal id)
        {
            // Find looks the row up by primary key alone; when there is no such row, the action
            // returns 404.
            MASTER_COURSE mastercourse = db.MASTER_COURSE.Find(id);

            if (mastercourse == null)
            {
                return HttpNotFound();
            }
            return View(mastercourse);

        }

        //
        // GET: /Mastercourse/Create
        public ActionResult Create()
        {
            // The Create form needs the same session keys as Index, and a missing username throws
            // here too.
            String username = Session["username"].ToString();
            int verified_by = Convert.ToInt32(Session["userid"]);
            int facultyID = Convert.ToInt32(Session["faculty_id"]);
            int deptID = Convert.ToInt32(Session["dept_id"]);
            int ProgramID = Convert.ToInt32(Session["program_id"]);

            var faculty_list = new SelectList(db.MASTER_FACULTY.ToList().Where(x => x.ID == facultyID), "ID", "FACULTY_NAME");
            ViewData["faculty_list"] = faculty_list;

            var dept_list = new SelectList(db.MASTER_DEPARTMENT.ToList().Where(x => x.FACULTY_ID == facultyID && x.ID == deptID), "ID", "DEPARTMENT_NAME");
            ViewData["dept_list"] = dept_list;

            var program_list = new SelectList(db.MASTER_ACADEMIC_PROGRAM.ToList().Where(x => x.DEPARTMENT_ID == deptID), "ID", "PROGRAM_NAME");
            ViewData["program_list"] = program_list;

            var semester_list = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");
            ViewData["semester_list"] = semester_list;

            var exam_year = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME").OrderByDescending(x => x.Value);
            ViewData["exam_year"] = exam_year;

            var aca_session = new SelectList(db.MASTER_APPLICANT_SESSION.ToList(), "ID", "APPLICANT_SESSION").OrderByDescending(x => x.Value);
            ViewData["aca_session"] = aca_session;

            var level_id = new SelectList(db.MASTER_LEVEL.ToList(), "ID", "LEVEL_NAME").OrderBy(x => x.Value);
            ViewData["level_id"] = level_id;


            // The examiner quantity codes 1 to 3 are posted back and stored in EXAMINER_QTY.
            var EXAMINER_QTY = new List<SelectListItem>
            {
                new SelectListItem { Text = "Single Examiner", Value = "1"},
                new SelectListItem { Text = "Double Examiner", Value = "2"},
                new SelectListItem { Text = "Shared Examiner", Value = "3"}
            };
            ViewData["EXAMINER_QTY"] = EXAMINER_QTY;

            var PASS_MARKS = new List<SelectListItem>
            {
                new SelectListItem { Text = "40%", Value = "40"},
                new SelectListItem { Text = "50%", Value = "50"}
            };
            ViewData["PASS_MARKS"] = PASS_MARKS;

            // Codes are not in display order (Theory is 5 and Field Work is 1). The chosen value
            // is read from the raw request on save, because COURSE_TYPE is not in the Bind include
            // list.
            var COURSE_TYPE = new List<SelectListItem>
            {
                new SelectListItem { Text = "Theory", Value = "5"},
                new SelectListItem { Text = "Practical", Value = "6"},
                new SelectListItem { Text = "Field Work", Value = "1"},
                new SelectListItem { Text = "Viva-Voce", Value = "2"},
                new SelectListItem { Text = "Project", Value = "3"},
                new SelectListItem { Text = "Thesis", Value = "4"}
            };
            ViewData["COURSE_TYPE"] = COURSE_TYPE;

            return View();
        }

        //
        // POST: /Mastercourse/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "ID,COURSE_NAME,COURSE_CODE,COURSE_CREDIT,HOUR,IS_LABBASE,PREREQ_COURSE,CREATED_DATE,MODIFIED_DATE,CREATED_BY,MODIFIED_BY,STATUS,DEPARTMENT_ID,LEVEL_ID,SEMESTER_ID,YEAR,FACULTY_ID,PROGRAM_ID,IS_MAJOR_COURSE,IS_WAIVER_FOR_DIPLOMA_HOLDER,MAJOR_AREA_ID,DIPLOMA_LEVEL_ID,DIPLOMA_SEMESTER_ID,FULL_MARKS,PASS_MARKS,PRACTICAL_MARKS,THEORY_MARKS,INTERNAL_MARKS,LAB_MARKS,FIELD_WORK,EXAMINER_QTY")] MASTER_COURSE mastercourse)
        {
            // The value 1 marks a course as active: Index lists only STATUS = 1, and
            // DeleteConfirmed sets 0.
            int status = 1;
            {
                String username = Session["username"].ToString();
                int verified_by = Convert.ToInt32(Session["userid"]);
               
                    int facultyID = Convert.ToInt32(Session["faculty_id"]);
                    int deptID = Convert.ToInt32(Session["dept_id"]);
                    int ProgramID = Convert.ToInt32(Session["program_id"]);

                    // The dropdowns are rebuilt before saving so that View(mastercourse) at the
                    // end can render the form again when validation fails.
                    var faculty_list = new SelectList(db.MASTER_FACULTY.ToList().Where(x => x.ID == facultyID), "ID", "FACULTY_NAME");
                    ViewData["faculty_list"] = faculty_list;

                    var dept_list = new SelectList(db.MASTER_DEPARTMENT.ToList().Where(x => x.FACULTY_ID == facultyID && x.ID == deptID), "ID", "DEPARTMENT_NAME");
                    ViewData["dept_list"] = dept_list;

                    // Unlike the GET action, the program list here is also limited to the
                    // session's program ID.
                    var program_list = new SelectList(db.MASTER_ACADEMIC_PROGRAM.ToList().Where(x => x.DEPARTMENT_ID == deptID && x.ID == ProgramID), "ID", "PROGRAM_NAME");
                    ViewData["program_list"] = program_list;

                    var semester_list = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");
                    ViewData["semester_list"] = semester_list;

                    var exam_year = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME").OrderByDescending(x => x.Value);
                    ViewData["exam_year"] = exam_year;

                    var aca_session = new SelectList(db.MASTER_APPLICANT_SESSION.ToList(), "ID", "APPLICANT_SESSION").OrderByDescending(x => x.Value);
                    ViewData["aca_session"] = aca_session;

                    var level_id = new SelectList(db.MASTER_LEVEL.ToList(), "ID", "LEVEL_NAME").OrderBy(x => x.Text);
                    ViewData["level_id"] = level_id;


                    var EXAMINER_QTY = new List<SelectListItem>
            {
                new SelectListItem { Text = "Single Examiner", Value = "1"},
                new SelectListItem { Text = "Double Examiner", Value = "2"},
                new SelectListItem { Text = "Shared Examiner", Value = "3"}
            };
                    ViewData["EXAMINER_QTY"] = EXAMINER_QTY;

                    var PASS_MARKS = new List<SelectListItem>
            {
                new SelectListItem { Text = "40%", Value = "40"},
                new SelectListItem { Text = "50%", Value = "50"}
            };
                    ViewData["PASS_MARKS"] = PASS_MARKS;

                    var COURSE_TYPE = new List<SelectListItem>
            {
                new SelectListItem { Text = "Theory", Value = "5"},
                new SelectListItem { Text = "Practical", Value = "6"},
                new SelectListItem { Text = "Field Work", Value = "1"},
                new SelectListItem { Text = "Viva-Voce", Value = "2"},
                new SelectListItem { Text = "Project", Value = "3"},
                new SelectListItem { Text = "Thesis", Value = "4"}
            };
                    ViewData["COURSE_TYPE"] = COURSE_TYPE;

                MastercourseModel mastercourse_model = new MastercourseModel();
                DateTime todayDate = DateTime.Today;

                mastercourse.STATUS = status;

                // The new ID is the highest existing ID plus one, or 1 when the table is empty;
                // for example, a current maximum of 57 gives 58. This replaces any ID posted with
                // the form.
                MASTER_COURSE get_max_id = db.MASTER_COURSE.OrderByDescending(x => x.ID).FirstOrDefault();
                int id = get_max_id == null ? 1 : Convert.ToInt32(get_max_id.ID) + 1;
                mastercourse.ID = id;
                // The creator is the session user ID, which becomes 0 if the key is missing.
                // MODIFIED_BY starts at 0 until an edit sets it.
                mastercourse.CREATED_BY = verified_by;
                mastercourse.MODIFIED_BY = 0;
                mastercourse.CREATED_DATE = todayDate;
                // These flags and marks are forced to 0 whatever the form posted, even though they
                // are in the Bind include list.
                mastercourse.IS_LABBASE = 0;
                mastercourse.MAJOR_AREA_ID = 0;
                mastercourse.IS_WAIVER_FOR_DIPLOMA_HOLDER = 0;
                mastercourse.PRACTICAL_MARKS = 0;
                mastercourse.DIPLOMA_LEVEL_ID = 0;
                mastercourse.DIPLOMA_SEMESTER_ID = 0;
                mastercourse.FIELD_WORK = 0;
                mastercourse.MODIFIED_DATE = todayDate;
                mastercourse.LAB_MARKS=0;
            }
            // The prerequisite is stored as the string "0", not as a number or null.
            mastercourse.PREREQ_COURSE = "0";
            // A missing COURSE_TYPE gives Convert.ToInt32(null) = 0, and non-numeric text throws
            // FormatException.
            mastercourse.COURSE_TYPE = Convert.ToInt32(Request["COURSE_TYPE"]);
            // ModelState was set during binding, so the server-side assignments above do not clear
            // errors recorded for the posted fields.
            if (ModelState.IsValid)
            {
                db.MASTER_COURSE.Add(mastercourse);
                db.SaveChanges();
                // The redirect carries a success message through the Success extension on the
                // redirect result.
                return this.RedirectToAction("Index").Success("Course added successfully");
            }
            return View(mastercourse);

        }

        //
        // GET: /Mastercourse/Edit/5

        public ActionResult Edit(decimal id)
        {
            String username = Session["username"].ToString();
            int verified_by = Convert.ToInt32(Session["userid"]);
            int facultyID = Convert.ToInt32(Session["faculty_id"]);
            int deptID = Convert.ToInt32(Session["dept_id"]);
            int ProgramID = Convert.ToInt32(Session["program_id"]);

            // The row is read with raw SQL into MastercourseModel rather than through the entity
            // set. FirstOrDefault yields null when no row has this ID.
            MastercourseModel mastercourse = db.Database.SqlQuery<MastercourseModel>("SELECT * FROM MASTER_COURSE WHERE ID=" + id).FirstOrDefault();

            var faculty_list = new SelectList(db.MASTER_FACULTY.ToList().Where(x => x.ID == facultyID), "ID", "FACULTY_NAME");
            ViewData["faculty_list"] = faculty_list;

            var dept_list = new SelectList(db.MASTER_DEPARTMENT.ToList().Where(x => x.FACULTY_ID == facultyID && x.ID == deptID), "ID", "DEPARTMENT_NAME");
            ViewData["dept_list"] = dept_list;

            var program_list = new SelectList(db.MASTER_ACADEMIC_PROGRAM.ToList().Where(x => x.DEPARTMENT_ID == deptID && x.ID == ProgramID), "ID", "PROGRAM_NAME");
            ViewData["program_list"] = program_list;

            var semester_list = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");
            ViewData["semester_list"] = semester_list;

            var exam_year = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME").OrderByDescending(x => x.Value);
            ViewData["exam_year"] = exam_year;

            var aca_session = new SelectList(db.MASTER_APPLICANT_SESSION.ToList(), "ID", "APPLICANT_SESSION").OrderByDescending(x => x.Value);
            ViewData["aca_session"] = aca_session;

            // The course's LEVEL_ID is passed as the selected value so that the level dropdown
            // opens on it. When no course was found, null is passed and nothing is preselected.
            var level_id = new SelectList(db.MASTER_LEVEL.ToList(), "ID", "LEVEL_NAME", mastercourse != null ? mastercourse.LEVEL_ID : null).OrderBy(x => x.Text);
            ViewData["level_id"] = level_id;


            var EXAMINER_QTY = new List<SelectListItem>
            {
                new SelectListItem { Text = "Single Examiner", Value = "1"},
                new SelectListItem { Text = "Double Examiner", Value = "2"},
                new SelectListItem { Text = "Shared Examiner", Value = "3"}
            };
            ViewData["EXAMINER_QTY"] = EXAMINER_QTY;

            var PASS_MARKS = new List<SelectListItem>
            {
                new SelectListItem { Text = "40%", Value = "40"},
                new SelectListItem { Text = "50%", Value = "50"}
            };
            ViewData["PASS_MARKS"] = PASS_MARKS;

            var COURSE_TYPE = new List<SelectListItem>
            {
                new SelectListItem { Text = "Theory", Value = "5"},
                new SelectListItem { Text = "Practical", Value = "6"},
                new SelectListItem { Text = "Field Work", Value = "1"},
                new SelectListItem { Text = "Viva-Voce", Value = "2"},
                new SelectListItem { Text = "Project", Value = "3"},
                new SelectListItem { Text = "Thesis", Value = "4"}
            };
            ViewData["COURSE_TYPE"] = COURSE_TYPE;

            // The dropdowns above are built before this check, so the 404 path still runs all
            // their queries.
            if (mastercourse == null)
            {
                return HttpNotFound();
            }

                return View(mastercourse);
        }

        //
        // POST: /Mastercourse/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "ID,COURSE_NAME,COURSE_CODE,COURSE_CREDIT,HOUR,IS_LABBASE,PREREQ_COURSE,CREATED_DATE,MODIFIED_DATE,CREATED_BY,MODIFIED_BY,STATUS,DEPARTMENT_ID,LEVEL_ID,SEMESTER_ID,YEAR,FACULTY_ID,PROGRAM_ID,IS_MAJOR_COURSE,IS_WAIVER_FOR_DIPLOMA_HOLDER,MAJOR_AREA_ID,DIPLOMA_LEVEL_ID,DIPLOMA_SEMESTER_ID,FULL_MARKS,PASS_MARKS,PRACTICAL_MARKS,THEORY_MARKS,INTERNAL_MARKS,LAB_MARKS,FIELD_WORK,EXAMINER_QTY")] MASTER_COURSE mastercourse)
        {
            // The POST rebuilds every dropdown, as Create does, so the invalid-model return at the
            // end can render the form again.
            String username = Session["username"].ToString();
            int verified_by = Convert.ToInt32(Session["userid"]);
          int  facultyID = Convert.ToInt32(Session["faculty_id"]);
           int deptID = Convert.ToInt32(Session["dept_id"]);
         int  ProgramID = Convert.ToInt32(Session["program_id"]);

            var faculty_list = new SelectList(db.MASTER_FACULTY.ToList().Where(x => x.ID == facultyID), "ID", "FACULTY_NAME");
            ViewData["faculty_list"] = faculty_list;

            var dept_list = new SelectList(db.MASTER_DEPARTMENT.ToList().Where(x => x.FACULTY_ID == facultyID && x.ID == deptID), "ID", "DEPARTMENT_NAME");
            ViewData["dept_list"] = dept_list;

            var program_list = new SelectList(db.MASTER_ACADEMIC_PROGRAM.ToList().Where(x => x.DEPARTMENT_ID == deptID && x.ID == ProgramID), "ID", "PROGRAM_NAME");
            ViewData["program_list"] = program_list;

            var semester_list = new SelectList(db.MASTER_SEMESTER.ToList(), "ID", "SEMESTER_NAME");
            ViewData["semester_list"] = semester_list;

            var exam_year = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME").OrderByDescending(x=>x.Value);
            ViewData["exam_year"] = exam_year;

            var aca_session = new SelectList(db.MASTER_APPLICANT_SESSION.ToList(), "ID", "APPLICANT_SESSION").OrderByDescending(x => x.Value);
            ViewData["aca_session"] = aca_session;

            var level_id = new SelectList(db.MASTER_LEVEL.ToList(), "ID", "LEVEL_NAME").OrderBy(x => x.Text);
            ViewData["level_id"] = level_id;

            var EXAMINER_QTY = new List<SelectListItem>
            {
                new SelectListItem { Text = "Single Examiner", Value = "1"},
                new SelectListItem { Text = "Double Examiner", Value = "2"},
                new SelectListItem { Text = "Shared Examiner", Value = "3"}
            };
            ViewData["EXAMINER_QTY"] = EXAMINER_QTY;

            var PASS_MARKS = new List<SelectListItem>
            {
                new SelectListItem { Text = "40%", Value = "40"},
                new SelectListItem { Text = "50%", Value = "50"}
            };
            ViewData["PASS_MARKS"] = PASS_MARKS;

            var COURSE_TYPE = new List<SelectListItem>
            {
                new SelectListItem { Text = "Theory", Value = "5"},
                new SelectListItem { Text = "Practical", Value = "6"},
                new SelectListItem { Text = "Field Work", Value = "1"},
                new SelectListItem { Text = "Viva-Voce", Value = "2"},
                new SelectListItem { Text = "Project", Value = "3"},
                new SelectListItem { Text = "Thesis", Value = "4"}
            };
            ViewData["COURSE_TYPE"] = COURSE_TYPE;

            // The posted entity is never attached to the context. Only a validated model leads to
            // loading and updating the stored row.
            if (ModelState.IsValid)
            {
                DateTime todayDate = DateTime.Today;

                // The row must belong to the session's department and faculty. A posted ID outside
                // that scope finds nothing and gets 404.
                MASTER_COURSE get_course = db.MASTER_COURSE.Where(C => C.ID == mastercourse.ID && C.DEPARTMENT_ID == deptID && C.FACULTY_ID == facultyID).FirstOrDefault();
                if (get_course == null)
                {
                    return HttpNotFound();
                }
                // As in Create, the course type comes from the raw request field. A missing value
                // stores 0, and non-numeric text throws.
                get_course.COURSE_TYPE = Convert.ToInt32(Request["COURSE_TYPE"]);
                // Only the fields assigned from here to EXAMINER_QTY are copied. STATUS, the
                // created fields, IS_LABBASE and the other bound fields keep their stored values.
                get_course.COURSE_CODE = mastercourse.COURSE_CODE;
                get_course.COURSE_CREDIT = mastercourse.COURSE_CREDIT;
                get_course.COURSE_NAME = mastercourse.COURSE_NAME;
                get_course.DEPARTMENT_ID = mastercourse.DEPARTMENT_ID;
                get_course.FACULTY_ID = mastercourse.FACULTY_ID;
                get_course.FULL_MARKS = mastercourse.FULL_MARKS;
                get_course.HOUR = mastercourse.HOUR;
                get_course.INTERNAL_MARKS = mastercourse.INTERNAL_MARKS;
                get_course.LEVEL_ID = mastercourse.LEVEL_ID;
                // The editor is recorded from the session user ID, and the modified date is set to
                // today without a time part.
                get_course.MODIFIED_BY = verified_by;
                get_course.PROGRAM_ID = mastercourse.PROGRAM_ID;
                get_course.SEMESTER_ID = mastercourse.SEMESTER_ID;
                get_course.THEORY_MARKS = mastercourse.THEORY_MARKS;
                get_course.YEAR = mastercourse.YEAR;
                get_course.PASS_MARKS = mastercourse.PASS_MARKS;
                get_course.MODIFIED_DATE = todayDate;
                get_course.EXAMINER_QTY = mastercourse.EXAMINER_QTY;
                // SaveChanges writes the property changes tracked on get_course, the row loaded
                // above.
                db.SaveChanges();
                return this.RedirectToAction("Index");
            }
            // An invalid model re-renders the form with the posted values and the dropdowns
            // rebuilt above.
            return View(mastercourse);
        }

        //
        // GET: /Mastercourse/Delete/5

        public ActionResult Delete(decimal id)
        {

            // Like Details, this looks the row up by primary key only, and the confirmation view
            // shows whatever row is found.
            MASTER_COURSE mastercourse = db.MASTER_COURSE.Find(id);

            if (mastercourse == null)
            {
                return HttpNotFound();
            }
            return View(mastercourse);
        }

        //
        // POST: /Mastercourse/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(decimal id)
        {
            int facultyID = Convert.ToInt32(Session["faculty_id"]);
            int deptID = Convert.ToInt32(Session["dept_id"]);
            MASTER_COURSE mastercourse = db.MASTER_COURSE.Find(id);
            // The delete only goes ahead for a course in the session's department and faculty; any
            // other ID gets 404.
            MASTER_COURSE get_course = db.MASTER_COURSE.Where(C => C.ID == id && C.DEPARTMENT_ID == deptID && C.FACULTY_ID == facultyID).FirstOrDefault();
            if (get_course == null)
            {
                return HttpNotFound();
            }
            // This is a soft delete: the row stays in the table, but Index stops listing it
            // because it filters on STATUS = 1.
            get_course.STATUS = 0;
            db.SaveChanges();
            return this.RedirectToAction("Index");
        }

        /// <summary>
        /// AllowAnonymous lets this lookup be called without authorization, and
        /// JsonRequestBehavior.AllowGet allows GET requests.
        /// </summary>
        [AllowAnonymous]
        public JsonResult iscourse_available(String COURSE_CODE,int PROGRAM_ID,int ID)
        {
            if(ID == 0)
            {
                return Json(!db.MASTER_COURSE.Any(x => x.COURSE_CODE == COURSE_CODE && x.PROGRAM_ID == PROGRAM_ID ), JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(!db.MASTER_COURSE.Any(x => x.COURSE_CODE == COURSE_CODE && x.PROGRAM_ID == PROGRAM_ID && x.ID!=ID), JsonRequestBehavior.AllowGet);
            }
            
        }


        public JsonResult get_semester()
        {
            // A missing LEVEL_ID becomes 0, and the query then returns the semesters whose
            // LEVEL_ID is 0.
            int level_id = Convert.ToInt32(Request["LEVEL_ID"]);
           // The matching MASTER_SEMESTER entities are serialized directly as the JSON response.
           var Cgpa_settings = db.MASTER_SEMESTER.Where(x => x.LEVEL_ID == level_id).ToList();
            return Json(Cgpa_settings, JsonRequestBehavior.AllowGet);
        }




        /// <summary>
        /// MVC calls this when the controller is released. It disposes the shared context created
        /// with the instance.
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
