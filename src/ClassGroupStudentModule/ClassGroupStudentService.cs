/*
 * Implements the class-group enrollment workflow on one DatabaseContext field that every method
 * uses. It provides paged searches for class groups (with per-group enrollment counts) and for
 * students, and it adds a student to a group, removes one, lists a student's enrollments and moves
 * a student to another group. Each enrollment carries an effective start and end month/year.
 * Adding fills that range with the whole education year, while removal and class changes rewrite
 * the end of neighbouring ranges. Search methods return the view model they receive with Results
 * filled, and mutating methods return a message string after saving through the shared context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClassLibrary.Entities.Models;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Service.ClassGroupStudentModule.Models;
using PagedList;

namespace ClassLibrary.Service.ClassGroupStudentModule
{
    public class ClassGroupStudentService
    {
        /// <summary>
        /// One context lives as long as the service instance, so entities loaded by one call stay
        /// tracked and are persisted by any later SaveChanges on the same instance.
        /// </summary>
        DatabaseContext db = new DatabaseContext();

        /// <summary>
        /// Adds a filter only for each criterion that is set, so an empty form lists every class
        /// group; the name criterion is a substring match.
        /// </summary>
        public ClassGroupStudentSearchFormVM GetClassGroupStudent(ClassGroupStudentSearchFormVM model)
        {
            var queryData = (from cg in db.ClassGroups select cg).AsQueryable();
            if (!String.IsNullOrEmpty(model.ClassGroupName))
            {
                queryData = queryData.Where(cg => cg.ClassGroupName.Contains(model.ClassGroupName));
            }
            if (model.EducationYearId != null)
            {
                queryData = queryData.Where(cg => cg.EducationYear.EducationYearId == model.EducationYearId);
            }
            if (model.ClassLevelId != null)
            {
                queryData = queryData.Where(cg => cg.ClassLevel.ClassLevelId == model.ClassLevelId);
            }
            // StudentCount is a per-group subquery run inside the same database query. Ordering by
            // name before paging fixes page contents, e.g. CurrentPage 2 with PageSize 10 yields
            // groups 11 to 20 in name order.
            var queryResult = queryData.Select(cg => new ClassGroupStudentSearchDataVM
            {
                ClassGroupId = cg.ClassGroupId,
                ClassGroupName = cg.ClassGroupName,
                ClassLevel = cg.ClassLevel,
                EducationYear = cg.EducationYear,
                StudentCount = db.Enrollments.Where(e => (e.ClassGroup == cg)).Count()
            })
            .OrderBy(r => r.ClassGroupName)
            .ToPagedList<ClassGroupStudentSearchDataVM>(model.CurrentPage, model.PageSize);
            model.Results = queryResult;
            return model;
        }
        /// <summary>
        /// Filters students by substring on name, identification number and national identification
        /// number, combining whichever are supplied with AND.
        /// </summary>
        public ClassGroupStudentManageStudentSearchFormVM GetManageStudentSearchStudent(ClassGroupStudentManageStudentSearchFormVM model)
        {
            var queryData = (from s in db.Students select s).AsQueryable();
            if (!String.IsNullOrEmpty(model.Name))
            {
                queryData = queryData.Where(s => s.Name.Contains(model.Name));
            }
            if (!String.IsNullOrEmpty(model.IdentificationNumber))
            {
                queryData = queryData.Where(s => s.IdentificationNumber.Contains(model.IdentificationNumber));
            }
            if (!String.IsNullOrEmpty(model.NationalIdentificationNumber))
            {
                queryData = queryData.Where(s => s.NationalIdentificationNumber.Contains(model.NationalIdentificationNumber));
            }
            // When none of the three criteria is given, the query becomes an empty in-memory
            // sequence, so a blank form returns an empty page instead of every student.
            if (String.IsNullOrEmpty(model.Name) && 
                String.IsNullOrEmpty(model.IdentificationNumber) && 
                String.IsNullOrEmpty(model.NationalIdentificationNumber))
            {
                queryData = new List<Student>().AsQueryable();
            }
            var queryResult = queryData.Select(s => new ClassGroupStudentManageStudentSearchDataVM
            {
                StudentId = s.StudentId,
                BiologicalMotherName = s.BiologicalMotherName,
                Gender = s.Gender,
                IdentificationNumber = s.IdentificationNumber,
                NationalIdentificationNumber = s.NationalIdentificationNumber,
                Name = s.Name
            })
            .OrderBy(r => r.Name)
            .ToPagedList<ClassGroupStudentManageStudentSearchDataVM>(model.CurrentPage, model.PageSize);
            model.Results = queryResult;
            return model;
        }

        /// <summary>
        /// Enrolls a student in a group for the group's whole education year and reports each
        /// outcome as a message instead of throwing.
        /// </summary>
        public string AddStudentToClassGroup(int ClassGroupId, int StudentId)
        {
            Student student = db.Students.Where(s => s.StudentId == StudentId).FirstOrDefault();
            ClassGroup classGroup = db.ClassGroups.Where(cg => cg.ClassGroupId == ClassGroupId).FirstOrDefault();
            // A duplicate enrollment in the same group is rejected before any other check.
            if (db.Enrollments.Where(e => e.ClassGroup.ClassGroupId == ClassGroupId && 
                e.Student.StudentId == StudentId).ToList().Count() > 0)
            {
                return "Siswa sudah ada di kelas ini.";
            }
            // A second enrollment in another group of the same education year blocks the add, and
            // the message names that group's level and name and points to the class-change flow.
            var enroll = db.Enrollments.Where(e =>
                e.Student.StudentId == student.StudentId &&
                e.ClassGroup.EducationYear.EducationYearId == classGroup.EducationYear.EducationYearId
            ).FirstOrDefault();
            if (enroll == null)
            {
                // The effective range copies the education year's bounds, e.g. a year running from
                // month 7 of one year to month 6 of the next gives exactly those four values.
                db.Enrollments.Add(new Enrollment
                {
                    ClassGroup = classGroup,
                    Student = student,
                    EffectiveMonthFrom = classGroup.EducationYear.MonthFrom,
                    EffectiveMonthTo = classGroup.EducationYear.MonthTo,
                    EffectiveYearFrom = classGroup.EducationYear.YearFrom,
                    EffectiveYearTo = classGroup.EducationYear.YearTo
                });
                db.SaveChanges();
                return "Siswa berhasil ditambahkan ke kelas ini.";
            }
            else
            {
                return "Gagal menambahkan. Siswa sudah berada di kelas " + 
                    enroll.ClassGroup.ClassLevel.Name + " | " + enroll.ClassGroup.ClassGroupName + 
                    " pada tahun ajaran ini, silahkan gunakan fasilitas pindah kelas.";
            }
        }
        /// <summary>
        /// Deletes one enrollment only after checking that the student is in the group and that
        /// removal leaves no payments for the group's class level without an enrollment at that
        /// level.
        /// </summary>
        public string RemoveStudentFromClassGroup(int ClassGroupId, int StudentId)
        {
            Student student = db.Students.Where(s => s.StudentId == StudentId).FirstOrDefault();
            ClassGroup classGroup = db.ClassGroups.Where(cg => cg.ClassGroupId == ClassGroupId).FirstOrDefault();
            Enrollment enrollment = db.Enrollments.Where(e => e.ClassGroup.ClassGroupId == ClassGroupId && e.Student.StudentId == StudentId).FirstOrDefault();
            // A repeated request finds the student already out of this class.
            if (enrollment == null)
            {
                return "Siswa tidak berada di kelas ini";
            }
            // Counts this student's payment details for the class level.
            var PaymentInClassLevel = db.PaymentDetails
                .Where(pd => pd.EducationCost.ClassLevel.ClassLevelId == enrollment.ClassGroup.ClassLevel.ClassLevelId && pd.Payment.Student.StudentId == StudentId).ToList();
            var EnrollmentInClassLevel = db.Enrollments.Where(e => e.Student.StudentId == StudentId && e.ClassGroup.ClassLevel.ClassLevelId == classGroup.ClassLevel.ClassLevelId).ToList();
            // Blocks removal only when payment details exist for this level and this is the
            // student's sole enrollment at it; with two enrollments at the level, e.g. after a
            // class change, removal continues.
            if (PaymentInClassLevel.Count() > 0 && EnrollmentInClassLevel.Count() == 1)
            {
                return "Tidak bisa mengeluarkan siswa " + student.Name + " (" + student.IdentificationNumber + ") " + 
                    "dari kelas ini, " + 
                    "karena terdapat data pembayaran siswa pada tingkat kelas " + 
                    classGroup.ClassLevel.Name;
            }
            // Only an enrollment flagged IsRemoveable is deleted here; otherwise control falls
            // through to the message that names another enrollment.
            if (enrollment.IsRemoveable)
            {
                // Loads the student's other enrollments in the same education year before the
                // delete, because one of them may need its end extended.
                var enrollmentList = db.Enrollments
                    .Where(e => 
                        e.Student.StudentId == StudentId && 
                        e.ClassGroup.ClassGroupId != ClassGroupId &&
                        e.ClassGroup.EducationYear.EducationYearId == classGroup.EducationYear.EducationYearId
                    ).ToList();
                var monthYearList = classGroup.EducationYear.MonthYears;
                // Remove only marks the entity; the delete and any extension below are written
                // together by the single SaveChanges.
                db.Enrollments.Remove(enrollment);
                if (enrollmentList.Count() > 0)
                {
                    // Cari enrollment terakhir di bulan terakhir sebelum dikeluarkan
                    var currentMonthYear = monthYearList.Where(m => 
                        m.Month == enrollment.EffectiveMonthFrom &&
                        m.Year == enrollment.EffectiveYearFrom
                    ).FirstOrDefault();
                    // Takes the month whose MonthYearId is one lower than the removed enrollment's
                    // start, which assumes consecutive months have consecutive ids. If the removed
                    // enrollment starts at id 15, the enrollment sought must end at the month with
                    // id 14.
                    var prevMonthYear = monthYearList.Where(m =>
                        m.MonthYearId == (currentMonthYear.MonthYearId - 1)
                    ).FirstOrDefault();
                    var PrevEnrollment = enrollmentList.Where(e =>
                        e.EffectiveYearTo == prevMonthYear.Year &&
                        e.EffectiveMonthTo == prevMonthYear.Month &&
                        e.Student.StudentId == StudentId &&
                        e.ClassGroup.EducationYear.EducationYearId == classGroup.EducationYear.EducationYearId
                    ).FirstOrDefault();
                    // The enrollment that ended just before the removed one is stretched to the
                    // education year's end, so it covers the months the removed enrollment held.
                    if (PrevEnrollment != null)
                    {
                        PrevEnrollment.EffectiveMonthTo = classGroup.EducationYear.MonthTo;
                        PrevEnrollment.EffectiveYearTo = classGroup.EducationYear.YearTo;
                        // Marking the entry Modified makes SaveChanges write its columns as an
                        // update.
                        db.Entry(PrevEnrollment).State = System.Data.Entity.EntityState.Modified;
                    }
                }
                db.SaveChanges();
                return "Sukses mengeluarkan siswa " + student.Name + " (" + student.IdentificationNumber + ") dari kelas ini";
            }
            // Reached when this enrollment is not removable. ToList loads the student's
            // enrollments for the year so IsRemoveable is filtered in memory, and the first
            // removable one is named as the class to leave first.
            var enroll = db.Enrollments
                .Where(e => e.Student.StudentId == StudentId && e.ClassGroup.EducationYear.EducationYearId == classGroup.EducationYear.EducationYearId)
                .ToList().Where(e=>e.IsRemoveable).FirstOrDefault();
            return "Tidak bisa mengeluarkan siswa dari kelas ini, silahkan keluarkan dari kelas " + enroll.ClassGroup.ClassGroupName + " terlebih dahulu";
        }

        /// <summary>
        /// An EducationYearId of 0 or less returns enrollments from every year; a positive value
        /// keeps only that year.
        /// </summary>
        public EnrollmentStudentVM GetEnrollments(int StudentId, int EducationYearId=0)
        {
            EnrollmentStudentVM model = new EnrollmentStudentVM();
            var enrollments = db.Enrollments.Where(e => e.Student.StudentId == StudentId);
            if(EducationYearId>0)
            {
                enrollments = enrollments.Where(e => e.ClassGroup.EducationYear.EducationYearId == EducationYearId);
            }
            // Sorts in memory after loading: by year name, then level order, then start year and
            // month, so each year's enrollments read in time order.
            model.Enrollments = enrollments.ToList()
                .OrderBy(e => e.ClassGroup.EducationYear.EducationYearName)
                .ThenBy(e => e.ClassGroup.ClassLevel.ClassLevelOrder)
                .ThenBy(e => e.EffectiveYearFrom)
                .ThenBy(e => e.EffectiveMonthFrom)
                .ToList();
            // The student is looked up separately and is null when no student has that id.
            model.Student = db.Students.Where(s => s.StudentId == StudentId).FirstOrDefault();
            return model;
        }

        /// <summary>
        /// Prepares the change-class form from an existing enrollment by converting its effective
        /// start and end month/year back into MonthYear ids for the form.
        /// </summary>
        public ChangeClassFormVM LoadChangeClassForm(int StudentId, int EnrollmentId)
        {
            var enrollment = db.Enrollments.Where(e => e.EnrollmentId == EnrollmentId).FirstOrDefault();
            var fromClassGroup = db.ClassGroups.Where(cg => cg.ClassGroupId == enrollment.ClassGroup.ClassGroupId).FirstOrDefault();
            ChangeClassFormVM model = new ChangeClassFormVM
            {
                StudentId = StudentId,
                EnrollmentId = EnrollmentId,
                EducationYearId = fromClassGroup.EducationYear.EducationYearId,
                FromClassGroupId = fromClassGroup.ClassGroupId,
                ClassLevelId = fromClassGroup.ClassLevel.ClassLevelId
            };
            // Finds the MonthYear entries of the education year that match the enrollment's start
            // and end month and year.
            var monthYearFrom = model.EducationYear.MonthYears.Where(m =>
                m.Month == enrollment.EffectiveMonthFrom &&
                m.Year == enrollment.EffectiveYearFrom
            ).FirstOrDefault();
            var monthYearTo = model.EducationYear.MonthYears.Where(m =>
                m.Month == enrollment.EffectiveMonthTo &&
                m.Year == enrollment.EffectiveYearTo
            ).FirstOrDefault();
            model.FromClassGroupMonthYearIdFromId = monthYearFrom.MonthYearId;
            model.FromClassGroupMonthYearIdToId = monthYearTo.MonthYearId;
            return model;
        }
        /// <summary>
        /// Adds an enrollment in the target group for the chosen months and moves the existing
        /// enrollment's end to the chosen month, saving both in one SaveChanges.
        /// </summary>
        public string ChangeClass(ChangeClassFormVM model)
        {
            var student = db.Students.Where(s => s.StudentId == model.StudentId).FirstOrDefault();
            var enroll = db.Enrollments.Where(e => e.EnrollmentId == model.EnrollmentId).FirstOrDefault();
            var toClassGroup = db.ClassGroups.Where(cg => cg.ClassGroupId == model.ToClassGroupId).FirstOrDefault();
            // As when adding, an existing enrollment of this student in the target group stops the
            // change before anything is written.
            if (db.Enrollments.Where(e => e.ClassGroup.ClassGroupId == model.ToClassGroupId && e.Student.StudentId == model.StudentId).ToList().Count() > 0)
            {
                return "Siswa sudah ada di kelas ini.";
            }
            db.Enrollments.Add(new Enrollment
            {
                ClassGroup = toClassGroup,
                Student = student,
                EffectiveMonthFrom = model.ToClassGroupMonthYearIdFrom.Month,
                EffectiveMonthTo = model.ToClassGroupMonthYearIdTo.Month,
                EffectiveYearFrom = model.ToClassGroupMonthYearIdFrom.Year,
                EffectiveYearTo = model.ToClassGroupMonthYearIdTo.Year
            });
            // For example, if the old enrollment ran to month 6 and the form sets its end to month
            // 2 and the target's start to month 3, the year is split between the two groups.
            enroll.EffectiveYearTo = model.FromClassGroupMonthYearIdTo.Year;
            enroll.EffectiveMonthTo = model.FromClassGroupMonthYearIdTo.Month;
            db.Entry(enroll).State = System.Data.Entity.EntityState.Modified;
            db.SaveChanges();
            return "Siswa berhasil ditambahkan ke kelas ini.";
        }
    }
}
