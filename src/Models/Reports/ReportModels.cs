/*
 * Shapes the rows of result reports: per-student course marks with each examiner's share, grade
 * and points, per-course summaries with a point total, average and letter, the report's heading
 * texts, and a view model that pairs summaries with sheet rows.
 */
using System.Collections.Generic;
using DRAVATRO.Areas.ControllerSection.Models;

namespace DRAVATRO.Models.Reports
{
    public class TabulationsheetModel
    {
        public int ID { get; set; }
        public string STUDENT_ID { get; set; }
        public string COURSE_CODE { get; set; }
        public string COURSE_NAME { get; set; }
        /// <summary>
        /// Credit is a string while CREDIT_EARNED is a decimal, so it has to be parsed before it
        /// can be multiplied by a grade point.
        /// </summary>
        public string COURSE_CREDIT { get; set; }
        public decimal? COURSE_TYPE { get; set; }
        public decimal? INTERNAL_MARKS { get; set; }
        public decimal? FIRST_EXAMINER_MARKS { get; set; }
        public decimal? SECOND_EXAMINER_MARKS { get; set; }
        public decimal? THIRD_EXAMINER_MARKS { get; set; }
        public decimal? TOTAL_MARKS { get; set; }
        public decimal? AVG_MARKS { get; set; }
        public decimal? GRADE_POINT { get; set; }
        public string LETTER_GRADE { get; set; }
        public decimal? CREDIT_EARNED { get; set; }
        public decimal? PS { get; set; }
    }

    /// <summary>
    /// Adds no members, so it carries exactly the fields of TabulationsheetModel.
    /// </summary>
    public class DetailedMarkModel : TabulationsheetModel
    {
    }

    public class SummeryResultModel
    {
        public decimal ID { get; set; }
        public string COURSE_CODE { get; set; }
        public string COURSE_NAME { get; set; }
        public string COURSE_CREDIT { get; set; }
        public decimal? TPS { get; set; }
        /// <summary>
        /// Not nullable, unlike TPS, so an unset average reads 0.
        /// </summary>
        public decimal AVG_POINT { get; set; }
        public string GPL { get; set; }
        public string REMARKS { get; set; }
    }

    public class ReportheaderModel
    {
        public string UNIVERSITY_NAME { get; set; }
        public string REPORT_ADDRESS { get; set; }
        public string FACULTY_NAME { get; set; }
        public string DEPARTMENT_NAME { get; set; }
        public string PROGRAM_NAME { get; set; }
        public string SEMESTER_NAME { get; set; }
        public string LEVEL_NAME { get; set; }
    }

    public class TBSViewModel
    {
        public IEnumerable<Tabulationsummery> Tabulationsummery { get; set; }
        public IEnumerable<TabulationsheetModel> TabulationsheetModel { get; set; }
    }
}
