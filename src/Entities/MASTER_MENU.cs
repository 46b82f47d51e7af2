/*
 * Menu entry row: title, URL, sort order, status and active-tab text, tied to a module and
 * sub-module by id, with an optional dashboard flag and image.
 */
namespace IUMS.Entities
{
    public class MASTER_MENU
    {
        public decimal ID { get; set; }
        public decimal? MODULE_ID { get; set; }
        public decimal? SUB_MODULE_ID { get; set; }
        public string MENU_TITLE { get; set; }
        public string URL { get; set; }
        public decimal? SORTING_ORDER { get; set; }
        public decimal? STATUS { get; set; }
        public string ACTIVE_TAB { get; set; }
        public decimal? IS_DASHBOARD { get; set; }
        public string DASHBOARD_IMAGE { get; set; }
    }
}
