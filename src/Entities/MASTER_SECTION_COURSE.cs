/*
 * One row per course code within a program, session, year, batch, level, semester, schedule and
 * section, naming a main teacher and up to three sub teachers as strings; AssignExamminerModel
 * carries the same five columns. It also holds a previous mark, the user and department ids, and
 * an IS_SUPPLE flag.
 */
namespace IUMS.Entities
{
    public class MASTER_SECTION_COURSE
    {
        public decimal ID { get; set; }
        public decimal? PROGRAM_ID { get; set; }
        public decimal? SESSION_ID { get; set; }
        public decimal? YEAR { get; set; }
        public decimal? BATCH_ID { get; set; }
        public decimal? LEVEL_ID { get; set; }
        public decimal? SEMESTER_ID { get; set; }
        public decimal? SCHEDULE_ID { get; set; }
        public decimal? SECTION_ID { get; set; }
        public string COURSE_CODE { get; set; }
        public string MAIN_TEACHER { get; set; }
        public string SUB_TEACHER { get; set; }
        public string SUB_TEACHER_2 { get; set; }
        public string SUB_TEACHER_3 { get; set; }
        public decimal? PREVIOUS_MARK { get; set; }
        public decimal? USER_ID { get; set; }
        public decimal? DEPARTMENT_ID { get; set; }
        public decimal? IS_SUPPLE { get; set; }
    }
}
