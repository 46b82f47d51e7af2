/*
 * Plain data shapes for exam work. One names the four teachers on a course, matching
 * MASTER_SECTION_COURSE's teacher columns; three carry per-student marks for the first, second and
 * third examiners, and the third has no internal marks. The marks are non-nullable, so they
 * default to 0.
 */
namespace DRAVATRO.Models.Exam
{
    public class AssignExamminerModel
    {
        public string COURSE_CODE { get; set; }
        public string MAIN_TEACHER { get; set; }
        public string SUB_TEACHER { get; set; }
        public string SUB_TEACHER_2 { get; set; }
        public string SUB_TEACHER_3 { get; set; }
    }

    public class ExportExaminMarksModel
    {
        public string STUDENT_ID { get; set; }
        public decimal INTERNAL_MARKS { get; set; }
        public decimal FIRST_EXAMINER_MARKS { get; set; }
    }

    public class Export2nddExaminMarksModel
    {
        public string STUDENT_ID { get; set; }
        public decimal INTERNAL_MARKS { get; set; }
        public decimal SECOND_EXAMINER_MARKS { get; set; }
    }

    public class Export3rdExaminMarksModel
    {
        public string STUDENT_ID { get; set; }
        public decimal THIRD_EXAMINER_MARKS { get; set; }
    }
}
