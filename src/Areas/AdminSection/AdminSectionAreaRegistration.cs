/*
 * Registers the AdminSection MVC area so that URLs of the form
 * AdminSection/{controller}/{action}/{id} reach its controllers, with the action defaulting to
 * Index and the id optional.
 */
using System.Web;
using System.Web.Mvc;

namespace DRAVATRO.Areas.AdminSection
{
    public class AdminSectionAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "AdminSection";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "AdminSection_default",
                "AdminSection/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
