/*
 * A subset of MASTER_COURSE's columns with the same names and types: code, name, credit, hours,
 * type, placement ids and mark limits. COURSE_CREDIT stays a string as in the entity, so copying
 * between the two needs no conversion.
 */
namespace DRAVATRO.Models.Master
{
    public class MastercourseModel
    {
        public decimal ID { get; set; }
        public string COURSE_CODE { get; set; }
        public string COURSE_NAME { get; set; }
        public string COURSE_CREDIT { get; set; }
        public decimal? HOUR { get; set; }
        public decimal? COURSE_TYPE { get; set; }
        public decimal? FACULTY_ID { get; set; }
        public decimal? DEPARTMENT_ID { get; set; }
        public decimal? PROGRAM_ID { get; set; }
        public decimal? LEVEL_ID { get; set; }
        public decimal? SEMESTER_ID { get; set; }
        public decimal? YEAR { get; set; }
        public decimal? FULL_MARKS { get; set; }
        public decimal? PASS_MARKS { get; set; }
        public decimal? THEORY_MARKS { get; set; }
        public decimal? INTERNAL_MARKS { get; set; }
        public decimal? EXAMINER_QTY { get; set; }
    }
}
