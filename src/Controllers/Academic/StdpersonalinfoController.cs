/*
 * Serves the pages that list, show, create, edit and delete student personal records, plus two
 * JSON lookups that return the departments of a faculty and the programs of a department. Every
 * action works through the single context in db, which lives as long as the controller instance
 * and is released in Dispose. Index turns optional request values into a parameterised raw SQL
 * filter and pages the result 100 rows at a time. The Create post saves the record under the next
 * free ID. If no user account has the student ID as its username, it then creates one with a
 * random password and mails the credentials when an email address is present.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using IUMS.Entities;
using PagedList;
using IUMS.Filter;
using System.Data.Entity;
using System.Data.SqlClient;
using IUMS.Manager;
using System.IO;
using System.Security.Cryptography;

using DRAVATRO.Library;
using Rotativa;
using System.Text;

namespace DRAVATRO.Controllers.Academic
{
    /// <summary>
    /// Every action in this controller runs behind UserAuthenticationFilter.
    /// </summary>
    [UserAuthenticationFilter]
    public class StdpersonalinfoController : Controller
    {
        /// <summary>
        /// All actions of one controller instance share this context, so every query and save in a
        /// request goes through it until Dispose releases it.
        /// </summary>
        private Entities db = new Entities();

        /// <summary>
        /// Lists student records filtered by the optional FACULTY, DEPARTMENT, PROGRAM, SESSION and
        /// STUDENT_ID request values. i is the 1-based page number; null means page 1.
        /// </summary>
        public ActionResult Index(int? i)
        {
            ViewData["faculty_list"] = new SelectList(db.MASTER_FACULTY.ToList(), "ID", "FACULTY_NAME");

            // Each dropdown is sorted on its value string in descending order, so numeric IDs
            // order as text: for example "9" comes before "10".
            ViewData["exam_year"] = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME").OrderByDescending(x => x.Value);
            ViewData["aca_session"] = new SelectList(db.MASTER_APPLICANT_SESSION.ToList(), "ID", "APPLICANT_SESSION").OrderByDescending(x => x.Value);
            ViewData["program_type"] = new SelectList(db.MASTER_PROGRAM_TYPE.ToList(), "ID", "PROGRAM_TYPE").OrderByDescending(x => x.Value);
            ViewData["hall"] = new SelectList(db.HALLs.ToList(), "ID", "HALL_NAME").OrderByDescending(x => x.Value);

            // Request looks these names up across the query string, form, cookies and server
            // variables; a missing or empty value leaves that filter out.
            string FACULTY = Request["FACULTY"];
            string DEPARTMENT = Request["DEPARTMENT"];
            string PROGRAM = Request["PROGRAM"];
            string SESSION = Request["SESSION"];

            string STUDENT_ID = Request["STUDENT_ID"];

            string Query_FACULTY = "";
            string Query_DEPARTMENT = "";
            string Query_PROGRAM = "";
            string Query_SESSION = "";
            string Query_STUDENT_ID = "";
            // Filters are passed as SqlQuery parameters. Each clause embeds the placeholder {n},
            // where n is the parameter count before the value is added, so indices stay in step
            // with the list. With only FACULTY and SESSION set, the clauses read FACULTY_ID={0}
            // and SESSION_ID={1}.
            List<object> parameters = new List<object>();

            if (!String.IsNullOrEmpty(FACULTY))
            {
                Query_FACULTY = " AND FACULTY_ID={" + parameters.Count + "}";
                parameters.Add(FACULTY);
            }

            if (!String.IsNullOrEmpty(DEPARTMENT))
            {
                Query_DEPARTMENT = " AND DEPARTMENT_ID={" + parameters.Count + "}";
                parameters.Add(DEPARTMENT);
            }

            if (!String.IsNullOrEmpty(PROGRAM))
            {
                // PROGRAM matches as a substring: input 12 becomes the pattern %12%, which also
                // matches 112 or 120.
                Query_PROGRAM = " AND PROGRAM_ID LIKE {" + parameters.Count + "}";
                parameters.Add("%" + PROGRAM + "%");
            }

            if (!String.IsNullOrEmpty(SESSION))
            {
                Query_SESSION = " AND SESSION_ID={" + parameters.Count + "}";
                parameters.Add(SESSION);
            }

            if (!String.IsNullOrEmpty(STUDENT_ID))
            {
                Query_STUDENT_ID = " AND STUDENT_ID={" + parameters.Count + "}";
                parameters.Add(STUDENT_ID);
            }

            string ALL_QUERY;
            // Every clause starts with AND, so appending them after WHERE 1=1 stays valid for any
            // combination of filters, including none.
            ALL_QUERY = Query_FACULTY + Query_DEPARTMENT + Query_PROGRAM + Query_SESSION + Query_STUDENT_ID;

            // start_row is the row number of the first item on the page, handed to the view. Page
            // 3 gives (3-1)*100+1 = 201; a null, 0 or 1 page gives 1.
            int recordsPerPage = 100;
            int pageNumber = Convert.ToInt32(i);
            int start_row = 1;
            if (pageNumber > 1)
            {
                start_row = ((pageNumber - 1) * recordsPerPage) + 1;
            }

            ViewBag.start_row = start_row;
            // All matching rows are loaded into memory, and paging happens afterwards in
            // ToPagedList rather than in SQL.
            List<IUMS.Entities.ACADEMIC_STUDENT_PERSONAL> list = db.Database.SqlQuery<IUMS.Entities.ACADEMIC_STUDENT_PERSONAL>("SELECT T1.* FROM ACADEMIC_STUDENT_PERSONAL T1 WHERE 1=1" + ALL_QUERY, parameters.ToArray()).ToList();

            // i ?? 1 shows the first page when no page number is given.
            var onePageOfProducts = list.ToPagedList(i ?? 1, recordsPerPage);
            return View(onePageOfProducts);
        }

        /// <summary>
        /// Shows one record, or returns 404 when no record has that ID.
        /// </summary>
        public ActionResult Details(decimal id)
        {
            ACADEMIC_STUDENT_PERSONAL aCADEMIC_STUDENT_PERSONAL = db.ACADEMIC_STUDENT_PERSONAL.Find(id);
            if (aCADEMIC_STUDENT_PERSONAL == null)
            {
                return HttpNotFound();
            }
            return View(aCADEMIC_STUDENT_PERSONAL);
        }

        /// <summary>
        /// Fills the same lookup lists as Index for the empty create form.
        /// </summary>
        public ActionResult Create()
        {
            ViewData["faculty_list"] = new SelectList(db.MASTER_FACULTY.ToList(), "ID", "FACULTY_NAME");

            ViewData["exam_year"] = new SelectList(db.MASTER_YEAR.ToList(), "YEAR_NAME", "YEAR_NAME").OrderByDescending(x => x.Value);
            ViewData["aca_session"] = new SelectList(db.MASTER_APPLICANT_SESSION.ToList(), "ID", "APPLICANT_SESSION").OrderByDescending(x => x.Value);
            ViewData["program_type"] = new SelectList(db.MASTER_PROGRAM_TYPE.ToList(), "ID", "PROGRAM_TYPE").OrderByDescending(x => x.Value);
            ViewData["hall"] = new SelectList(db.HALLs.ToList(), "ID", "HALL_NAME").OrderByDescending(x => x.Value);

            return View();
        }

        /// <summary>
        /// Bind restricts model binding to the listed properties; any property not listed keeps its
        /// default value on the new entity.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "ID,STUDENT_ID,FULL_NAME,GENDER,DATE_OF_BIRTH,PLACE_OF_BIRTH,MARITAL_STATUS,NATIONALITY,RELIGION,MAILING_ADDRESS,MOBILE_NO,HOME_PHONE,EMAIL,PERMANENT_ADDRESS,NATIONAL_ID,BLOOD_GROUP,COUNTRY,DISTRICT,FATHER_NAME,FATHER_OCCUPATION,FATHER_PHONE,FREEDOM_FIGHTER,MOTHER_NAME,MOTHER_OCCUPATION,MOTHER_PHONE,PHOTO,SIGNATURE,IS_ADMITTED_BRAC,IS_DISMISSED_ANY_INSTITUTE,ACADEMIC_HONORS_1,ACADEMIC_HONORS_2,ACADEMIC_HONORS_3,IS_ADMITTED_ANY_INST,CO_CURRICULAR_ACTIVITIES,PASSPORT_NO,USERNAME,RELIGION_OTHER,IS_ADMITTED_TEXT,IS_DISMISSFROM_TEXT,IS_ANYOTHER_TEXT,IS_COCURRICULAM_TEXT,IS_DEATH_TEXT,PROGRAM_ID,BATCH_ID,LEVEL_ID,SEMESTER_ID,SESSION_ID,YEAR,ROLL,VISITOR_ID,SECTION_ID,CATEGORY_ID,SCHEDULE_ID,THANA,APPROVAL_STATUS,ADMISSION_BY,REMARK,SSC_ROLL,HSC_ROLL,PACKAGE_ID,ADMISSION_DATE,PAYMENT_STATUS,DISCOUNT_TYPE,DISCOUNT_AMOUNT,RAPID_STATUS,USER_ID,VERIFIED_STATUS,ADMISSION_FEE,PAY_AMOUNT,ADVANCE,DUE,TRANSACTION_TYPE,RECEIVE_TO,RECEIVE_TO_1,CHEQUE_NO,CHEQUE_DATE,SCHOLARSHIP_AREA_ID,STUDENT_INVOICE_CODE,BOARD,BOARD_1,PROGRAM_TYPE,MERITORIOUS,SPORTS_CULTURAL,DISABLE,TRIBAL,SIBLING,DISMISSED_NOTE,DISMISSED,LOCAL_GUARDIAN_EMAIL,LOCAL_GUARDIAN_CONTACT_NO,LOCAL_GUARDIAN_ADDRESS,LOCAL_GUARDIAN_NAME,REFERENCE_EMAIL,REFERENCE_CONTACT_NO,REFERENCE_ADDRESS,REFERENCE_NAME,YEARLY_INCOME,GUARDIAN_RELATIONSHIP,GUARDIAN_EMAIL,GUARDIAN_PHONE,GUARDIAN_ADDRESS,GUARDIAN_PROFESSION,GUARDIAN_NAME,EXPERIENCE,BIRTH_CERTIFICATION,PERMANENT_EMAIL,PERMANENT_CONTACT_NO,PRESENT_EMAIL,PRESENT_CONTACT_NO,TOTAL_CREDIT,PROGRAM_TYPE_ID,PAYMENT_TYPE,PAYMENT_DATE,PAYMENT_COLLECT_BY,OTHER,NO_OF_SEMESTER,QUOTA,ATTACH_FILE,STATUS,FACULTY_ID,DEPARTMENT_ID,OFFICIAL_DISCOUNT,HALL_ID,REG_NO")] ACADEMIC_STUDENT_PERSONAL aCADEMIC_STUDENT_PERSONAL)
        {
            // Every new record is saved with STATUS 1, replacing any posted value; any account
            // created below gets role ID 3.
            int STATUS = Convert.ToInt32("1");
            int USER_ROLE_ID = 3;

            if (ModelState.IsValid)
            {

                // ID
                decimal AUTO_ID = Convert.ToDecimal(db.ACADEMIC_STUDENT_PERSONAL.Max(x => (decimal?)x.ID)) + 1;
                // The new ID is one above the highest existing ID. The nullable cast makes an
                // empty table give null, which converts to 0, so the first record gets ID 1.
                aCADEMIC_STUDENT_PERSONAL.ID = AUTO_ID;

                aCADEMIC_STUDENT_PERSONAL.STATUS = STATUS;

                db.ACADEMIC_STUDENT_PERSONAL.Add(aCADEMIC_STUDENT_PERSONAL);
                // The record is committed before the account step, so it stays stored even if
                // creating the user or sending mail throws afterwards.
                db.SaveChanges();

                USER _USER = new USER();
                // An account is matched on USERNAME equal to the student ID; when one exists, no
                // account is created and no mail is sent.
                var EXISTING_USER = db.USERS.Where(x => x.USERNAME == aCADEMIC_STUDENT_PERSONAL.STUDENT_ID).FirstOrDefault();

                if (EXISTING_USER == null)
                {
                    // GEN ID
                    decimal USER_ID = Convert.ToDecimal(db.USERS.Max(x => x.ID)) + 1;
                    string Random_Num = "";
                    string Final_pass = "";
                    Applicationpassword clsApplicationpassword = new Applicationpassword();
                    Emailer clsEmailer = new Emailer();

                    _USER.ID = USER_ID;
                    _USER.USERNAME = aCADEMIC_STUDENT_PERSONAL.STUDENT_ID;
                    _USER.FULL_NAME = aCADEMIC_STUDENT_PERSONAL.FULL_NAME;
                    _USER.EMAIL = aCADEMIC_STUDENT_PERSONAL.EMAIL;
                    _USER.MOBILE = aCADEMIC_STUDENT_PERSONAL.MOBILE_NO;
                    _USER.ROLE_ID = USER_ROLE_ID;
                    _USER.FACULTY_ID = Convert.ToDecimal(aCADEMIC_STUDENT_PERSONAL.FACULTY_ID);
                    _USER.DEPARTMENT_ID = Convert.ToDecimal(aCADEMIC_STUDENT_PERSONAL.DEPARTMENT_ID);
                    _USER.PROGRAM_ID = Convert.ToDecimal(aCADEMIC_STUDENT_PERSONAL.PROGRAM_ID);

                    // Four bytes from a cryptographic generator become an int. Masking with
                    // int.MaxValue clears the sign bit, so the value lies in 0 to 2147483647; for
                    // example -5 (0xFFFFFFFB) becomes 2147483643.
                    byte[] Random_Bytes = new byte[4];
                    using (RandomNumberGenerator Random_Generate = RandomNumberGenerator.Create())
                    {
                        Random_Generate.GetBytes(Random_Bytes);
                    }
                    Random_Num = (BitConverter.ToInt32(Random_Bytes, 0) & int.MaxValue).ToString();

                    // The account stores the result of password_gen applied to the number, while
                    // the plain number is what the user receives by mail.
                    Final_pass = clsApplicationpassword.password_gen(Random_Num);

                    _USER.PASSWORD = Final_pass;

                    db.USERS.Add(_USER);
                    db.SaveChanges();

                    // Mail goes out only when the account has an email, which is copied from the
                    // student record.
                    if (!String.IsNullOrEmpty(_USER.EMAIL))
                    {
                        clsEmailer.send_mail(_USER.EMAIL, "Dear " + _USER.FULL_NAME + " Your Login Information<br><p>Username: <b>" + _USER.USERNAME + "</b></p><p>Password:<b>" + Random_Num + "</b></p>", "Add New User", _USER.USERNAME);
                    }
                }
                // The existing-user and new-user paths both end on the list page; only a failed
                // validation redisplays the form.
                return RedirectToAction("Index");
            }

            return View(aCADEMIC_STUDENT_PERSONAL);
        }

        /// <summary>
        /// Loads the record for the edit form, or returns 404 when the ID is unknown.
        /// </summary>
        public ActionResult Edit(decimal id)
        {
            ACADEMIC_STUDENT_PERSONAL aCADEMIC_STUDENT_PERSONAL = db.ACADEMIC_STUDENT_PERSONAL.Find(id);
            if (aCADEMIC_STUDENT_PERSONAL == null)
            {
                return HttpNotFound();
            }
            return View(aCADEMIC_STUDENT_PERSONAL);
        }

        /// <summary>
        /// The posted entity is attached as Modified, so SaveChanges writes every mapped column of
        /// the row with that ID. The form must post each bound field whose stored value should be
        /// kept.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "ID,STUDENT_ID,FULL_NAME,GENDER,DATE_OF_BIRTH,PLACE_OF_BIRTH,MARITAL_STATUS,NATIONALITY,RELIGION,MAILING_ADDRESS,MOBILE_NO,HOME_PHONE,EMAIL,PERMANENT_ADDRESS,NATIONAL_ID,BLOOD_GROUP,COUNTRY,DISTRICT,FATHER_NAME,FATHER_OCCUPATION,FATHER_PHONE,FREEDOM_FIGHTER,MOTHER_NAME,MOTHER_OCCUPATION,MOTHER_PHONE,PHOTO,SIGNATURE,IS_ADMITTED_BRAC,IS_DISMISSED_ANY_INSTITUTE,ACADEMIC_HONORS_1,ACADEMIC_HONORS_2,ACADEMIC_HONORS_3,IS_ADMITTED_ANY_INST,CO_CURRICULAR_ACTIVITIES,PASSPORT_NO,USERNAME,RELIGION_OTHER,IS_ADMITTED_TEXT,IS_DISMISSFROM_TEXT,IS_ANYOTHER_TEXT,IS_COCURRICULAM_TEXT,IS_DEATH_TEXT,PROGRAM_ID,BATCH_ID,LEVEL_ID,SEMESTER_ID,SESSION_ID,YEAR,ROLL,VISITOR_ID,SECTION_ID,CATEGORY_ID,SCHEDULE_ID,THANA,APPROVAL_STATUS,ADMISSION_BY,REMARK,SSC_ROLL,HSC_ROLL,PACKAGE_ID,ADMISSION_DATE,PAYMENT_STATUS,DISCOUNT_TYPE,DISCOUNT_AMOUNT,RAPID_STATUS,USER_ID,VERIFIED_STATUS,ADMISSION_FEE,PAY_AMOUNT,ADVANCE,DUE,TRANSACTION_TYPE,RECEIVE_TO,RECEIVE_TO_1,CHEQUE_NO,CHEQUE_DATE,SCHOLARSHIP_AREA_ID,STUDENT_INVOICE_CODE,BOARD,BOARD_1,PROGRAM_TYPE,MERITORIOUS,SPORTS_CULTURAL,DISABLE,TRIBAL,SIBLING,DISMISSED_NOTE,DISMISSED,LOCAL_GUARDIAN_EMAIL,LOCAL_GUARDIAN_CONTACT_NO,LOCAL_GUARDIAN_ADDRESS,LOCAL_GUARDIAN_NAME,REFERENCE_EMAIL,REFERENCE_CONTACT_NO,REFERENCE_ADDRESS,REFERENCE_NAME,YEARLY_INCOME,GUARDIAN_RELATIONSHIP,GUARDIAN_EMAIL,GUARDIAN_PHONE,GUARDIAN_ADDRESS,GUARDIAN_PROFESSION,GUARDIAN_NAME,EXPERIENCE,BIRTH_CERTIFICATION,PERMANENT_EMAIL,PERMANENT_CONTACT_NO,PRESENT_EMAIL,PRESENT_CONTACT_NO,TOTAL_CREDIT,PROGRAM_TYPE_ID,PAYMENT_TYPE,PAYMENT_DATE,PAYMENT_COLLECT_BY,OTHER,NO_OF_SEMESTER,QUOTA,ATTACH_FILE,STATUS,FACULTY_ID,DEPARTMENT_ID,OFFICIAL_DISCOUNT,HALL_ID,REG_NO")] ACADEMIC_STUDENT_PERSONAL aCADEMIC_STUDENT_PERSONAL)
        {
            if (ModelState.IsValid)
            {
                db.Entry(aCADEMIC_STUDENT_PERSONAL).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            return View(aCADEMIC_STUDENT_PERSONAL);
        }

        /// <summary>
        /// Shows the delete confirmation page, or returns 404 when the ID is unknown.
        /// </summary>
        public ActionResult Delete(decimal id)
        {
            ACADEMIC_STUDENT_PERSONAL aCADEMIC_STUDENT_PERSONAL = db.ACADEMIC_STUDENT_PERSONAL.Find(id);
            if (aCADEMIC_STUDENT_PERSONAL == null)
            {
                return HttpNotFound();
            }
            return View(aCADEMIC_STUDENT_PERSONAL);
        }

        /// <summary>
        /// ActionName lets this POST share the Delete URL with the confirmation page. It looks the
        /// record up again and returns 404 if it is already gone.
        /// </summary>
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(decimal id)
        {
            ACADEMIC_STUDENT_PERSONAL aCADEMIC_STUDENT_PERSONAL = db.ACADEMIC_STUDENT_PERSONAL.Find(id);
            if (aCADEMIC_STUDENT_PERSONAL == null)
            {
                return HttpNotFound();
            }
            db.ACADEMIC_STUDENT_PERSONAL.Remove(aCADEMIC_STUDENT_PERSONAL);
            db.SaveChanges();
            return RedirectToAction("Index");
        }

        /// <summary>
        /// Returns, as JSON and over GET, every department whose FACULTY_ID matches the request
        /// value. A missing value converts to 0, and non-numeric text makes Convert.ToInt32 throw.
        /// </summary>
        public JsonResult get_dept()
        {
            int FACULTY_ID = Convert.ToInt32(Request["FACULTY_ID"]);

            var DEPTS = db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == FACULTY_ID).ToList();
            return Json(DEPTS, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same lookup one level down: the programs whose DEPARTMENT_ID matches the request value,
        /// with the same 0-on-missing conversion.
        /// </summary>
        public JsonResult get_programme()
        {
            int DEPARTMENT_ID = Convert.ToInt32(Request["DEPARTMENT_ID"]);

            var PROGRAMS = db.MASTER_ACADEMIC_PROGRAM.Where(x => x.DEPARTMENT_ID == DEPARTMENT_ID).ToList();
            return Json(PROGRAMS, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Releases the shared context when MVC disposes the controller, then lets the base class
        /// clean up.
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
