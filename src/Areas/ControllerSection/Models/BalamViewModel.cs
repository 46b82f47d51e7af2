/*
 * Groups several result collections into one object that a single view can read: summaries, grade
 * sheet details, semesters, course data, student header rows and per-course book rows.
 */
using System.Collections.Generic;

namespace DRAVATRO.Areas.ControllerSection.Models
{
    public class BalamViewModel
    {
        public IEnumerable<Tabulationsummery> Tabulationsummery { get; set; }
        public IEnumerable<IUMS.Entities.GRADE_SHEET_DETAIL> GRADE_SHEET_DETAIL { get; set; }
        public IEnumerable<IUMS.Entities.MASTER_SEMESTER> MASTER_SEMESTER { get; set; }
        public IEnumerable<MarksheetStdInfo> MarksheetStdInfo { get; set; }
        /// <summary>
        /// This property and BalambookModel both hold BalambookModel rows, although one of them is
        /// named after TabulationSheetModel.
        /// </summary>
        public IEnumerable<BalambookModel> TabulationSheetModel { get; set; }
        public IEnumerable<BalambookModel> BalambookModel { get; set; }
        public IEnumerable<IUMS.Entities.MASTER_COURSE> MASTER_COURSE { get; set; }
    }
}
