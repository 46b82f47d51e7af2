/*
 * Employee type lookup: an identity ID and its EMPLOYEE_TYPE text.
 */
namespace IUMS.Entities
{
    public class HR_EMPLOYEE_TYPE
    {
        public decimal ID { get; set; }
        public string EMPLOYEE_TYPE { get; set; }
    }
}
