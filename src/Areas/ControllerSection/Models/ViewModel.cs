/*
 * Bundles the data for one student's result view: a single student header, summaries, grade
 * details, semesters and two tabulation row lists.
 */
using System.Collections.Generic;

namespace DRAVATRO.Areas.ControllerSection.Models
{
    public class ViewModel
    {
        public IEnumerable<Tabulationsummery> Tabulationsummery { get; set; }
        public IEnumerable<IUMS.Entities.GRADE_SHEET_DETAIL> GRADE_SHEET_DETAIL { get; set; }
        public IEnumerable<IUMS.Entities.MASTER_SEMESTER> MASTER_SEMESTER { get; set; }
        /// <summary>
        /// Unlike BalamViewModel, this view model holds one student record, not a collection.
        /// </summary>
        public MarksheetStdInfo MarksheetStdInfo { get; set; }
        public IEnumerable<TabulationSheetModel> TabulationSheetModel { get; set; }
        public IEnumerable<TabulationSheetModel> TabulationSheetModel1 { get; set; }
    }
}
