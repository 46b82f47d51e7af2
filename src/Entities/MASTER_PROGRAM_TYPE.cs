/*
 * Program type lookup: an identity ID plus PROGRAM_TYPE text.
 */
namespace IUMS.Entities
{
    public class MASTER_PROGRAM_TYPE
    {
        public decimal ID { get; set; }
        public string PROGRAM_TYPE { get; set; }
    }
}
