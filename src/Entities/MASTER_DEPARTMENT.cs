/*
 * Department row with name, code, status, optional program and faculty ids, and audit columns
 * recording who created or last changed it and when.
 */
using System;

namespace IUMS.Entities
{
    public class MASTER_DEPARTMENT
    {
        public decimal ID { get; set; }
        public string DEPARTMENT_NAME { get; set; }
        public string DEPARTMENT_CODE { get; set; }
        public DateTime? CREATED_DATE { get; set; }
        public DateTime? MODIFIED_DATE { get; set; }
        public decimal? CREATED_BY { get; set; }
        public decimal? MODIFIED_BY { get; set; }
        public decimal? STATUS { get; set; }
        public decimal? PROGRAM_ID { get; set; }
        public decimal? FACULTY_ID { get; set; }
    }
}
