/*
 * Holds per-student semester totals for a tabulation sheet: point sums, average, earned credits,
 * grade, remarks, and the program, semester and year.
 */
using System.Web;

namespace DRAVATRO.Areas.ControllerSection.Models
{
    public class Tabulationsummery
    {
        public decimal TPS { get; set; }
        /// <summary>
        /// PS, LGPA and CNT are nullable. The other numeric totals are not.
        /// </summary>
        public decimal? PS { get; set; }
        public decimal TGP { get; set; }
        public decimal AVG_POINT { get; set; }
        public decimal EC { get; set; }
        public string GPL { get; set; }
        public string REMARKS { get; set; }
        public string STUDENT_ID { get; set; }
        public int PROGRAM_ID { get; set; }
        public int SEMESTER_ID { get; set; }
        public int YEAR { get; set; }
        public string LETTER_GRADE { get; set; }
        public decimal? LGPA { get; set; }
        public int? CNT { get; set; }

    }
}
