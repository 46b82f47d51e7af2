/*
 * Serves list, details, create, edit and delete pages for department rows through one Entity
 * Framework context per controller. GET actions look a row up by key and return 404 when none
 * matches. POST actions require an anti-forgery token, save through the context and redirect to
 * Index on success.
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
    public class MasterdeptController : Controller
    {
        private Entities db = new Entities();

        public ActionResult Index()
        {
                // ToList runs the query at once and loads every department row, with no filter or
                // paging.
                return View(db.MASTER_DEPARTMENT.ToList());

        }
        public ActionResult Details(decimal id)
        {
            MASTER_DEPARTMENT mASTER_DEPARTMENT = db.MASTER_DEPARTMENT.Find(id);
            if (mASTER_DEPARTMENT == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_DEPARTMENT);
        }

        public ActionResult Create()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "ID,DEPARTMENT_NAME,DEPARTMENT_CODE,CREATED_DATE,MODIFIED_DATE,CREATED_BY,MODIFIED_BY,STATUS,PROGRAM_ID,FACULTY_ID")] MASTER_DEPARTMENT mASTER_DEPARTMENT)
        {
            // Only the fields listed in Bind are taken from the form. When one of them fails
            // conversion or validation, the view is redrawn with the posted values and their
            // errors.
            if (ModelState.IsValid)
            {
                db.MASTER_DEPARTMENT.Add(mASTER_DEPARTMENT);
                db.SaveChanges();
                return RedirectToAction("Index");
            }

            return View(mASTER_DEPARTMENT);
        }

        public ActionResult Edit(decimal id)
        {
            MASTER_DEPARTMENT mASTER_DEPARTMENT = db.MASTER_DEPARTMENT.Find(id);
            if (mASTER_DEPARTMENT == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_DEPARTMENT);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "ID,DEPARTMENT_NAME,DEPARTMENT_CODE,CREATED_DATE,MODIFIED_DATE,CREATED_BY,MODIFIED_BY,STATUS,PROGRAM_ID,FACULTY_ID")] MASTER_DEPARTMENT mASTER_DEPARTMENT)
        {
            if (ModelState.IsValid)
            {
                // Attaching the posted object as Modified makes SaveChanges update every mapped
                // column of the row whose key equals ID, without loading that row first. If no
                // such row exists, no row is affected and SaveChanges throws.
                db.Entry(mASTER_DEPARTMENT).State = EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            return View(mASTER_DEPARTMENT);
        }

        public ActionResult Delete(decimal id)
        {
            MASTER_DEPARTMENT mASTER_DEPARTMENT = db.MASTER_DEPARTMENT.Find(id);
            if (mASTER_DEPARTMENT == null)
            {
                return HttpNotFound();
            }
            return View(mASTER_DEPARTMENT);
        }

        /// <summary>
        /// ActionName gives this action the same Delete URL as the GET action. It needs a different
        /// C# name because both methods take one decimal.
        /// </summary>
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(decimal id)
        {
            MASTER_DEPARTMENT mASTER_DEPARTMENT = db.MASTER_DEPARTMENT.Find(id);
            if (mASTER_DEPARTMENT == null)
            {
                return HttpNotFound();
            }
            db.MASTER_DEPARTMENT.Remove(mASTER_DEPARTMENT);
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
