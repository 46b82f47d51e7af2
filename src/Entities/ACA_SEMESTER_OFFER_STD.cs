/*
 * One student's semester registration: a string student id, placement ids (program, batch,
 * semester, session, level, schedule), and approval, print, result-hold and admit-card numbers.
 */
using System;

namespace IUMS.Entities
{
    public class ACA_SEMESTER_OFFER_STD
    {
        public decimal ID { get; set; }
        public string STUDENT_ID { get; set; }
        /// <summary>
        /// The registration date and YEAR are strings, unlike PRINT_DATE, so any comparison on them
        /// is textual.
        /// </summary>
        public string SEMESTER_REGSTRATION_DATE { get; set; }
        public decimal? PROGRAM_ID { get; set; }
        public decimal? BATCH_ID { get; set; }
        public decimal? SEMESTER_ID { get; set; }
        public string YEAR { get; set; }
        public decimal? SESSION_ID { get; set; }
        public decimal? LEVEL_ID { get; set; }
        public decimal? SCHEDULE_ID { get; set; }
        public decimal? APPROVE { get; set; }
        public decimal? IS_PRINT { get; set; }
        public DateTime? PRINT_DATE { get; set; }
        public decimal? STATUS { get; set; }
        public decimal? RESULT_HOLD { get; set; }
        public decimal? GEN_ADMIT_CARD { get; set; }
    }
}
