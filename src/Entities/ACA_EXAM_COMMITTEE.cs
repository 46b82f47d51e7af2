/*
 * Exam committee row for a program, semester and year: a head and up to four members stored as
 * strings, plus a USER_ID and a status.
 */
namespace IUMS.Entities
{
    public class ACA_EXAM_COMMITTEE
    {
        public decimal ID { get; set; }
        public string COMMITTEE_HEAD { get; set; }
        public decimal? PROGRAM_ID { get; set; }
        public decimal? SEMESTER_ID { get; set; }
        public decimal? YEAR { get; set; }
        public string MEMBER1 { get; set; }
        public string MEMBER2 { get; set; }
        public string MEMBER3 { get; set; }
        public string MEMBER4 { get; set; }
        public decimal? USER_ID { get; set; }
        public decimal? STATUS { get; set; }
    }
}
