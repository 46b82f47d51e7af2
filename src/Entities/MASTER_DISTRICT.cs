/*
 * District row: name, a nullable COUNTRY_ID, status and created/modified audit columns, with user
 * ids and timestamps.
 */
using System;

namespace IUMS.Entities
{
    public class MASTER_DISTRICT
    {
        public decimal ID { get; set; }
        public string DISTRICT_NAME { get; set; }
        public decimal? COUNTRY_ID { get; set; }
        public DateTime? CREATED_DATE { get; set; }
        public DateTime? MODIFIED_DATE { get; set; }
        public decimal? CREATED_BY { get; set; }
        public decimal? MODIFIED_BY { get; set; }
        public decimal? STATUS { get; set; }
    }
}
