/*
 * Holds the header details of a student shown on a marksheet: roll, registration, name, session,
 * faculty, department, program and level.
 */
using System.Web;

namespace DRAVATRO.Areas.ControllerSection.Models
{
    public class MarksheetStdInfo
    {
        /// <summary>
        /// ROLL and REG_NO are nullable, so a student may have no value for them.
        /// </summary>
        public int? ROLL { get; set; }
        public string STUDENT_ID { get; set; }
        public string FULL_NAME { get; set; }
        public int APPLICANT_SESSION { get; set; }
        public int? REG_NO { get; set; }
        public string FACULTY_NAME { get; set; }
        public string DEPARTMENT_NAME { get; set; }
        public string PROGRAM_NAME { get; set; }
        public int SEMESTER_STUDENT_ID { get; set; }
        public int PROGRAM_ID { get; set; }
        public string LEVEL_NAME{ get; set; }
    }
}
