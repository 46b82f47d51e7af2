/*
 * Provides create, read, update and delete pages for grade sheet detail rows. Each row holds a
 * letter grade, a grade point, mark and grade bounds, and remarks tied to a MASTER_ID. Reads go
 * through Find by primary key, with 404 on a miss. Writes go through the controller's one context,
 * followed by SaveChanges and a redirect to Index.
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
    public class MastergradesheetdtlsController : Controller
    {
        private Entities db = new Entities();

        public ActionResult Index()
        {
                // Lists the detail rows of every grade sheet together, because MASTER_ID is not
                // used to filter them.
                return View(db.GRADE_SHEET_DETAIL.ToList());

        }

        public ActionResult Details(decimal id)
        {
            GRADE_SHEET_DETAIL gRADE_SHEET_DETAIL = db.GRADE_SHEET_DETAIL.Find(id);
            if (gRADE_SHEET_DETAIL == null)
            {
                return HttpNotFound();
            }
            return View(gRADE_SHEET_DETAIL);
        }

        public ActionResult Create()
        {
            return View();
        }

        /// <summary>
        /// MASTER_ID is taken from the form like any other field, so the posting page decides which
        /// grade sheet the new row joins.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "ID,MASTER_ID,LETTER_GRADE,GRADE_POINT,MINIMUM_MARKS,MAXIMUM_MARKS,MINIMUM_GRADE,MAXIMUM_GRADE,REMARKS")] GRADE_SHEET_DETAIL gRADE_SHEET_DETAIL)
        {
            if (ModelState.IsValid)
            {
                db.GRADE_SHEET_DETAIL.Add(gRADE_SHEET_DETAIL);
                // SaveChanges sends the INSERT. If the database rejects it, the exception
                // propagates and no redirect happens.
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            return View(gRADE_SHEET_DETAIL);
        }

        public ActionResult Edit(decimal id)
        {
            GRADE_SHEET_DETAIL gRADE_SHEET_DETAIL = db.GRADE_SHEET_DETAIL.Find(id);
            if (gRADE_SHEET_DETAIL == null)
            {
                return HttpNotFound();
            }
            return View(gRADE_SHEET_DETAIL);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "ID,MASTER_ID,LETTER_GRADE,GRADE_POINT,MINIMUM_MARKS,MAXIMUM_MARKS,MINIMUM_GRADE,MAXIMUM_GRADE,REMARKS")] GRADE_SHEET_DETAIL gRADE_SHEET_DETAIL)
        {
            if (ModelState.IsValid)
            {
                // All mapped properties are flagged as changed, so one UPDATE replaces the stored
                // bounds and remarks with the posted ones.
                db.Entry(gRADE_SHEET_DETAIL).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            return View(gRADE_SHEET_DETAIL);
        }

        public ActionResult Delete(decimal id)
        {
            GRADE_SHEET_DETAIL gRADE_SHEET_DETAIL = db.GRADE_SHEET_DETAIL.Find(id);
            if (gRADE_SHEET_DETAIL == null)
            {
                return HttpNotFound();
            }
            return View(gRADE_SHEET_DETAIL);
        }

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(decimal id)
        {
            GRADE_SHEET_DETAIL gRADE_SHEET_DETAIL = db.GRADE_SHEET_DETAIL.Find(id);
            if (gRADE_SHEET_DETAIL == null)
            {
                return HttpNotFound();
            }
            // Remove only marks the tracked row as deleted. The DELETE itself is issued by the
            // SaveChanges that follows.
            db.GRADE_SHEET_DETAIL.Remove(gRADE_SHEET_DETAIL);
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
