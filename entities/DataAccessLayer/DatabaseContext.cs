/*
 * Maps the school-fee data model to Entity Framework 6 using the MySQL EF configuration. Each new
 * context first opens a LicenseContext, takes the connection-settings row with the lowest id, and
 * builds a provider-specific DbConnection from that row's DBConnectionString and DatabaseType. The
 * static constructor registers the initializer before any context is built, so a missing database
 * is created and seeded on first use. OnModelCreating sets every relationship and two join tables,
 * and cascades deletes only for rows that cannot exist without their parent.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using ClassLibrary.Entities.Models;
using MySql.Data.MySqlClient;

namespace ClassLibrary.Entities.DataAccessLayer
{
    /// <summary>
    /// The application database. Its connection is the one named by the connection-settings row
    /// of the licence database (LicenseContext), read anew for every context.
    /// </summary>
    [DbConfigurationType(typeof(MySql.Data.EntityFramework.MySqlEFConfiguration))]
    public class DatabaseContext : DbContext
    {
        /// <summary>
        /// A static constructor runs once per AppDomain, before the first DatabaseContext is
        /// created, so the initializer is already registered when EF first touches the database.
        /// </summary>
        static DatabaseContext()
        {
            // Without this registration, the seed in DatabaseContextInitializer (the module rows
            // and the institution row) would not run.
            Database.SetInitializer(new DatabaseContextInitializer());
        }

        /// <summary>
        /// CreateConnection runs before the base constructor, so a missing or unknown setting
        /// throws from here. The true argument makes the context own the connection and dispose it
        /// with itself.
        /// </summary>
        public DatabaseContext() : base(CreateConnection(), true)
        {
        }

        public DbSet<User> Users { get; set; }

        public DbSet<ApplicationModule> ApplicationModules { get; set; }

        public DbSet<Institution> Institutions { get; set; }

        public DbSet<InstitutionBranch> InstitutionBranches { get; set; }

        public DbSet<EducationalLevel> EducationalLevels { get; set; }

        public DbSet<ClassLevel> ClassLevels { get; set; }

        public DbSet<School> Schools { get; set; }

        public DbSet<EducationYear> EducationYears { get; set; }

        public DbSet<ClassGroup> ClassGroups { get; set; }

        public DbSet<Student> Students { get; set; }

        public DbSet<Enrollment> Enrollments { get; set; }

        public DbSet<EducationCost> EducationCosts { get; set; }

        public DbSet<Payment> Payments { get; set; }

        public DbSet<PaymentDetail> PaymentDetails { get; set; }

        /// <summary>
        /// PaymentCancellationDetail has no set of its own. It enters the model through its
        /// configuration in OnModelCreating and is reached through
        /// PaymentCancellation.PaymentCancellationDetails.
        /// </summary>
        public DbSet<PaymentCancellation> PaymentCancellations { get; set; }

        /// <summary>
        /// Opens the connection that the first connection-settings row names: a MySqlConnection
        /// for MYSQL, a SqlConnection for the two SQL Server types.
        /// </summary>
        private static DbConnection CreateConnection()
        {
            DatabaseConnectionString setting;
            // Creating a LicenseContext can itself create and seed the licence database. On a
            // fresh install, the first row then holds the host's "DatabaseContext" connection
            // string with type MYSQL. The licence context is disposed before the connection is
            // built, and only the row's values are kept.
            using (var licenseContext = new LicenseContext())
            {
                // Ordering by id makes the choice stable when several rows exist: the lowest id
                // wins. With no rows, FirstOrDefault gives null.
                setting = licenseContext.DatabaseConnectionStrings
                    .OrderBy(d => d.DatabaseConnectionStringId)
                    .FirstOrDefault();
            }

            // If the host had no "DatabaseContext" connection string when the licence database was
            // seeded, the seeded row holds null here, and every attempt to create a context
            // throws.
            if (setting == null || string.IsNullOrEmpty(setting.DBConnectionString))
            {
                throw new InvalidOperationException(
                    "The licence database names no connection for the application database (DatabaseConnectionStrings).");
            }

            // Only DatabaseType picks the provider. DatabaseTypeChange and IsScheduledChange are
            // not read here, so a scheduled switch has no effect until DatabaseType itself is
            // updated.
            switch (setting.DatabaseType)
            {
                case DatabaseTypeEnum.MYSQL:
                    return new MySqlConnection(setting.DBConnectionString);
                // LocalDB and full SQL Server both use SqlClient; only the connection string tells
                // them apart.
                case DatabaseTypeEnum.MSSQL_LOCALDB:
                case DatabaseTypeEnum.MSSQL_SERVER:
                    return new System.Data.SqlClient.SqlConnection(setting.DBConnectionString);
                // This case is reached only by a stored number outside the three members, for
                // example 3.
                default:
                    throw new InvalidOperationException("Unknown database type: " + setting.DatabaseType);
            }
        }

        /// <summary>
        /// EF6 calls this once per context type when it builds the model and then caches that
        /// model, so a change here affects every later context.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // Users and their modules: many-to-many through a join table.
            modelBuilder.Entity<User>()
                .HasMany(u => u.ApplicationModules)
                .WithMany(am => am.Users)
                .Map(m => m.ToTable("UserApplicationModules").MapLeftKey("UserId").MapRightKey("ApplicationModuleId"));

            // Unlike the two below, the optional links in this method turn cascade off. Deleting a
            // parent therefore never deletes its children in the database. Only class levels and
            // the detail lines of payments and cancellations cascade.
            modelBuilder.Entity<InstitutionBranch>()
                .HasOptional(ib => ib.Institution)
                .WithMany(i => i.InstitutionBranches)
                .WillCascadeOnDelete(false);

            // Class levels belong to their educational level and go with it.
            modelBuilder.Entity<ClassLevel>()
                .HasRequired(cl => cl.EducationalLevel)
                .WithMany(el => el.ClassLevels)
                .WillCascadeOnDelete(true);

            // A school's educational level is optional, and EducationalLevel.Schools is its
            // inverse collection.
            modelBuilder.Entity<School>()
                .HasOptional(s => s.EducationalLevel)
                .WithMany(el => el.Schools)
                .WillCascadeOnDelete(false);

            // WithMany() with no argument leaves the branch without a collection of schools. A
            // branch's schools are found by querying Schools.
            modelBuilder.Entity<School>()
                .HasOptional(s => s.InstitutionBranch)
                .WithMany()
                .WillCascadeOnDelete(false);

            // The link is one-way: a school has no collection of its education years.
            modelBuilder.Entity<EducationYear>()
                .HasOptional(ey => ey.School)
                .WithMany()
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<ClassGroup>()
                .HasOptional(cg => cg.ClassLevel)
                .WithMany(cl => cl.ClassGroups)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<ClassGroup>()
                .HasOptional(cg => cg.EducationYear)
                .WithMany(ey => ey.ClassGroups)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Enrollment>()
                .HasOptional(e => e.Student)
                .WithMany(s => s.Enrolments)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Enrollment>()
                .HasOptional(e => e.ClassGroup)
                .WithMany(cg => cg.Enrolments)
                .WillCascadeOnDelete(false);

            // Both links from EducationCost are one-way. A cost's class level and year carry no
            // list of costs.
            modelBuilder.Entity<EducationCost>()
                .HasOptional(ec => ec.ClassLevel)
                .WithMany()
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<EducationCost>()
                .HasOptional(ec => ec.EducationYear)
                .WithMany()
                .WillCascadeOnDelete(false);

            // Optional costs and the students registered for them: many-to-many.
            modelBuilder.Entity<EducationCost>()
                .HasMany(ec => ec.OptionalEducationCostChoosers)
                .WithMany(s => s.OptionalEducationCosts)
                .Map(m => m.ToTable("StudentOptionalEducationCosts").MapLeftKey("EducationCostId").MapRightKey("StudentId"));

            // Payment.Student is optional and is the inverse of Student.Payments.
            modelBuilder.Entity<Payment>()
                .HasOptional(p => p.Student)
                .WithMany(s => s.Payments)
                .WillCascadeOnDelete(false);

            // The officer link is the inverse of User.Payments.
            modelBuilder.Entity<Payment>()
                .HasOptional(p => p.PaymentOfficer)
                .WithMany(u => u.Payments)
                .WillCascadeOnDelete(false);

            // A payment's lines go with it (a cancelled payment is deleted).
            modelBuilder.Entity<PaymentDetail>()
                .HasRequired(pd => pd.Payment)
                .WithMany(p => p.PaymentDetails)
                .WillCascadeOnDelete(true);

            // Deleting an education cost does not remove the payment lines that refer to it.
            modelBuilder.Entity<PaymentDetail>()
                .HasOptional(pd => pd.EducationCost)
                .WithMany(ec => ec.PaymentDetails)
                .WillCascadeOnDelete(false);

            // Each of these three optional links gets its own foreign-key column. WithMany()
            // leaves the other side without a collection.
            modelBuilder.Entity<PaymentCancellation>()
                .HasOptional(pc => pc.Student)
                .WithMany()
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<PaymentCancellation>()
                .HasOptional(pc => pc.PaymentOfficer)
                .WithMany()
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<PaymentCancellation>()
                .HasOptional(pc => pc.PaymentCancellationOfficer)
                .WithMany()
                .WillCascadeOnDelete(false);

            // A cancellation's detail lines require their cancellation and are deleted with it.
            modelBuilder.Entity<PaymentCancellationDetail>()
                .HasRequired(pcd => pcd.PaymentCancellation)
                .WithMany(pc => pc.PaymentCancellationDetails)
                .WillCascadeOnDelete(true);
        }
    }
}
