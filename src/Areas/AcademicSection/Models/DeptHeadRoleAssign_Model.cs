/*
 * Holds one department-head assignment record: a keyed ID, the teacher, faculty, department,
 * status and a HEAD_HONORIUM amount that may be null, each with a display label for forms.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace DRAVATRO.Areas.AcademicSection.Models
{
    public class DeptHead_Model
    {
        [Key]
        public decimal ID { get; set; }
        [Display(Name = "Teacher Name")]
        public string EMPLOYEE_ID { get; set; }
        [Display(Name = "Faculty")]
        public string FACULTY_NAME { get; set; }
        [Display(Name = "Department")]
        public string DEPARTMENT_NAME { get; set; }
        [Display(Name = "Status")]
        public string STATUS { get; set; }
        [Display(Name = "Honorium")]
        public Nullable<decimal> HEAD_HONORIUM { get; set; }
    }
}
