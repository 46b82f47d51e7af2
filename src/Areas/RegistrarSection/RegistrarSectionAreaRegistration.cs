/*
 * Registers the RegistrarSection MVC area. RegistrarSection/{controller}/{action}/{id} routes to
 * its controllers, the action defaults to Index, and the id is optional.
 */
using System.Web.Mvc;

namespace DRAVATRO.Areas.RegistrarSection
{
    public class RegistrarSectionAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "RegistrarSection";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "RegistrarSection_default",
                "RegistrarSection/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
