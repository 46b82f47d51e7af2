/*
 * Holds one line of a student's marksheet: faculty, year, session, student, course, credits,
 * marks, grade and remarks.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace DRAVATRO.Areas.ControllerSection.Models
{
    public class MarksheetModel
    {




        /// <summary>
        /// Display names set the labels that MVC label and display helpers show for these
        /// properties.
        /// </summary>
        [Display(Name = "SL")]
        public int ID { get; set; }



        [Display(Name = "Faculty")]
        public int FACULTY_ID { get; set; }



        [Display(Name = "Year")]
        public int YEAR { get; set; }


        [Display(Name = "Session")]
        public int ACADEMIC_SESSION { get; set; }


        [Display(Name = "Name")]
        public string STUDENT_NAME { get; set; }


        [Display(Name = "Roll No")]
        public string STUDENT_ID { get; set; }


        /// <summary>
        /// This label is the same text as the one on STUDENT_ID, so both fields appear as Roll No.
        /// </summary>
        [Display(Name = "Roll No")]
        public string COURSE_CODE { get; set; }

        public string COURSE_NAME { get; set; }
        public int EARNED_CREDIT { get; set; }
        public int COURSE_CREDIT { get; set; }
        public int TOTAL_MARKS { get; set; }
        public int GPA { get; set; }
        public string GRADE_LETTER { get; set; }
        /// <summary>
        /// PS, TPS and EC are decimal, while the credits, marks and GPA above are whole numbers.
        /// </summary>
        public decimal PS { get; set; }
        public decimal TPS { get; set; }
        public decimal EC { get; set; }
        public string REMARKS { get; set; }








    }
}
