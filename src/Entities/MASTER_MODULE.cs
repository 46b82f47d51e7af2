/*
 * Module lookup row holding a name and a status.
 */
namespace IUMS.Entities
{
    public class MASTER_MODULE
    {
        public decimal ID { get; set; }
        public string MODULE_NAME { get; set; }
        public decimal? STATUS { get; set; }
    }
}
