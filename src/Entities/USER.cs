/*
 * Login account mapped to table USERS by Entities. PASSWORD holds the hex SHA-256 produced by
 * Applicationpassword; at login, the role, placement ids and DEPT_HEAD (null read as 0) are copied
 * into the session.
 */
namespace IUMS.Entities
{
    public class USER
    {
        public decimal ID { get; set; }
        public string USERNAME { get; set; }
        public string PASSWORD { get; set; }
        public string FULL_NAME { get; set; }
        public string EMAIL { get; set; }
        public string MOBILE { get; set; }
        public decimal? ROLE_ID { get; set; }
        public decimal? FACULTY_ID { get; set; }
        public decimal? DEPARTMENT_ID { get; set; }
        public decimal? PROGRAM_ID { get; set; }
        public decimal? DEPT_HEAD { get; set; }
    }
}
