/*
 * Maintains faculty records through list, details, create, edit and delete pages, all backed by
 * one Entity Framework context field. Creation and editing take the ID, name, created and modified
 * fields and status from the posted form. Delete shows a confirmation page before a separate POST
 * removes the row.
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
    public class MasterfacultyController : Controller
    {
        /// <summary>
        /// One context per controller instance, released in Dispose at the end of the request.
        /// </summary>
        private Entities db = new Entities();

        public ActionResult Index()
        {
                // Entities are materialized here, before the view renders, so the view iterates an
                // in-memory list.
                return View(db.MASTER_FACULTY.ToList());

        }

        public ActionResult Details(decimal id)
        {
            MASTER_FACULTY mASTER_FACULTY = db.MASTER_FACULTY.Find(id);
            if (mASTER_FACULTY == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_FACULTY);
        }
        public ActionResult Create()
        {
            return View();
        }
        /// <summary>
        /// The form must carry the token from Html.AntiForgeryToken, matching the cookie, or the
        /// request is rejected before the action body runs.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "ID,FACULTY_NAME,CREATED_DATE,MODIFIED_DATE,CREATED_BY,MODIFIED_BY,STATUS")] MASTER_FACULTY mASTER_FACULTY)
        {
            // IsValid covers type conversion errors, for example a non-date string in
            // CREATED_DATE, as well as any annotations on MASTER_FACULTY.
            if (ModelState.IsValid)
            {
                db.MASTER_FACULTY.Add(mASTER_FACULTY);
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            return View(mASTER_FACULTY);
        }
        public ActionResult Edit(decimal id)
        {
            MASTER_FACULTY mASTER_FACULTY = db.MASTER_FACULTY.Find(id);
            if (mASTER_FACULTY == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_FACULTY);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "ID,FACULTY_NAME,CREATED_DATE,MODIFIED_DATE,CREATED_BY,MODIFIED_BY,STATUS")] MASTER_FACULTY mASTER_FACULTY)
        {
            if (ModelState.IsValid)
            {
                db.Entry(mASTER_FACULTY).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            return View(mASTER_FACULTY);
        }

        public ActionResult Delete(decimal id)
        {
            MASTER_FACULTY mASTER_FACULTY = db.MASTER_FACULTY.Find(id);
            if (mASTER_FACULTY == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_FACULTY);
        }

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(decimal id)
        {
            // Looking the row up again in the POST lets Remove act on a tracked entity. A missing
            // id returns 404 rather than throwing.
            MASTER_FACULTY mASTER_FACULTY = db.MASTER_FACULTY.Find(id);
            if (mASTER_FACULTY == null)
            {
                return HttpNotFound();
            }
            db.MASTER_FACULTY.Remove(mASTER_FACULTY);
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
