/*
 * Manages level rows with list, details, create, edit and delete actions over one Entity Framework
 * context. Create and edit share the same Bind list of ID, LEVEL_NAME, the created and modified
 * fields, and STATUS. Every successful write ends with a redirect to Index.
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
    public class MasterlevelController : Controller
    {
        /// <summary>
        /// Created with the controller and disposed with it, so no context outlives its controller.
        /// </summary>
        private Entities db = new Entities();

        public ActionResult Index()
        {
                return View(db.MASTER_LEVEL.ToList());

        }

        /// <summary>
        /// Details, Edit and the Delete GET share the same lookup: Find by key, 404 when the result
        /// is null, and otherwise the row goes to the view of the same name.
        /// </summary>
        public ActionResult Details(decimal id)
        {
            MASTER_LEVEL mASTER_LEVEL = db.MASTER_LEVEL.Find(id);
            if (mASTER_LEVEL == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_LEVEL);
        }


        public ActionResult Create()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "ID,LEVEL_NAME,CREATED_DATE,MODIFIED_DATE,CREATED_BY,MODIFIED_BY,STATUS")] MASTER_LEVEL mASTER_LEVEL)
        {
            // When validation fails, no Add happens and the context stays unchanged.
            if (ModelState.IsValid)
            {
                db.MASTER_LEVEL.Add(mASTER_LEVEL);
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            return View(mASTER_LEVEL);
        }


        public ActionResult Edit(decimal id)
        {
            MASTER_LEVEL mASTER_LEVEL = db.MASTER_LEVEL.Find(id);
            if (mASTER_LEVEL == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_LEVEL);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "ID,LEVEL_NAME,CREATED_DATE,MODIFIED_DATE,CREATED_BY,MODIFIED_BY,STATUS")] MASTER_LEVEL mASTER_LEVEL)
        {
            if (ModelState.IsValid)
            {
                // Changing the entry state attaches the detached object built from the form.
                // SaveChanges then writes it without reading the row first.
                db.Entry(mASTER_LEVEL).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            return View(mASTER_LEVEL);
        }

        public ActionResult Delete(decimal id)
        {
            MASTER_LEVEL mASTER_LEVEL = db.MASTER_LEVEL.Find(id);
            if (mASTER_LEVEL == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_LEVEL);
        }

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(decimal id)
        {
            MASTER_LEVEL mASTER_LEVEL = db.MASTER_LEVEL.Find(id);
            if (mASTER_LEVEL == null)
            {
                return HttpNotFound();
            }
            db.MASTER_LEVEL.Remove(mASTER_LEVEL);
            db.SaveChanges();
            return RedirectToAction("Index");
        }

        /// <summary>
        /// disposing is true on an explicit Dispose call, and only then is the context released.
        /// The base controller is disposed in both cases.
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
