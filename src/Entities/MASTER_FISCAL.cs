/*
 * Fiscal year row: FYSCAL_YEAR label, opening and closing dates, status; renaming the property
 * renames the mapped column.
 */
using System;

namespace IUMS.Entities
{
    public class MASTER_FISCAL
    {
        public decimal ID { get; set; }
        public string FYSCAL_YEAR { get; set; }
        public DateTime? OPENING_DATE { get; set; }
        public DateTime? CLOSING_DATE { get; set; }
        public decimal? STATUS { get; set; }
    }
}
