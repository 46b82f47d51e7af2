/*
 * Plain data holders that carry student registration rows, per-course examiner marks and a
 * course's examiner names between queries and views; none has behaviour of its own.
 */
namespace DRAVATRO.Models
{
    public class StdregModel
    {
        public decimal ID { get; set; }
        public string SEMESTER_NAME { get; set; }
        /// <summary>
        /// STUDENT_ID and YEAR are strings here, unlike the int YEAR of ExammarksModel.
        /// </summary>
        public string STUDENT_ID { get; set; }
        public string YEAR { get; set; }
        public string FULL_NAME { get; set; }
        public string FACULTY_NAME { get; set; }
        public string DEPARTMENT_NAME { get; set; }
        public string PROGRAM_NAME { get; set; }
    }

    public class ExammarksModel
    {
        public int ID { get; set; }
        public decimal? ORDER_BY { get; set; }
        public string COURSE_CODE { get; set; }
        public string COURSE_NAME { get; set; }
        public string PROGRAM_NAME { get; set; }
        public string SEMESTER_NAME { get; set; }
        public string FIRST_EXAMINER_STATUS { get; set; }
        public string SECOND_EXAMINER_STATUS { get; set; }
        public string THIRD_EXAMINER_STATUS { get; set; }
        public int EXAMINER_QTY { get; set; }
        public decimal? INTERNAL_MARKS { get; set; }
        public decimal? THEORY_MARKS { get; set; }
        public decimal? COURSE_TYPE { get; set; }
        public decimal? FULL_MARKS { get; set; }
        public int YEAR { get; set; }
        public int PROGRAM_ID { get; set; }
        public int SEMESTER_ID { get; set; }
        public string MAIN_TEACHER { get; set; }
        public string SUB_TEACHER { get; set; }
        public string SUB_TEACHER_2 { get; set; }
        public string STUDENT_ID { get; set; }
        /// <summary>
        /// In the tests the same-named table columns hold 0 before entry, 1 after a draft save and
        /// 2 after a final submit.
        /// </summary>
        public int IS_FINAL { get; set; }
        public int IS_FINAL_FIRST_EXAMINER { get; set; }
        public int IS_FINAL_SECOND_EXAMINER { get; set; }
        public int IS_FINAL_THIRD_EXAMINER { get; set; }
        /// <summary>
        /// Nullable, unlike the IS_FINAL flags; in the tests the same-named column becomes 1 when
        /// the first and second marks lie far apart and a third examiner must mark.
        /// </summary>
        public int? THIRD_EXAMINER_NEED { get; set; }
        public decimal? FIRST_EXAMINER_MARKS { get; set; }
        public decimal? SECOND_EXAMINER_MARKS { get; set; }
        public decimal? THIRD_EXAMINER_MARKS { get; set; }
    }

    /// <summary>
    /// Carries only the teacher names of a course, with no mark fields.
    /// </summary>
    public class ExaminerModel
    {
        public int ID { get; set; }
        public string COURSE_CODE { get; set; }
        public string MAIN_TEACHER { get; set; }
        public string SUB_TEACHER { get; set; }
        public string SUB_TEACHER_2 { get; set; }
        public string SUB_TEACHER_3 { get; set; }
    }
}
