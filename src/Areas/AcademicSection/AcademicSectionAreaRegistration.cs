/*
 * Registers the AcademicSection MVC area so that URLs of the form
 * AcademicSection/{controller}/{action}/{id} reach its controllers, with the action defaulting to
 * Index and the id optional.
 */
using System.Web;
using System.Web.Mvc;

namespace DRAVATRO.Areas.AcademicSection
{
    public class AcademicSectionAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "AcademicSection";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "AcademicSection_default",
                "AcademicSection/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
