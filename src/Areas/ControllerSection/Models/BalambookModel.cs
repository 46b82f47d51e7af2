/*
 * Holds one course result row for one student: credit, letter grade, grade point, and internal,
 * average, supplementary and total marks.
 */
namespace DRAVATRO.Areas.ControllerSection.Models
{
    public class BalambookModel
    {
        public string COURSE_CODE { get; set; }
        /// <summary>
        /// The nullable fields can be null, so views reading them need null handling.
        /// </summary>
        public decimal? COURSE_CREDIT { get; set; }
        public string LETTER_GRADE { get; set; }
        public decimal COUNTED_MARK { get; set; }
        public decimal INTERNAL_MARKS { get; set; }
        public decimal AVG_MARKS { get; set; }
        public decimal? SUPL_AVG_MARKS { get; set; }
        public decimal? GRADE_POINT { get; set; }
        public decimal TOTAL_MARKS { get; set; }
        public decimal? CREDIT_EARNED { get; set; }
        public string STUDENT_ID { get; set; }
    }
}
