/*
 * Hall lookup row with an identity ID and a name; Entities exposes it as HALLs.
 */
namespace IUMS.Entities
{
    public class HALL
    {
        public decimal ID { get; set; }
        public string HALL_NAME { get; set; }
    }
}
