/*
 * Registers the Supplementary MVC area, so URLs of the form
 * Supplementary/{controller}/{action}/{id} reach its controllers, with the action defaulting to
 * Index and the id optional.
 */
using System.Web.Mvc;

namespace DRAVATRO.Areas.Supplementary
{
    public class SupplementaryAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Supplementary";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "Supplementary_default",
                "Supplementary/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
