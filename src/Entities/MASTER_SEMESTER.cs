/*
 * Semester row: a name and the nullable LEVEL_ID it belongs to.
 */
namespace IUMS.Entities
{
    public class MASTER_SEMESTER
    {
        public decimal ID { get; set; }
        public string SEMESTER_NAME { get; set; }
        public decimal? LEVEL_ID { get; set; }
    }
}
