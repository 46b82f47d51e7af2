/*
 * Lets an action return result.Success(msg): executing the wrapper stores msg in
 * TempData["success"] and then runs the wrapped result, so the message survives a redirect into
 * the next request.
 */
using System.Web.Mvc;

namespace LCMS.Library
{
    public static class ActionResultExtensions
    {
        public static ActionResult Success(this ActionResult result, string message)
        {
            return new SuccessResult { Result = result, Message = message };
        }
    }

    public class SuccessResult : ActionResult
    {
        public ActionResult Result { get; set; }
        public string Message { get; set; }

        public override void ExecuteResult(ControllerContext context)
        {
            context.Controller.TempData["success"] = Message;
            Result.ExecuteResult(context);
        }
    }
}
