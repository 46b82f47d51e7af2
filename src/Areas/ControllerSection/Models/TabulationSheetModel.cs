/*
 * Holds one course row of a tabulation sheet: course, semester, up to three examiners with their
 * marks, the average and final mark, grade data, and ordering flags.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace DRAVATRO.Areas.ControllerSection.Models
{
    public class TabulationSheetModel
    {
        /// <summary>
        /// Key marks ID as the identifying property for MVC and Entity Framework.
        /// </summary>
        [Key]
        [Display(Name = "SL")]
        public int ID { get; set; }
        public string COURSE_CODE { get; set; }
        /// <summary>
        /// COURSE_CREDIT, YEAR and FINAL_MARK are strings here, so they need parsing before any
        /// arithmetic.
        /// </summary>
        public string COURSE_CREDIT { get; set; }

        public string COURSE_NAME { get; set; }

        public string YEAR { get; set; }

        public string SEMESTER_NAME { get; set; }

        public string FIRST_EXAMINER { get; set; }
        public string SECOND_EXAMINER { get; set; }
        public string THIRD_EXAMINER { get; set; }

        public decimal INTERNAL_MARKS { get; set; }
        /// <summary>
        /// Each examiner's mark is kept separately next to AVG_MARKS, so all three raw marks and
        /// the stored average appear on the same row.
        /// </summary>
        public decimal FIRST_EXAMINER_MARKS { get; set; }
        public decimal SECOND_EXAMINER_MARKS { get; set; }
        public decimal THIRD_EXAMINER_MARKS { get; set; }
        public decimal AVG_MARKS { get; set; }
        public string FINAL_MARK { get; set; }
       



        public string LETTER_GRADE { get; set; }
        public decimal GRADE_POINT { get; set; }
        public decimal PS { get; set; }
        public decimal AGP { get; set; }
        public decimal CREDIT_EARNED { get; set; }
        public decimal TOTAL_MARKS { get; set; }
        public string STUDENT_ID { get; set; }
        public int SEMESTER_STUDENT_ID { get; set; }
        public int SEMESTER_ID { get; set; }
        public int IS_FINAL { get; set; }
        public int ORDER_BY { get; set; }
        public int FULL_MARKS { get; set; }
        /// <summary>
        /// SUPL_AVG_MARKS is nullable and stays null when a row has no supplementary average.
        /// </summary>
        public decimal? SUPL_AVG_MARKS { get; set; }
    }
}
