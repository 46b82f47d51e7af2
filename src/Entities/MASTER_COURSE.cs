/*
 * Course catalogue row: code, name, credit and hours; its place by faculty, department, program,
 * level, semester and year; mark limits per component; examiner count; and audit columns. Every
 * column but ID is nullable, so reads must handle missing values.
 */
using System;

namespace IUMS.Entities
{
    public class MASTER_COURSE
    {
        public decimal ID { get; set; }
        public string COURSE_NAME { get; set; }
        public string COURSE_CODE { get; set; }
        /// <summary>
        /// Credit is stored as text, while HOUR and every mark column are decimal, so parse it
        /// before arithmetic.
        /// </summary>
        public string COURSE_CREDIT { get; set; }
        public decimal? HOUR { get; set; }
        public decimal? IS_LABBASE { get; set; }
        /// <summary>
        /// The prerequisite is a free string, not a numeric course id.
        /// </summary>
        public string PREREQ_COURSE { get; set; }
        public DateTime? CREATED_DATE { get; set; }
        public DateTime? MODIFIED_DATE { get; set; }
        public decimal? CREATED_BY { get; set; }
        public decimal? MODIFIED_BY { get; set; }
        public decimal? STATUS { get; set; }
        public decimal? DEPARTMENT_ID { get; set; }
        public decimal? LEVEL_ID { get; set; }
        public decimal? SEMESTER_ID { get; set; }
        public decimal? YEAR { get; set; }
        public decimal? FACULTY_ID { get; set; }
        public decimal? PROGRAM_ID { get; set; }
        public decimal? IS_MAJOR_COURSE { get; set; }
        public decimal? IS_WAIVER_FOR_DIPLOMA_HOLDER { get; set; }
        public decimal? MAJOR_AREA_ID { get; set; }
        public decimal? DIPLOMA_LEVEL_ID { get; set; }
        public decimal? DIPLOMA_SEMESTER_ID { get; set; }
        public decimal? FULL_MARKS { get; set; }
        public decimal? PASS_MARKS { get; set; }
        public decimal? PRACTICAL_MARKS { get; set; }
        public decimal? THEORY_MARKS { get; set; }
        public decimal? INTERNAL_MARKS { get; set; }
        public decimal? LAB_MARKS { get; set; }
        public decimal? FIELD_WORK { get; set; }
        public decimal? EXAMINER_QTY { get; set; }
        public decimal? COURSE_TYPE { get; set; }
        public decimal? ORDER_BY { get; set; }
    }
}
