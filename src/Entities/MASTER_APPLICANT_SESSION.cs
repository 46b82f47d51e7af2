/*
 * Applicant session lookup whose value is a nullable decimal, not text.
 */
namespace IUMS.Entities
{
    public class MASTER_APPLICANT_SESSION
    {
        public decimal ID { get; set; }
        public decimal? APPLICANT_SESSION { get; set; }
    }
}
