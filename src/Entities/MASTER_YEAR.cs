/*
 * Year lookup with YEAR_NAME as text, unlike the decimal YEAR columns elsewhere.
 */
namespace IUMS.Entities
{
    public class MASTER_YEAR
    {
        public decimal ID { get; set; }
        public string YEAR_NAME { get; set; }
    }
}
