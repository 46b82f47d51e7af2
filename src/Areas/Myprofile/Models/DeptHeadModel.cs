/*
 * Holds per-program, per-semester counts of a department head's subjects: total, pending and
 * uploaded, with display labels and an optional course code.
 */
namespace DRAVATRO.Areas.Myprofile.Models
{
    public class DeptHeadModel
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "Total Subjects")]
        public int TOTAL_SUBJECT { get; set; }
        [System.ComponentModel.DataAnnotations.Display(Name = "Pending Subjects")]
        public int pending_subject { get; set; }
        [System.ComponentModel.DataAnnotations.Display(Name = "Upload Subjects")]
        public int upload_subject { get; set; }
        [System.ComponentModel.DataAnnotations.Display(Name = "Program ID")]
        public int program_id { get; set; }
        [System.ComponentModel.DataAnnotations.Display(Name = "Semester")]
        public int semester_id { get; set; }
        /// <summary>
        /// COURSE_CODE has no display label, so helpers show the property name.
        /// </summary>
        public string COURSE_CODE { get; set; }
    }
}
