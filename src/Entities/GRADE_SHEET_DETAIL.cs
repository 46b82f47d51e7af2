/*
 * One grade-band row under a MASTER_ID: letter grade, grade point, minimum and maximum marks and
 * grades, and remarks, all nullable.
 */
namespace IUMS.Entities
{
    public class GRADE_SHEET_DETAIL
    {
        public decimal ID { get; set; }
        public decimal? MASTER_ID { get; set; }
        public string LETTER_GRADE { get; set; }
        public decimal? GRADE_POINT { get; set; }
        public decimal? MINIMUM_MARKS { get; set; }
        public decimal? MAXIMUM_MARKS { get; set; }
        public decimal? MINIMUM_GRADE { get; set; }
        public decimal? MAXIMUM_GRADE { get; set; }
        public string REMARKS { get; set; }
    }
}
