/*
 * Registers the ControllerSection MVC area, so URLs beginning with ControllerSection are routed to
 * this area's controllers. For example, ControllerSection/Result/Show/5 maps to controller Result,
 * action Show, id 5.
 */
using System.Web.Mvc;

namespace DRAVATRO.Areas.ControllerSection
{
    public class ControllerSectionAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "ControllerSection";
            }
        }

        /// <summary>
        /// There is no default controller, so ControllerSection on its own does not match this
        /// route. ControllerSection/Result falls back to action Index with no id.
        /// </summary>
        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "ControllerSection_default",
                "ControllerSection/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
