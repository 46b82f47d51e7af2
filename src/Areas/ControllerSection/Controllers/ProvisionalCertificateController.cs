/*
 * Produces a provisional certificate PDF for one student and a page that points at it.
 * certificatePdf reads the studentid query value and uses raw SQL to load the student's personal,
 * faculty, department, program and session details and the final CGPA summary. It passes them
 * through ViewBag and renders the certificatePdf partial view to an A4 grayscale PDF with
 * Rotativa. Viewer builds the absolute URL of that action and hands it to its view, so the PDF is
 * fetched by a second request that carries the id in the query string.
 */
using DRAVATRO.Areas.ControllerSection.Models;
using IUMS.Entities;
using IUMS.Filter;
using Rotativa;
using Rotativa.Options;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace DRAVATRO.Areas.ControllerSection.Controllers
{
    [UserAuthenticationFilter]
    public class ProvisionalCertificateController : Controller
    {
        Entities db = new Entities();
        public ActionResult Index()
        {
            return View();
        }
        public ActionResult certificatePdf()
        {
            string StudentId = Request["studentid"];
            // Doubling each single quote keeps the value inside the quoted SQL literal, so ab'c
            // becomes ab''c. A missing parameter becomes an empty string and matches no student.
            string safeStudentId = (StudentId ?? "").Replace("'", "''");
            // The join with ACA_SEMESTER_OFFER_STD can return one row per semester offer, and
            // FirstOrDefault keeps only the first of them.
            var student_data = db.Database.SqlQuery<MarksheetStdInfo>(@" SELECT T1.SESSION_ID AS APPLICANT_SESSION,T1.PROGRAM_ID,T1.REG_NO,T1.ROLL,T1.ID,T1.STUDENT_ID,T1.FULL_NAME,T2.ID AS SEMESTER_STUDENT_ID,T3.FACULTY_NAME,T4.DEPARTMENT_NAME,T5.PROGRAM_NAME,T6.APPLICANT_SESSION FROM ACADEMIC_STUDENT_PERSONAL T1 INNER JOIN ACA_SEMESTER_OFFER_STD T2 ON T1.STUDENT_ID=T2.STUDENT_ID AND T1.PROGRAM_ID=T2.PROGRAM_ID INNER JOIN MASTER_FACULTY T3 ON T1.FACULTY_ID=T3.ID INNER JOIN MASTER_DEPARTMENT T4 ON T1.DEPARTMENT_ID=T4.ID INNER JOIN MASTER_ACADEMIC_PROGRAM T5 ON T1.PROGRAM_ID=T5.ID INNER JOIN MASTER_APPLICANT_SESSION T6 ON T1.SESSION_ID=T6.ID WHERE T1.STUDENT_ID='" + safeStudentId + "'").FirstOrDefault();
            // A student with no row in any of the inner-joined tables also ends here, returning
            // 404 before any PDF work.
            if (student_data == null) { return HttpNotFound(); }
            int PROGRAM_ID = student_data.PROGRAM_ID;
            int APPLICANT_SESSION = student_data.APPLICANT_SESSION;
            // This is null when the student has no FINAL_GRADE_SHEET row, and the view then
            // receives null.
            Tabulationsummery summery = db.Database.SqlQuery<Tabulationsummery>(@" SELECT STD_CGPA AS AVG_POINT,LETTER_GRADE,REMARKS FROM FINAL_GRADE_SHEET WHERE STUDENT_ID='" + safeStudentId + "'").FirstOrDefault();
            String ad = Server.MapPath("~/Views/Shared/Report/Provisionalfooter.html");
            String ad2 = Server.MapPath("~/Views/Shared/Report/Printheader.html");
            // Only placeholder {1}, the footer file path, appears in the format, so wkhtmltopdf
            // gets a footer switch but no header switch.
            var customSwitches = string.Format(
               "--footer-html \"{1}\" --title \"Provision Certificate\" --footer-spacing \"0\" --footer-font-size \"10\" ", ad2, ad);
            BalamViewModel filevmm = new BalamViewModel();
            ViewBag.std_dtls = student_data;
            ViewBag.summery = summery;
            var pdfResult = new Rotativa.PartialViewAsPdf("certificatePdf", filevmm)
            {
                PageOrientation = Orientation.Portrait,
                PageSize = Size.A4,
                PageMargins = new Margins(20, 20, 30, 20),
                IsGrayScale = true,
                IsJavaScriptDisabled = false,
                CustomSwitches = customSwitches,
                FileName = "provision_certificate.pdf"
            };
            return pdfResult;
        }
        /// <summary>
        /// The query value is appended to the URL unencoded, and the scheme is fixed to http with
        /// the current request's host and port.
        /// </summary>
        public ActionResult Viewer(string parameter)
        {
            string studentId = Request["student_id"];
            string lastResult = HttpContext.Request.Url.Authority;
            string tempPath = "http://" + lastResult + "/ControllerSection/ProvisionalCertificate/certificatePdf/?studentid=" + studentId;
            ViewBag.filePath = tempPath;
            return View();
        }
    }
}
