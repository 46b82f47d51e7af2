/*
 * Builds the data for header and footer partial views from the database context in the db field,
 * one per controller instance. Header groups a program's courses by semester and counts final
 * grades per letter grade for one session; Footer gathers exam committee rows per semester for one
 * program and year. Both walk semesters in ascending ID order, so each list's position in the
 * ArrayList matches its semester's position.
 */
using DRAVATRO.Areas.ControllerSection.Models;
using IUMS.Entities;
using IUMS.Filter;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace DRAVATRO.Areas.ControllerSection.Controllers
{
    public class BalampartialController : Controller
    {
        // GET: /ControllerSection/Balampartial/
        Entities db = new Entities();
        public ActionResult Index()
        {
            return View();
        }
        #region Partial Page BALAM Header
        [AllowAnonymous]
        public ActionResult Header(int program_id, string course_year, int ac_session_id)
        {
            ArrayList arrayList = new ArrayList();
            List<MASTER_SEMESTER> semester_list = db.MASTER_SEMESTER.OrderBy(x => x.ID).ToList();
            // Each semester adds one list, empty if the program has no courses in it, so positions
            // stay aligned.
            foreach (var v1 in semester_list)
            {
                int semester_id = Convert.ToInt32(v1.ID);
                List<MASTER_COURSE> course_list = db.MASTER_COURSE.Where(x => x.SEMESTER_ID == semester_id && x.PROGRAM_ID == program_id).OrderBy(x => x.ORDER_BY).ToList();
                arrayList.Add(course_list);
            }
            ViewBag.course_list = arrayList;
            // Grades are ordered by the highest CGPA seen under each, which puts the best grade
            // first.
            List<Tabulationsummery> res_statistics = db.Database.SqlQuery<Tabulationsummery>(" SELECT T1.LETTER_GRADE,COUNT(*) AS CNT FROM FINAL_GRADE_SHEET T1 WHERE T1.PROGRAM_ID="+program_id+" AND T1.SESSION_ID="+ac_session_id+" GROUP BY T1.LETTER_GRADE ORDER BY MAX(T1.STD_CGPA) DESC").ToList();
            ViewBag.res_statistics = res_statistics;
            BalamViewModel model = new BalamViewModel();
            // Loads every grade sheet detail row, with no filter by program or session.
            model.GRADE_SHEET_DETAIL = db.GRADE_SHEET_DETAIL.ToList();
            return View(model);
        }
        #endregion

        #region Partial Page BALAM Footer
        [AllowAnonymous]
        public ActionResult Footer(int program_id, string course_year)
        {
            long year;
            // If course_year does not parse, year stays 0 and the query matches YEAR=0.
            long.TryParse(course_year, out year);
            ArrayList arrayList = new ArrayList();
            List<MASTER_SEMESTER> semester_list = db.MASTER_SEMESTER.OrderBy(x => x.ID).ToList();
            foreach (var v1 in semester_list)
            {
                int semester_id = Convert.ToInt32(v1.ID);
                List<ExamCommitteeModel> course_list = db.Database.SqlQuery<ExamCommitteeModel>(" SELECT * FROM EXAM_COMMITTEE_INFO T1 WHERE T1.PROGRAM_ID=" + program_id + " AND T1.YEAR=" + year + " AND T1.SEMESTER_ID=" + semester_id).ToList();
                arrayList.Add(course_list);
            }
            ViewBag.exam_committee_list = arrayList;
            return View();
        }
        #endregion
    }
}
