/*
 * Keeps module rows editable through list, details, create, edit and delete pages; each row
 * carries only ID, MODULE_NAME and STATUS. One context serves every action of a controller
 * instance. The POST actions need a valid anti-forgery token and save before redirecting to Index,
 * while the GET actions only read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using IUMS.Entities;

namespace DRAVATRO.Controllers.Master
{
    public class MastermoduleController : Controller
    {
        private Entities db = new Entities();

        public ActionResult Index()
        {
                // Loads the full module table into a list for the view.
                return View(db.MASTER_MODULE.ToList());

        }

        public ActionResult Details(decimal id)
        {
            MASTER_MODULE mASTER_MODULE = db.MASTER_MODULE.Find(id);
            if (mASTER_MODULE == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_MODULE);
        }

        public ActionResult Create()
        {
            return View();
        }

        /// <summary>
        /// ID is one of the bound fields, so whatever value is posted for it is what the insert
        /// carries.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "ID,MODULE_NAME,STATUS")] MASTER_MODULE mASTER_MODULE)
        {
            if (ModelState.IsValid)
            {
                db.MASTER_MODULE.Add(mASTER_MODULE);
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            return View(mASTER_MODULE);
        }

        /// <summary>
        /// Loading the row here fills the edit form. The later POST does not reuse this instance,
        /// because each request gets its own controller and context.
        /// </summary>
        public ActionResult Edit(decimal id)
        {
            MASTER_MODULE mASTER_MODULE = db.MASTER_MODULE.Find(id);
            if (mASTER_MODULE == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_MODULE);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "ID,MODULE_NAME,STATUS")] MASTER_MODULE mASTER_MODULE)
        {
            if (ModelState.IsValid)
            {
                db.Entry(mASTER_MODULE).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            return View(mASTER_MODULE);
        }

        public ActionResult Delete(decimal id)
        {
            MASTER_MODULE mASTER_MODULE = db.MASTER_MODULE.Find(id);
            if (mASTER_MODULE == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_MODULE);
        }

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(decimal id)
        {
            MASTER_MODULE mASTER_MODULE = db.MASTER_MODULE.Find(id);
            if (mASTER_MODULE == null)
            {
                return HttpNotFound();
            }
            // Remove followed by SaveChanges issues the DELETE. If the database refuses it,
            // SaveChanges throws before the redirect.
            db.MASTER_MODULE.Remove(mASTER_MODULE);
            db.SaveChanges();
            return RedirectToAction("Index");
        }

        /// <summary>
        /// Frees the context when MVC disposes the controller at the end of the request.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
