/*
 * Administers menu entries through list, details, create, edit and delete actions. Each entry has
 * module and sub-module ids, a title, a URL, a sort order, a status, dashboard flags and an image.
 * All actions share one context field, and writes save immediately and redirect to Index.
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
    public class MastermenuController : Controller
    {
        private Entities db = new Entities();

        public ActionResult Index()
        {
                // Rows come back in database order, because SORTING_ORDER is stored but not
                // applied here.
                return View(db.MASTER_MENU.ToList());

        }

        public ActionResult Details(decimal id)
        {
            MASTER_MENU mASTER_MENU = db.MASTER_MENU.Find(id);
            if (mASTER_MENU == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_MENU);
        }
        public ActionResult Create()
        {
            return View();
        }
        /// <summary>
        /// The anti-forgery check runs before parameter binding, so a post without a valid token
        /// never reaches the save.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "ID,MODULE_ID,SUB_MODULE_ID,MENU_TITLE,URL,SORTING_ORDER,STATUS,ACTIVE_TAB,IS_DASHBOARD,DASHBOARD_IMAGE")] MASTER_MENU mASTER_MENU)
        {
            // Any field that fails to convert to its property type leaves IsValid false, and the
            // form is redrawn with errors.
            if (ModelState.IsValid)
            {
                db.MASTER_MENU.Add(mASTER_MENU);
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            return View(mASTER_MENU);
        }
        public ActionResult Edit(decimal id)
        {
            MASTER_MENU mASTER_MENU = db.MASTER_MENU.Find(id);
            if (mASTER_MENU == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_MENU);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "ID,MODULE_ID,SUB_MODULE_ID,MENU_TITLE,URL,SORTING_ORDER,STATUS,ACTIVE_TAB,IS_DASHBOARD,DASHBOARD_IMAGE")] MASTER_MENU mASTER_MENU)
        {
            if (ModelState.IsValid)
            {
                // The whole entry is replaced with the posted values, keyed by ID.
                db.Entry(mASTER_MENU).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            return View(mASTER_MENU);
        }
        public ActionResult Delete(decimal id)
        {
            // This GET only shows the entry for confirmation. Nothing is deleted until the POST
            // below.
            MASTER_MENU mASTER_MENU = db.MASTER_MENU.Find(id);
            if (mASTER_MENU == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_MENU);
        }
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(decimal id)
        {
            // The entry is fetched again so Remove has a tracked entity. A row removed in the
            // meantime gives 404.
            MASTER_MENU mASTER_MENU = db.MASTER_MENU.Find(id);
            if (mASTER_MENU == null)
            {
                return HttpNotFound();
            }
            db.MASTER_MENU.Remove(mASTER_MENU);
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
