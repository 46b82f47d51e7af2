/*
 * Designation row with a name and a SECTION_ID kept as a string.
 */
namespace IUMS.Entities
{
    public class HR_DESIGNATION
    {
        public decimal ID { get; set; }
        public string DESIGNATION_NAME { get; set; }
        public string SECTION_ID { get; set; }
    }
}
