/*
 * Registers the Myprofile MVC area. Myprofile/{controller}/{action}/{id} reaches
 * MyProfileController, and the action defaults to Index.
 */
using System.Web.Mvc;

namespace DRAVATRO.Areas.Myprofile
{
    public class MyprofileAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Myprofile";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "Myprofile_default",
                "Myprofile/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
