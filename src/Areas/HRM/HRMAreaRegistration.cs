/*
 * Registers the HRM MVC area. HRM/{controller}/{action}/{id} routes to this area's controllers,
 * and the action defaults to Index.
 */
using System.Web.Mvc;

namespace DRAVATRO.Areas.HRM
{
    public class HRMAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "HRM";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "HRM_default",
                "HRM/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
