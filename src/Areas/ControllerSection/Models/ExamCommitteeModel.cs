/*
 * Holds one examination committee record: a head, four members, and the program, semester, year
 * and user that it belongs to.
 */
using System.Web;

namespace DRAVATRO.Areas.ControllerSection.Models
{
    public class ExamCommitteeModel
    {
        public int ID { get; set; }
        public string COMMITTEE_HEAD { get; set; }
        public int PROGRAM_ID { get; set; }
        public int SEMESTER_ID { get; set; }
        public int YEAR { get; set; }
        public string MEMBER1 { get; set; }
        public string MEMBER2 { get; set; }
        public string MEMBER3 { get; set; }
        public string MEMBER4 { get; set; }
        public int USER_ID { get; set; }
       
    }
}
