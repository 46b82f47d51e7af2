/*
 * Handles listing, viewing, adding, changing and removing district rows, with
 * UserAuthenticationFilter applied to every action of the class. Each action works on the single
 * context field, which Dispose frees when the controller is released. Lookups use the primary key,
 * and a miss ends in 404.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using IUMS.Entities;
using IUMS.Filter;

namespace DRAVATRO.Controllers.Master
{
    [UserAuthenticationFilter]
    public class MasterdistController : Controller
    {
        /// <summary>
        /// Shared by all actions of one controller instance, so entities found in one call stay
        /// tracked until the context is disposed.
        /// </summary>
        private Entities db = new Entities();

        public ActionResult Index()
        {
                return View(db.MASTER_DISTRICT.ToList());

        }

        /// <summary>
        /// A request without an id fails in MVC parameter binding before this body runs, because a
        /// decimal cannot hold null.
        /// </summary>
        public ActionResult Details(decimal id)
        {
            MASTER_DISTRICT mASTER_DISTRICT = db.MASTER_DISTRICT.Find(id);
            if (mASTER_DISTRICT == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_DISTRICT);
        }


        public ActionResult Create()
        {
            return View();
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "ID,DISTRICT_NAME,COUNTRY_ID,CREATED_DATE,MODIFIED_DATE,CREATED_BY,MODIFIED_BY,STATUS")] MASTER_DISTRICT mASTER_DISTRICT)
        {
            if (ModelState.IsValid)
            {
                db.MASTER_DISTRICT.Add(mASTER_DISTRICT);
                db.SaveChanges();
                // Redirecting after a successful insert means that refreshing the page repeats
                // only the Index GET.
                return RedirectToAction("Index");
            }

            return View(mASTER_DISTRICT);
        }


        public ActionResult Edit(decimal id)
        {
            MASTER_DISTRICT mASTER_DISTRICT = db.MASTER_DISTRICT.Find(id);
            if (mASTER_DISTRICT == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_DISTRICT);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "ID,DISTRICT_NAME,COUNTRY_ID,CREATED_DATE,MODIFIED_DATE,CREATED_BY,MODIFIED_BY,STATUS")] MASTER_DISTRICT mASTER_DISTRICT)
        {
            if (ModelState.IsValid)
            {
                // Setting the state to Modified attaches the posted object and marks all its
                // properties changed, so the UPDATE writes each mapped column from this object.
                db.Entry(mASTER_DISTRICT).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            return View(mASTER_DISTRICT);
        }

        public ActionResult Delete(decimal id)
        {
            MASTER_DISTRICT mASTER_DISTRICT = db.MASTER_DISTRICT.Find(id);
            if (mASTER_DISTRICT == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_DISTRICT);
        }

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(decimal id)
        {
            // The row is fetched again so the context tracks it before Remove. If it vanished
            // after the confirm page was shown, the result is 404.
            MASTER_DISTRICT mASTER_DISTRICT = db.MASTER_DISTRICT.Find(id);
            if (mASTER_DISTRICT == null)
            {
                return HttpNotFound();
            }
            db.MASTER_DISTRICT.Remove(mASTER_DISTRICT);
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
