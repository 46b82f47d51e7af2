/*
 * Before an action runs, redirects visitors who have no "username" session entry to Account/Login
 * in the root area, unless the action or its controller has AllowAnonymous. Setting Result stops
 * the action from running, and the inherit flag also honours AllowAnonymous on base controllers.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace IUMS.Filter
{
    public class UserAuthenticationFilter : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var action = filterContext.ActionDescriptor;
            if (filterContext.HttpContext.Session["username"] == null && !action.IsDefined(typeof(AllowAnonymousAttribute), true) && !action.ControllerDescriptor.IsDefined(typeof(AllowAnonymousAttribute), true))
            {
                filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { { "area", "" }, { "controller", "Account" }, { "action", "Login" } });
            }
        }
    }
}
