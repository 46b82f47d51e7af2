/*
 * Produces a tabulation-sheet PDF listing one student's course results semester by semester, plus
 * a page that points at it. tabulationPdf loads the student's header details and then walks every
 * semester in MASTER_SEMESTER in ID order, collecting the final tabulation rows for each semester
 * the student was offered. It adds the grade bands, levels and CGPA summary and renders the
 * tabulationPdf partial view to a Legal-size grayscale PDF with Rotativa. Viewer builds the
 * absolute URL of that action and passes it to its view.
 */
using DRAVATRO.Areas.ControllerSection.Models;
using IUMS.Entities;
using IUMS.Filter;
using Rotativa;
using Rotativa.Options;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace DRAVATRO.Areas.ControllerSection.Controllers
{
    [UserAuthenticationFilter]
    public class TabulationSheetContController : Controller
    {
        Entities db = new Entities();
        public ActionResult Index()
        {
            return View();
        }
        public ActionResult tabulationPdf()
        {
            string StudentId = Request["studentid"];
            // Doubling single quotes keeps the id inside every quoted SQL literal below. A null id
            // becomes an empty string that matches no student.
            string safeStudentId = (StudentId ?? "").Replace("'", "''");
            int lastSemesterId = 0;
            var student_data = db.Database.SqlQuery<MarksheetStdInfo>(@" SELECT T1.SESSION_ID AS APPLICANT_SESSION,T1.PROGRAM_ID,T1.REG_NO,T1.ROLL,T1.ID,T1.STUDENT_ID,T1.FULL_NAME,T2.ID AS SEMESTER_STUDENT_ID,T3.FACULTY_NAME,T4.DEPARTMENT_NAME,T5.PROGRAM_NAME,T6.APPLICANT_SESSION FROM ACADEMIC_STUDENT_PERSONAL T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T1.STUDENT_ID=T2.STUDENT_ID AND T1.PROGRAM_ID=T2.PROGRAM_ID INNER JOIN MASTER_FACULTY T3 ON T1.FACULTY_ID=T3.ID INNER JOIN MASTER_DEPARTMENT T4 ON T1.DEPARTMENT_ID=T4.ID INNER JOIN MASTER_ACADEMIC_PROGRAM T5 ON T1.PROGRAM_ID=T5.ID INNER JOIN MASTER_APPLICANT_SESSION T6 ON T1.SESSION_ID=T6.ID WHERE T1.STUDENT_ID='" + safeStudentId + "'").FirstOrDefault();
            if (student_data == null) { return HttpNotFound(); }
            int PROGRAM_ID = student_data.PROGRAM_ID;
            int APPLICANT_SESSION = student_data.APPLICANT_SESSION;
            // The whole grade-band table is loaded first and then sorted by ID in memory.
            var grade_dtls = db.GRADE_SHEET_DETAIL.ToList().OrderBy(x => x.ID);
            List<MASTER_SEMESTER> semester_array = db.MASTER_SEMESTER.OrderBy(x => x.ID).ToList();
            List<MASTER_LEVEL> master_level = db.MASTER_LEVEL.OrderBy(x => x.ID).ToList();
            // Holds one List of TabulationSheetModel per semester the student was offered, in
            // semester ID order. Semesters without an offer add nothing, so for semesters 1 to 8
            // with offers only in 1 to 4 the list has 4 entries, and its indexes need not match
            // semester_array.
            ArrayList marks_list = new ArrayList();
            foreach (MASTER_SEMESTER ms in semester_array)
            {
                lastSemesterId = Convert.ToInt32(ms.ID);
                // This checks whether the student has an ACA_SEMESTER_OFFER_STD row for this
                // semester. Only then are that semester's marks queried.
                MarksheetStdInfo student_semester_data = db.Database.SqlQuery<MarksheetStdInfo>(@" SELECT T1.STUDENT_ID,T2.ID AS SEMESTER_STUDENT_ID FROM ACADEMIC_STUDENT_PERSONAL T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T1.STUDENT_ID=T2.STUDENT_ID AND T1.PROGRAM_ID=T2.PROGRAM_ID WHERE T2.SEMESTER_ID=" + lastSemesterId + " AND T1.STUDENT_ID='" + safeStudentId + "'").FirstOrDefault();
                if (student_semester_data != null)
                {
                    // Each course row is matched to a grade band whose inclusive MINIMUM_GRADE to
                    // MAXIMUM_GRADE range holds its GRADE_POINT, and LETTER_GRADE stays null when
                    // no band matches. Only rows with IS_FINAL = 2 are taken, ordered by their
                    // ORDER_BY column.
                    List<TabulationSheetModel> lst_tsm = db.Database.SqlQuery<TabulationSheetModel>(@" SELECT T1.COURSE_NAME,T1.STUDENT_ID,T1.SUPL_AVG_MARKS,T1.FULL_MARKS,T1.COURSE_CREDIT,T1.AVG_MARKS,T1.CREDIT_EARNED,T1.COURSE_CODE,T1.GRADE_POINT,T1.INTERNAL_MARKS,T2.LETTER_GRADE FROM TABULATION_SHEET T1 LEFT JOIN GRADE_SHEET_DETAIL T2 ON T1.GRADE_POINT>= T2.MINIMUM_GRADE AND T1.GRADE_POINT<= T2.MAXIMUM_GRADE WHERE T1.SEMESTER_ID=" + lastSemesterId + " AND T1.STUDENT_ID='" + safeStudentId + "' AND T1.IS_FINAL=2 ORDER BY T1.ORDER_BY ASC ").ToList();
                    marks_list.Add(lst_tsm);
                }
            }
            Tabulationsummery summery = db.Database.SqlQuery<Tabulationsummery>(@" SELECT STD_CGPA AS AVG_POINT,LETTER_GRADE,REMARKS FROM FINAL_GRADE_SHEET WHERE STUDENT_ID='" + safeStudentId + "'").FirstOrDefault();
            String ad = Server.MapPath("~/Views/Shared/Report/Printfooter.html");
            String ad2 = Server.MapPath("~/Views/Shared/Report/Printheader.html");
            // Unlike the certificate, both placeholders are used here: {0} supplies the header
            // file and {1} the footer file, with 10 units of header spacing.
            var customSwitches = string.Format(
               "--header-html \"{0}\" --header-spacing \"10\" --footer-html \"{1}\" --title \"Balam Book\" --footer-spacing \"0\" ", ad2, ad);
            BalamViewModel filevmm = new BalamViewModel();
            ViewBag.std_dtls = student_data;
            ViewBag.master_level = master_level;
            ViewBag.semester_array = semester_array;
            ViewBag.marks_list = marks_list;
            ViewBag.grade_dtls = grade_dtls;
            ViewBag.summery = summery;
            var pdfResult = new Rotativa.PartialViewAsPdf("tabulationPdf", filevmm)
            {
                PageOrientation = Orientation.Portrait,
                PageSize = Size.Legal,
                PageMargins = new Margins(10, 12, 20, 13),
                IsGrayScale = true,
                IsJavaScriptDisabled = false,
                CustomSwitches = customSwitches,
                FileName = "tabulation_sheet.pdf"
            };
            return pdfResult;
        }
        /// <summary>
        /// The PDF URL uses a fixed http scheme with the current request's host and port, and the
        /// raw student_id is appended without encoding.
        /// </summary>
        public ActionResult Viewer(string parameter)
        {
            string studentId = Request["student_id"];
            string lastResult = HttpContext.Request.Url.Authority;
            string tempPath = "http://" + lastResult + "/ControllerSection/TabulationSheetCont/tabulationPdf/?studentid=" + studentId;
            ViewBag.filePath = tempPath;
            return View();
        }
    }
}
