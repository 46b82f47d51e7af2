/*
 * Program row holding a name plus optional faculty and department ids.
 */
namespace IUMS.Entities
{
    public class MASTER_ACADEMIC_PROGRAM
    {
        public decimal ID { get; set; }
        public string PROGRAM_NAME { get; set; }
        public decimal? FACULTY_ID { get; set; }
        public decimal? DEPARTMENT_ID { get; set; }
    }
}
