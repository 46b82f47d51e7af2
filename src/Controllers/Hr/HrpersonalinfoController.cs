/*
 * Manages employee personal records through list, detail, create, edit and delete actions, plus
 * small JSON lookups used by the entry forms. Index builds a parameterized SQL filter from
 * query-string values and pages the results. The POST Create and Edit actions check that employee
 * ID, mobile and email are unique, save the employee, then create or update the matching login in
 * USERS and email the login details. All actions share one Entities context, which is disposed
 * with the controller. The helper random_number supplies the initial password that is both emailed
 * and passed to Applicationpassword.password_gen for storage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using IUMS.Entities;
using PagedList;
using System.Data.Entity;
using DRAVATRO.Models.Hr;
using DRAVATRO.Models;
using System.Text;
using System.Security.Cryptography;
using DRAVATRO.Library;
using IUMS.Filter;
using IUMS.Manager;

namespace DRAVATRO.Controllers.Hr
{
    [UserAuthenticationFilter]
    public class HrpersonalinfoController : Controller
    {
        /// <summary>
        /// One Entities context per controller instance, shared by every action in the request and
        /// released in Dispose below.
        /// </summary>
        private IUMS.Entities.Entities db = new IUMS.Entities.Entities();

        //
        // GET: /Hrpersonalinfo/

        public ActionResult Index(int? i)
        {
            // The faculty dropdown for the filter form is built on every request, whether or not a
            // filter was submitted.
            SelectList result = new SelectList(db.MASTER_FACULTY.ToList(), "ID", "FACULTY_NAME");
            ViewData["faculty_list"] = result;

            string faculty = Request["FACULTY"];
            string dept = Request["DEPARTMENT"];
            string emp_name = Request["EMPLOYEE_NAME"];
            string emp_id = Request["EMPLOYEE_ID"];

            // Each filter fragment stays empty unless its request value is non-empty, so an unused
            // filter adds nothing to the WHERE clause.
            string faculty_sql = "";
            string dept_sql = "";
            string emp_name_sql = "";
            string emp_id_sql = "";
            string sql = "";
            List<object> parameters = new List<object>();
            if (!String.IsNullOrEmpty(faculty))
            {
                // The placeholder index is read from parameters.Count before the value is added,
                // so numbering follows the filters actually present. For example, with only
                // DEPARTMENT and EMPLOYEE_NAME given, the clause is " AND DEPARTMENT={0} AND
                // EMPLOYEE_NAME LIKE {1}" and the list holds two values.
                faculty_sql = " AND FACULTY={" + parameters.Count + "}";
                parameters.Add(faculty);
            }
            if (!String.IsNullOrEmpty(dept))
            {
                dept_sql = " AND DEPARTMENT={" + parameters.Count + "}";
                parameters.Add(dept);
            }
            if (!String.IsNullOrEmpty(emp_name))
            {
                emp_name_sql = " AND EMPLOYEE_NAME LIKE {" + parameters.Count + "}";
                // The wildcards go into the parameter value, not the SQL text, so the name matches
                // anywhere in EMPLOYEE_NAME.
                parameters.Add("%" + emp_name + "%");
            }
            if (!String.IsNullOrEmpty(emp_id))
            {
                emp_id_sql = " AND EMPLOYEE_ID={" + parameters.Count + "}";
                parameters.Add(emp_id);
            }
            sql = faculty_sql + dept_sql + emp_name_sql + emp_id_sql;
            // A missing page number converts to 0, which leaves start_row at 1. For page 3,
            // start_row = (3 - 1) * 50 + 1 = 101, the row number the view shows first.
            int pageSize = 50; int pageNUMBER = Convert.ToInt32(i); int start_row = 1;
            if (pageNUMBER > 1) { start_row = (pageNUMBER - 1) * pageSize + 1; }
            ViewBag.start_row = start_row;
            // WHERE 1=1 lets every fragment begin with AND. User values reach the query only
            // through the {n} placeholders, which Database.SqlQuery turns into command parameters.
            // The full filtered set is loaded into a list.
            var personal_info = db.Database.SqlQuery<HrPersonalInfoModel>(" SELECT ID,EMPLOYEE_ID,EMPLOYEE_NAME,DESIGNATION_NAME,FACULTY_NAME,DEPARTMENT_NAME,MOBILE,EMAIL FROM TEACHER_INFO WHERE 1=1 " + sql + " ORDER BY ID DESC", parameters.ToArray()).ToList();
            // Paging happens in memory over the loaded list, with a missing page number treated as
            // page 1.
            return View(personal_info.ToPagedList(i ?? 1, pageSize));
        }

        //
        // GET: /Hrpersonalinfo/Details/5

        public ActionResult Details(decimal id = 0)
        {
            // Find looks the record up by primary key; the default id of 0 applies when none is
            // supplied.
            HR_PERSONALINFO hr_personalinfo = db.HR_PERSONALINFO.Find(id);
            if (hr_personalinfo == null)
            {
                return HttpNotFound();
            }
            return View(hr_personalinfo);
        }

        //
        // GET: /Hrpersonalinfo/Create

        public ActionResult Create()
        {
            SelectList result = new SelectList(db.MASTER_FACULTY.ToList(), "ID", "FACULTY_NAME");
            ViewData["faculty_list"] = result;

            // Unlike Edit, Create offers every department because no faculty has been chosen yet.
            var L_dept = new SelectList(db.MASTER_DEPARTMENT.ToList(), "ID", "DEPARTMENT_NAME");
            ViewData["dept_list"] = L_dept;
            SelectList emp_type = new SelectList(db.HR_EMPLOYEE_TYPE.ToList(), "ID", "EMPLOYEE_TYPE");
            ViewData["emp_type"] = emp_type;
            return View();
        }

        //
        // POST: /Hrpersonalinfo/Create

        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult Create([Bind(Include = "ID,EMPLOYEE_ID,EMPLOYEE_TYPE,TITLE,TITLE_BN,EMPLOYEE_NAME,NAME_BN,DESIGNATION,DESIGNATION_BN,FACULTY,FACULTY_BN,DEPARTMENT,DEPARTMENT_BN,FATHER_NAME,FATHER_NAME_BN,MOTHER_NAME,MOTHER_NAME_BN,PRESENT_HOUSE_NO,PRESENT_HOUSE_NO_BN,PRESENT_POST_OFFICE,PRESENT_POST_OFFICE_BN,PRESENT_THANA,PRESENT_THANA_BN,PRESENT_ZILA,PRESENT_ZILA_BN,PRESENT_POST_CODE,PRESENT_POST_CODE_BN,PERMANENT_HOUSE_NO,PERMANENT_HOUSE_NO_BN,PERMANENT_POST_OFFICE,PERMANENT_POST_OFFICE_BN,PERMANENT_THANA,PERMANENT_THANA_BN,PERMANENT_ZILA,PERMANENT_ZILA_BN,PERMANENT_POST_CODE,PERMANENT_POST_CODE_BN,DATE_OF_BIRTH,DATE_OF_BIRTH_BN,PLACE_OF_BIRTH,PLACE_OF_BIRTH_BN,NATIONALITY,NATIONALITY_BN,RELIGION,RELIGION_BN,CASTE,CASTE_BN,IMMIGRANT,IMMIGRANT_BN,MARITAL_STATUS,MARITAL_STATUS_BN,BLOOD_GROUP,BLOOD_GROUP_BN,GENDER,GENDER_BN,PASSPORT_NO,PASSPORT_NO_BN,DRIVING_LICENCE_NO,DRIVING_LICENCE_NO_BN,IDENTIFICATION_MARK,IDENTIFICATION_MARK_BN,OTHERS,OTHERS_BN,EMAIL,ALTERNATE_EMAIL,PASSWORD,LEAVE_PACKAGE,NATIONAL_ID,NATIONAL_ID_BN,FIRST_NAME,LAST_NAME,FIRST_NAME_BN,LAST_NAME_BN,SECTION,JOIN_DATE,EMPLOYEE_PHOTO,SECTION_ID,SUB_SECTION_ID,DESIGNATION_ID,MIDDLE_NAME,MIDDLE_NAME_BN,DEGREE_ID,INITIAL_NAME,FACULTY_TYPE,GROSS_SALARY,WORKING_HOUR,CAMPUS_ID,SALARY_PAYMENT_TYPE,BANK_ID,BANK_ACCOUNT_NO,CARD_NO,MOBILE_NO,EMPLOYEE_TYPE_ID,POSITION_ID,EMP_LAST_NAME_BANGLA,EMP_MIDDLE_NAME_BANGLA,EMP_FAST_NAME_BANGLA,EMP_LAST_NAME,EMP_MIDDLE_NAME,EMP_FIRST_NAME,DISTRICT_ID,DIVISION,DATE_OF_JOINING,EMPLOYEE_CATEGORY,COUNTRY_NAME,FATHERS_NAME,MOTHERS_NAME,LICENSE_NUMBERS,PASSPORT_NUMBER,DATEOF_REGISTER,PHONE,MOBILE,MARITIAL_STATUS,BLOOD_GROUPH,NATIONLATITY,SHIFT_ID,EMPLOYEE_VOTER_PHOTO,EMPLOYEE_QUOTA_ID,GRADE_ID,PRESENT_JOB_DESCRIPTION,JOB_POSITION,WEEKEND,DATE_OF_RESIGN,REASON,BANNED,OFFICER_DESIGNATION_ID,COUNTRY_ID,THANA_ID,LICENSE_NUMBER,EMPLOYEE_NAME_BN,PHOTO,DATE_OF_REGISTER,SALARY_TYPE,REGULARIZATION_DATE,DEVICE_ID,OVER_TIME,ID_SERIAL")] HR_PERSONALINFO hR_PERSONALINFO)
        {

            // The role assigned to each login account created by this action.
            int role_id = 3;
            // The dropdowns are filled again here, although this action returns JSON rather than a
            // view.
            SelectList result = new SelectList(db.MASTER_FACULTY.ToList(), "ID", "FACULTY_NAME");
            ViewData["faculty_list"] = result;

            var L_dept = new SelectList(db.MASTER_DEPARTMENT.ToList(), "ID", "DEPARTMENT_NAME");
            ViewData["dept_list"] = L_dept;
            SelectList emp_type = new SelectList(db.HR_EMPLOYEE_TYPE.ToList(), "ID", "EMPLOYEE_TYPE");
            ViewData["emp_type"] = emp_type;

            // A second name for the same bound object, not a copy; changes to one are seen through
            // the other.
            HR_PERSONALINFO hr_personalinfo = hR_PERSONALINFO;
            // Each uniqueness check runs against all existing rows. A match adds a model error
            // under the field's key, which makes ModelState invalid below.
            var check_emp_id = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == hr_personalinfo.EMPLOYEE_ID).FirstOrDefault();
            var check_mobile = db.HR_PERSONALINFO.Where(x => x.MOBILE == hr_personalinfo.MOBILE).FirstOrDefault();
            var check_email = db.HR_PERSONALINFO.Where(x => x.EMAIL == hr_personalinfo.EMAIL).FirstOrDefault();
            if (check_emp_id != null)
            {
                ModelState.AddModelError("EMPLOYEE_ID", "Employee ID Already Exist");
            }
            if (check_mobile != null)
            {
                ModelState.AddModelError("MOBILE", "Mobile No Already Exist");
            }
            if (check_email != null)
            {
                ModelState.AddModelError("EMAIL", "Email Address Already Exist");
            }
             // The cast to decimal? makes Max return null on an empty table, and
             // Convert.ToDecimal(null) gives 0, so the first record gets ID 1. Otherwise the new
             // ID is the largest existing ID plus one; any bound ID is overwritten.
             decimal inc = Convert.ToDecimal(db.HR_PERSONALINFO.Max(x => (decimal?)x.ID)) + 1;
            hr_personalinfo.ID = inc;

            // Collected before the validity test, so the list holds binding errors as well as the
            // duplicate errors added above.
            var errorList = (from item in ModelState.Values
                             from error in item.Errors
                             select error).ToList();

            // Nothing is saved when any error exists; the error list is returned instead.
            if (ModelState.IsValid)
            {
                db.HR_PERSONALINFO.Add(hr_personalinfo);
                // The employee row is saved before the user lookup, so it stays even if creating
                // the login fails later.
                db.SaveChanges();

                //User information
                USER user = new USER();
                // A login is matched by USERNAME equal to EMPLOYEE_ID; if one already exists it is
                // left unchanged and no email is sent.
                USER user_info = db.USERS.Where(x => x.USERNAME == hr_personalinfo.EMPLOYEE_ID).FirstOrDefault();
                if (user_info == null)
                {

                    // The next user ID is the current maximum plus one, computed the same way as
                    // the employee ID.
                    decimal user_inc = Convert.ToDecimal(db.USERS.Max(x => x.ID)) + 1;
                    Applicationpassword Password = new Applicationpassword();
                    Emailer email_send = new Emailer();
                    user.ID = user_inc;
                    user.USERNAME = hr_personalinfo.EMPLOYEE_ID;
                    user.FULL_NAME = hr_personalinfo.EMPLOYEE_NAME;
                    user.EMAIL = hr_personalinfo.EMAIL;
                    user.MOBILE = hr_personalinfo.MOBILE;
                    user.ROLE_ID = role_id;
                    user.FACULTY_ID = Convert.ToDecimal(hr_personalinfo.FACULTY);
                    user.DEPARTMENT_ID = Convert.ToDecimal(hr_personalinfo.DEPARTMENT);

                    // The plain random number goes only into the email message; the USERS row
                    // receives the value that password_gen returns for it.
                    string randomnum = random_number();
                    string email_message = "Dear " + user.FULL_NAME + " Your Login Information<br><p>Username: <b>" + user.USERNAME + "</b></p><p>Password:<b>" + randomnum + "</b></p>";

                    string tem_pass = Password.password_gen(randomnum);
                    user.PASSWORD = tem_pass;
                    db.USERS.Add(user);
                    // The email is sent only after the user row is saved, so a failure while
                    // saving means no login details are mailed.
                    db.SaveChanges();

                    //Send Mail
                    email_send.send_mail(user.EMAIL, email_message, "Add New User",user.USERNAME);
                }
                // Success is signalled by the JSON string "true"; failure by the list of
                // ModelError objects.
                string result1 = "true";
                return Json(result1, JsonRequestBehavior.AllowGet);
            }

            return Json(errorList, JsonRequestBehavior.AllowGet);
        }

        //
        // GET: /Hrpersonalinfo/Edit/5

        public ActionResult Edit(decimal id = 0)
        {
            // Returns 404 for an unknown id before any dropdowns are built.
            HR_PERSONALINFO hr_personalinfo = db.HR_PERSONALINFO.Find(id);
            if (hr_personalinfo == null)
            {
                return HttpNotFound();
            }
            SelectList result = new SelectList(db.MASTER_FACULTY.ToList(), "ID", "FACULTY_NAME");
            ViewData["faculty_list"] = result;
            decimal faculty_id = Convert.ToDecimal(hr_personalinfo.FACULTY);
            // Departments are limited to the record's current faculty, so the dropdown matches the
            // stored FACULTY value.
            var L_dept = new SelectList(db.MASTER_DEPARTMENT.Where(x=>x.FACULTY_ID==faculty_id).ToList(), "ID", "DEPARTMENT_NAME");
            ViewData["dept_list"] = L_dept;

            SelectList emp_type = new SelectList(db.HR_EMPLOYEE_TYPE.ToList(), "ID", "EMPLOYEE_TYPE");
            ViewData["emp_type"] = emp_type;

            // Designations are limited to SECTION_ID "1", compared as a string, the same list
            // get_designation returns.
            SelectList demp_type = new SelectList(db.HR_DESIGNATION.Where(x => x.SECTION_ID=="1").ToList(), "ID", "DESIGNATION_NAME");
            ViewData["desig_list"] = demp_type;
            return View(hr_personalinfo);
        }

        //
        // POST: /Hrpersonalinfo/Edit/5

        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult Edit([Bind(Include = "ID,EMPLOYEE_ID,EMPLOYEE_TYPE,TITLE,TITLE_BN,EMPLOYEE_NAME,NAME_BN,DESIGNATION,DESIGNATION_BN,FACULTY,FACULTY_BN,DEPARTMENT,DEPARTMENT_BN,FATHER_NAME,FATHER_NAME_BN,MOTHER_NAME,MOTHER_NAME_BN,PRESENT_HOUSE_NO,PRESENT_HOUSE_NO_BN,PRESENT_POST_OFFICE,PRESENT_POST_OFFICE_BN,PRESENT_THANA,PRESENT_THANA_BN,PRESENT_ZILA,PRESENT_ZILA_BN,PRESENT_POST_CODE,PRESENT_POST_CODE_BN,PERMANENT_HOUSE_NO,PERMANENT_HOUSE_NO_BN,PERMANENT_POST_OFFICE,PERMANENT_POST_OFFICE_BN,PERMANENT_THANA,PERMANENT_THANA_BN,PERMANENT_ZILA,PERMANENT_ZILA_BN,PERMANENT_POST_CODE,PERMANENT_POST_CODE_BN,DATE_OF_BIRTH,DATE_OF_BIRTH_BN,PLACE_OF_BIRTH,PLACE_OF_BIRTH_BN,NATIONALITY,NATIONALITY_BN,RELIGION,RELIGION_BN,CASTE,CASTE_BN,IMMIGRANT,IMMIGRANT_BN,MARITAL_STATUS,MARITAL_STATUS_BN,BLOOD_GROUP,BLOOD_GROUP_BN,GENDER,GENDER_BN,PASSPORT_NO,PASSPORT_NO_BN,DRIVING_LICENCE_NO,DRIVING_LICENCE_NO_BN,IDENTIFICATION_MARK,IDENTIFICATION_MARK_BN,OTHERS,OTHERS_BN,EMAIL,ALTERNATE_EMAIL,PASSWORD,LEAVE_PACKAGE,NATIONAL_ID,NATIONAL_ID_BN,FIRST_NAME,LAST_NAME,FIRST_NAME_BN,LAST_NAME_BN,SECTION,JOIN_DATE,EMPLOYEE_PHOTO,SECTION_ID,SUB_SECTION_ID,DESIGNATION_ID,MIDDLE_NAME,MIDDLE_NAME_BN,DEGREE_ID,INITIAL_NAME,FACULTY_TYPE,GROSS_SALARY,WORKING_HOUR,CAMPUS_ID,SALARY_PAYMENT_TYPE,BANK_ID,BANK_ACCOUNT_NO,CARD_NO,MOBILE_NO,EMPLOYEE_TYPE_ID,POSITION_ID,EMP_LAST_NAME_BANGLA,EMP_MIDDLE_NAME_BANGLA,EMP_FAST_NAME_BANGLA,EMP_LAST_NAME,EMP_MIDDLE_NAME,EMP_FIRST_NAME,DISTRICT_ID,DIVISION,DATE_OF_JOINING,EMPLOYEE_CATEGORY,COUNTRY_NAME,FATHERS_NAME,MOTHERS_NAME,LICENSE_NUMBERS,PASSPORT_NUMBER,DATEOF_REGISTER,PHONE,MOBILE,MARITIAL_STATUS,BLOOD_GROUPH,NATIONLATITY,SHIFT_ID,EMPLOYEE_VOTER_PHOTO,EMPLOYEE_QUOTA_ID,GRADE_ID,PRESENT_JOB_DESCRIPTION,JOB_POSITION,WEEKEND,DATE_OF_RESIGN,REASON,BANNED,OFFICER_DESIGNATION_ID,COUNTRY_ID,THANA_ID,LICENSE_NUMBER,EMPLOYEE_NAME_BN,PHOTO,DATE_OF_REGISTER,SALARY_TYPE,REGULARIZATION_DATE,DEVICE_ID,OVER_TIME,ID_SERIAL")] HR_PERSONALINFO hR_PERSONALINFO)
        {

            // The role given to a login created during an edit, as in Create.
            int role_id = 3;
            // Each check leaves out the row being edited, so saving a record with its own
            // unchanged ID, mobile or email adds no error.
            var check_emp_id = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == hR_PERSONALINFO.EMPLOYEE_ID && x.ID != hR_PERSONALINFO.ID).FirstOrDefault();
            var check_mobile = db.HR_PERSONALINFO.Where(x => x.MOBILE == hR_PERSONALINFO.MOBILE && x.ID != hR_PERSONALINFO.ID).FirstOrDefault();
            var check_email = db.HR_PERSONALINFO.Where(x => x.EMAIL == hR_PERSONALINFO.EMAIL && x.ID != hR_PERSONALINFO.ID).FirstOrDefault();
            if (check_emp_id != null)
            {
                ModelState.AddModelError("EMPLOYEE_ID", "Employee ID Already Exist");
            }
            if (check_mobile != null)
            {
                ModelState.AddModelError("MOBILE", "Mobile No Already Exist");
            }
            if (check_email != null)
            {
                ModelState.AddModelError("EMAIL", "Email Address Already Exist");
            }
            var errorList = (from item in ModelState.Values
                             from error in item.Errors
                             select error).ToList();
            if (ModelState.IsValid)
            {
                // The stored row is loaded and only these ten fields are copied from the form;
                // every other bound property is ignored and keeps its stored value.
                HR_PERSONALINFO hr_personalinfo = db.HR_PERSONALINFO.Where(C => C.ID == hR_PERSONALINFO.ID).FirstOrDefault();
                hr_personalinfo.EMAIL = hR_PERSONALINFO.EMAIL;
                hr_personalinfo.MOBILE = hR_PERSONALINFO.MOBILE;
                hr_personalinfo.EMPLOYEE_NAME = hR_PERSONALINFO.EMPLOYEE_NAME;
                hr_personalinfo.FATHER_NAME = hR_PERSONALINFO.FATHER_NAME;
                hr_personalinfo.MOTHER_NAME = hR_PERSONALINFO.MOTHER_NAME;
                hr_personalinfo.EMPLOYEE_ID = hR_PERSONALINFO.EMPLOYEE_ID;
                hr_personalinfo.DEPARTMENT = hR_PERSONALINFO.DEPARTMENT;
                hr_personalinfo.FACULTY = hR_PERSONALINFO.FACULTY;
                hr_personalinfo.DESIGNATION = hR_PERSONALINFO.DESIGNATION;
                hr_personalinfo.EMPLOYEE_TYPE = hR_PERSONALINFO.EMPLOYEE_TYPE;
                db.SaveChanges();
                //User Information
                USER user = new USER();
                // The login is found by the employee ID just submitted. If the employee ID was
                // changed, no user matches and a new login is created under the new ID.
                USER user_info = db.USERS.Where(x => x.USERNAME == hR_PERSONALINFO.EMPLOYEE_ID).FirstOrDefault();
                if (user_info == null)
                {
                    Applicationpassword Password = new Applicationpassword();
                    Emailer email_send = new Emailer();

                    // This branch sets USERNAME, FULL_NAME, EMAIL, faculty, department and role,
                    // but not ID or MOBILE, unlike Create.
                    user.USERNAME = hR_PERSONALINFO.EMPLOYEE_ID;
                    user.FULL_NAME = hR_PERSONALINFO.EMPLOYEE_NAME;
                    user.EMAIL = hR_PERSONALINFO.EMAIL;
                    user.FACULTY_ID = Convert.ToDecimal(hR_PERSONALINFO.FACULTY);
                    user.DEPARTMENT_ID = Convert.ToDecimal(hR_PERSONALINFO.DEPARTMENT);
                    user.ROLE_ID = role_id;
                    string randomnum = random_number();
                    string email_message = "Dear " + user.FULL_NAME + " Your Login Information<br><p>Username: <b>" + user.USERNAME + "</b></p><p>Password:<b>" + randomnum + "</b></p>";

                    string tem_pass = Password.password_gen(randomnum);
                    user.PASSWORD = tem_pass;

                    db.USERS.Add(user);
                    db.SaveChanges();
                    //Send Mail
                    email_send.send_mail(user.EMAIL, email_message, "Add New User", user.FULL_NAME);

                }else{

                    Emailer email_send = new Emailer();

                    // This queries the same row as user_info again by USERNAME and updates four of
                    // its fields.
                    USER user_up = db.USERS.Where(C => C.USERNAME == hR_PERSONALINFO.EMPLOYEE_ID).FirstOrDefault();
                    user_up.FULL_NAME = hR_PERSONALINFO.EMPLOYEE_NAME;
                    user_up.EMAIL = hR_PERSONALINFO.EMAIL;
                    user_up.FACULTY_ID = Convert.ToDecimal(hR_PERSONALINFO.FACULTY);
                    user_up.DEPARTMENT_ID = Convert.ToDecimal(hR_PERSONALINFO.DEPARTMENT);

                    db.SaveChanges();
                    // The update message repeats the username and the new email, and contains no
                    // password.
                    string email_message = "Dear " + user_up.FULL_NAME + " Your Login Information<br><p>Username: <b>" + user_up.USERNAME + "</b></p><p>Email address:<b>" + user_up.EMAIL + "</b></p>";

                    //Send Mail
                    email_send.send_mail(user_up.EMAIL, email_message, "Upadte User Information", user_up.FULL_NAME);
                }
                string result1 = "true";
                return Json(result1, JsonRequestBehavior.AllowGet);
            }

            // Binding and duplicate errors are returned as they are, in the same shape Create
            // uses.
            return Json(errorList, JsonRequestBehavior.AllowGet);
        }

        //
        // GET: /Hrpersonalinfo/Delete/5

        public ActionResult Delete(decimal id = 0)
        {
            HR_PERSONALINFO hr_personalinfo = db.HR_PERSONALINFO.Find(id);
            if (hr_personalinfo == null)
            {
                return HttpNotFound();
            }
            return View(hr_personalinfo);
        }

        //
        // POST: /Hrpersonalinfo/Delete/5

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(decimal id)
        {
            // Looks the record up again by id so that an id deleted in the meantime gives 404
            // rather than an exception.
            HR_PERSONALINFO hr_personalinfo = db.HR_PERSONALINFO.Find(id);
            if (hr_personalinfo == null)
            {
                return HttpNotFound();
            }
            // Only the HR_PERSONALINFO row is removed; any USERS row created for this employee
            // remains.
            db.HR_PERSONALINFO.Remove(hr_personalinfo);
            db.SaveChanges();
            return RedirectToAction("Index");
        }

        public JsonResult get_dept()
        {
            // A missing FACULTY converts to 0, which returns departments whose FACULTY_ID is 0; a
            // non-numeric value throws FormatException.
            int faculty_id = Convert.ToInt32(Request["FACULTY"]);

            var resilt_dept = db.MASTER_DEPARTMENT.Where(x => x.FACULTY_ID == faculty_id).ToList();
            return Json(resilt_dept, JsonRequestBehavior.AllowGet);

        }
        /// <summary>
        /// Returns the employee ID and name of the first record with this mobile number, or JSON
        /// null when none exists, so a caller can find out whether a number is taken before
        /// posting.
        /// </summary>
        public JsonResult check_emp_cell() {
            string cell_no = Request["MOBILE"];
            var check = db.HR_PERSONALINFO.Where(x => x.MOBILE == cell_no).Select(x => new { x.EMPLOYEE_ID, x.EMPLOYEE_NAME }).FirstOrDefault();
            return Json(check, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Same as check_emp_cell but matches on EMPLOYEE_ID; null in the response means the ID is
        /// free.
        /// </summary>
        public JsonResult check_emp_id() {
            string emp_id = Request["EMPLOYEE_ID"];
            var check = db.HR_PERSONALINFO.Where(x => x.EMPLOYEE_ID == emp_id).Select(x => new { x.EMPLOYEE_ID, x.EMPLOYEE_NAME }).FirstOrDefault();
            return Json(check, JsonRequestBehavior.AllowGet);
        }
        public JsonResult get_designation()
        {
            int type = Convert.ToInt32(Request["EMPLOYEE_TYPE"]);

            string section_id = "1";
            // Returns every designation in section "1".
            var result_desig = db.HR_DESIGNATION.Where(x=>x.SECTION_ID == section_id).ToList();
            return Json(result_desig, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Draws four bytes from the cryptographic generator and reads them as a 32-bit integer.
        /// The AND with int.MaxValue clears the sign bit, so the result is always between 0 and
        /// 2147483647, at most ten digits. For example, bytes that read as -5 give 2147483643.
        /// </summary>
        private static string random_number()
        {
            byte[] bytes = new byte[4];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            return (BitConverter.ToInt32(bytes, 0) & int.MaxValue).ToString();
        }
        /// <summary>
        /// Disposes the shared context only on an explicit dispose, then lets the base controller
        /// release its own resources.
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
