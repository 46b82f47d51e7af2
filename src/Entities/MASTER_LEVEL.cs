/*
 * Level lookup row with a name, a status and audit columns for who created or last modified it and
 * when.
 */
using System;

namespace IUMS.Entities
{
    public class MASTER_LEVEL
    {
        public decimal ID { get; set; }
        public string LEVEL_NAME { get; set; }
        public DateTime? CREATED_DATE { get; set; }
        public DateTime? MODIFIED_DATE { get; set; }
        public decimal? CREATED_BY { get; set; }
        public decimal? MODIFIED_BY { get; set; }
        public decimal? STATUS { get; set; }
    }
}
