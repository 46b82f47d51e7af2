/*
 * Flat employee row with an id, name, mobile and email, where designation, faculty and department
 * appear as name text rather than ids.
 */
namespace DRAVATRO.Models.Hr
{
    public class HrPersonalInfoModel
    {
        public decimal ID { get; set; }
        public string EMPLOYEE_ID { get; set; }
        public string EMPLOYEE_NAME { get; set; }
        public string DESIGNATION_NAME { get; set; }
        public string FACULTY_NAME { get; set; }
        public string DEPARTMENT_NAME { get; set; }
        public string MOBILE { get; set; }
        public string EMAIL { get; set; }
    }
}
