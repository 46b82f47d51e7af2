/*
 * EF6 code-first context over the program's tables, with one DbSet per entity class. Mapping comes
 * from conventions rather than attributes on the entities: with pluralizing turned off, each class
 * maps to a table of its own name, and any decimal property named ID becomes an identity primary
 * key. AccountController creates one instance per controller and queries these sets with LINQ.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace IUMS.Entities
{
    public partial class Entities : DbContext
    {
        /// <summary>
        /// Runs once, before the first context is used; the null initializer stops EF from
        /// creating, checking or migrating the database, so the existing schema is used as it
        /// stands.
        /// </summary>
        static Entities()
        {
            Database.SetInitializer<Entities>(null);
        }

        /// <summary>
        /// Connection string and provider come from the config entry named Entities.
        /// </summary>
        public Entities() : base("name=Entities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // Example: HALL.ID becomes the key of table HALL as decimal(18,0) generated by the
            // database, so inserts leave it 0 and EF reads the new value back.
            modelBuilder.Properties<decimal>().Where(x => x.Name == "ID").Configure(x => x.IsKey().HasPrecision(18, 0).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity));
            // The only explicit table name; without it, USER would map to a table named USER,
            // since pluralizing is off.
            modelBuilder.Entity<USER>().ToTable("USERS");
        }

        public DbSet<ACA_EXAM_COMMITTEE> ACA_EXAM_COMMITTEE { get; set; }
        public DbSet<ACA_SEMESTER_OFFER_STD> ACA_SEMESTER_OFFER_STD { get; set; }
        public DbSet<ACA_SEMESTER_STD_COURSE> ACA_SEMESTER_STD_COURSE { get; set; }
        public DbSet<ACA_TEACHER_ASSIGN_TEMP> ACA_TEACHER_ASSIGN_TEMP { get; set; }
        public DbSet<ACADEMIC_STUDENT_PERSONAL> ACADEMIC_STUDENT_PERSONAL { get; set; }
        public DbSet<GRADE_SHEET_DETAIL> GRADE_SHEET_DETAIL { get; set; }
        public DbSet<HALL> HALLs { get; set; }
        public DbSet<HR_DESIGNATION> HR_DESIGNATION { get; set; }
        public DbSet<HR_EMPLOYEE_TYPE> HR_EMPLOYEE_TYPE { get; set; }
        public DbSet<HR_PERSONALINFO> HR_PERSONALINFO { get; set; }
        public DbSet<MASTER_ACADEMIC_PROGRAM> MASTER_ACADEMIC_PROGRAM { get; set; }
        public DbSet<MASTER_APPLICANT_SESSION> MASTER_APPLICANT_SESSION { get; set; }
        public DbSet<MASTER_COURSE> MASTER_COURSE { get; set; }
        public DbSet<MASTER_DEPARTMENT> MASTER_DEPARTMENT { get; set; }
        public DbSet<MASTER_DISTRICT> MASTER_DISTRICT { get; set; }
        public DbSet<MASTER_FACULTY> MASTER_FACULTY { get; set; }
        public DbSet<MASTER_FISCAL> MASTER_FISCAL { get; set; }
        public DbSet<MASTER_LEVEL> MASTER_LEVEL { get; set; }
        public DbSet<MASTER_MENU> MASTER_MENU { get; set; }
        public DbSet<MASTER_MODULE> MASTER_MODULE { get; set; }
        public DbSet<MASTER_PROGRAM_TYPE> MASTER_PROGRAM_TYPE { get; set; }
        public DbSet<MASTER_SECTION_COURSE> MASTER_SECTION_COURSE { get; set; }
        public DbSet<MASTER_SEMESTER> MASTER_SEMESTER { get; set; }
        public DbSet<MASTER_YEAR> MASTER_YEAR { get; set; }
        public DbSet<USER> USERS { get; set; }
    }
}
