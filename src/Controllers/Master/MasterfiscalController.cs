/*
 * Lets users list, inspect, add, change and delete the fiscal rows held in MASTER_FISCAL. Each
 * POST checks the anti-forgery token and the model state, saves through the shared context, then
 * redirects to Index. GET lookups by key return 404 when nothing matches.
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
    public class MasterfiscalController : Controller
    {
        private Entities db = new Entities();

        public ActionResult Index()
        {
                // Every fiscal row is read, in the order the database returns them.
                return View(db.MASTER_FISCAL.ToList());

        }

        public ActionResult Details(decimal id)
        {
            MASTER_FISCAL mASTER_FISCAL = db.MASTER_FISCAL.Find(id);
            if (mASTER_FISCAL == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_FISCAL);
        }
        public ActionResult Create()
        {
            return View();
        }

        /// <summary>
        /// OPENING_DATE and CLOSING_DATE are parsed from form strings. A value that cannot be
        /// parsed leaves ModelState invalid instead of reaching the database.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "ID,FYSCAL_YEAR,OPENING_DATE,CLOSING_DATE,STATUS")] MASTER_FISCAL mASTER_FISCAL)
        {
            // On failure, the posted values go back to the view so the user can correct them
            // without retyping.
            if (ModelState.IsValid)
            {
                db.MASTER_FISCAL.Add(mASTER_FISCAL);
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            return View(mASTER_FISCAL);
        }
        public ActionResult Edit(decimal id)
        {
            MASTER_FISCAL mASTER_FISCAL = db.MASTER_FISCAL.Find(id);
            if (mASTER_FISCAL == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_FISCAL);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "ID,FYSCAL_YEAR,OPENING_DATE,CLOSING_DATE,STATUS")] MASTER_FISCAL mASTER_FISCAL)
        {
            if (ModelState.IsValid)
            {
                // The update is keyed on the posted ID. If zero rows are affected, as when that ID
                // does not exist, SaveChanges throws a concurrency exception.
                db.Entry(mASTER_FISCAL).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            return View(mASTER_FISCAL);
        }
        public ActionResult Delete(decimal id)
        {
            MASTER_FISCAL mASTER_FISCAL = db.MASTER_FISCAL.Find(id);
            if (mASTER_FISCAL == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_FISCAL);
        }
        /// <summary>
        /// This is the POST half of delete, reached at the same URL as the GET confirm page through
        /// ActionName.
        /// </summary>
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(decimal id)
        {
            MASTER_FISCAL mASTER_FISCAL = db.MASTER_FISCAL.Find(id);
            if (mASTER_FISCAL == null)
            {
                return HttpNotFound();
            }
            db.MASTER_FISCAL.Remove(mASTER_FISCAL);
            db.SaveChanges();
            return RedirectToAction("Index");
        }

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
