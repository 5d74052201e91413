/*
 * Exercises the education cost service and the optional cost registration service on a FeeDataSet,
 * whose ids for the year, class levels, costs and students the tests use. The Errors and Row calls
 * come from FeeDataSet, which is imported statically. The first test walks a cost from a validated
 * create form through search, edit and deletion. The second checks which edit fields are locked
 * for costs already in use, and that deleting such a cost deactivates it. The third lists optional
 * costs and students by registration status, then swaps two registrations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.EducationCostModule;
using ClassLibrary.Service.EducationCostModule.Models;
using ClassLibrary.Service.EducationCostOptionalRegistrationModule;
using ClassLibrary.Service.EducationCostOptionalRegistrationModule.Models;
using Xunit;
using static ClassLibrary.Service.Tests.FeeDataSet;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// Education costs and the optional cost registration, on the fee data set.
    /// </summary>
    public class EducationCostTests
    {
        /// <summary>
        /// xUnit creates one class instance per test, so each test builds its own fixture.
        /// </summary>
        readonly FeeDataSet data = new FeeDataSet();

        [Fact]
        public void EducationCost_CreateSearchEditAndDeleteUnusedCost()
        {
            // CostStr uses dots as thousands separators: "1.250.000" comes back as 1250000m on the
            // edit form below.
            var create = new EducationCostCreateFormVM { EducationYearId = data.EducationYearId, CostType = CostTypeEnum.PerClassLevel, CostName = "Seragam", CostStr = "1.250.000", ClassLevelId = data.LevelEightId, DueDate = new DateTime(2027, 2, 1) };
            // The create form lists only the fixture's year, named from its months and years.
            Assert.Equal(new[] { "Juli 2026 - Juni 2027" }, create.EducationYears().Select(i => i.Text));
            Assert.Equal(new[] { "VII", "VIII" }, create.ClassLevels().Select(i => i.Text));
            Assert.Empty(Errors(create));
            // With ClassLevelId unset and the cost type left at its default, the form reports a
            // single error on ClassLevelId.
            Assert.Equal(new[] { "ClassLevelId" }, Errors(new EducationCostCreateFormVM { EducationYearId = data.EducationYearId, CostName = "x", CostStr = "1", DueDate = DateTime.Today }));
            // A currency prefix makes the amount text invalid, while every other field still
            // passes.
            Assert.Equal(new[] { "CostStr" }, Errors(new EducationCostCreateFormVM { EducationYearId = data.EducationYearId, CostName = "x", CostStr = "Rp 1.250.000", ClassLevelId = data.LevelEightId, DueDate = DateTime.Today }));
            int id = new EducationCostService().CreateEducationCost(create).EducationCostId;

            // Filtering by the year and Kelas VIII returns the new Seragam and the fixture's Uang
            // Gedung, in that order.
            Assert.Equal(new[] { "Seragam", "Uang Gedung" }, Search(new EducationCostSearchFormVM { EducationYearId = data.EducationYearId, ClassLevelId = data.LevelEightId }));
            Assert.Equal(new[] { "Study Tour" }, Search(new EducationCostSearchFormVM { CostType = CostTypeEnum.OptionalCost }));
            // The name filter matches part of a name: "SPP" finds "SPP Januari".
            Assert.Equal(new[] { "SPP Januari" }, Search(new EducationCostSearchFormVM { CostName = "SPP" }));

            var edit = new EducationCostService().LoadEditForm(id);
            Assert.Equal(1250000m, edit.Cost);
            edit.CostName += " Olahraga";
            // Type and level can be changed here because nothing uses the new cost yet; the next
            // test shows these fields locked on used costs.
            edit.CostType = CostTypeEnum.OptionalCost;
            edit.ClassLevelId = data.LevelSevenId;
            Assert.Empty(Errors(edit));
            new EducationCostService().EditSave(edit);
            var saved = new EducationCostService().GetEducationCost(new EducationCostSearchFormVM { CostName = "Seragam" }).Results.Single();
            // The cost reads 1250000, confirming that "1.250.000" was parsed as one amount and not
            // as a decimal.
            Assert.Equal("Seragam Olahraga 1250000 OptionalCost VII", Row(saved.CostName, saved.Cost, saved.CostType, saved.ClassLevel.Name));

            var unused = new EducationCostService().LoadEditForm(id);
            // Nothing refers to the cost, so DeleteEducationCost removes it, and the name search
            // afterwards finds nothing.
            Assert.True(unused.IsDeletable());
            new EducationCostService().DeleteEducationCost(unused);
            Assert.Empty(Search(new EducationCostSearchFormVM { CostName = "Seragam" }));
        }

        [Fact]
        public void EditValidate_LocksPaidOrChosenCost_AndPaidCostIsDeactivated()
        {
            var tuition = new EducationCostService().LoadEditForm(data.TuitionId);
            tuition.CostType = CostTypeEnum.OptionalCost;
            tuition.ClassLevelId = data.LevelEightId;
            // The tuition cost is in use, so changing its type and level gives one error for each,
            // in this order.
            Assert.Equal(new[] { "CostType", "ClassLevelId" }, Errors(tuition));
            tuition.CostStr = "tiga ratus ribu";
            // An unreadable amount adds its own error, ahead of the two locked fields.
            Assert.Equal(new[] { "CostStr", "CostType", "ClassLevelId" }, Errors(tuition));

            var tour = new EducationCostService().LoadEditForm(data.StudyTourId);
            tour.CostType = CostTypeEnum.PerClassLevel;
            // The study tour has a registration, so switching it away from an optional cost is
            // refused with the registration message.
            Assert.Contains(tour.Validate(new ValidationContext(tour)), r => r.ErrorMessage.Contains("ter registrasi pada biaya pilihan"));

            var entrance = new EducationCostService().LoadEditForm(data.EntranceFeeId);
            // The entrance fee is not deletable. DeleteEducationCost then leaves the row inactive
            // instead of removing it, which is why the search below still finds it.
            Assert.False(entrance.IsDeletable());
            new EducationCostService().DeleteEducationCost(entrance);
            Assert.False(new EducationCostService().GetEducationCost(new EducationCostSearchFormVM { CostName = "Gedung" }).Results.Single().IsActive);
        }

        [Fact]
        public void OptionalRegistration_ListsOptionalCosts_AndStatusFollowsIt()
        {
            var form = new EducationCostOptionalRegistrationSearchFormVM { EducationYearId = data.EducationYearId };
            // The study tour is the only optional cost in the fixture's year.
            Assert.Equal(data.StudyTourId, new EducationCostOptionalRegistrationService().GetEducationCost(form).Results.Single().EducationCostId);
            // A null status lists every student of the cost, each followed by their status name.
            Assert.Equal(new[] { "Ani Teregistrasi", "Budi Belum Teregistrasi" }, Students(null));
            Assert.Equal(new[] { "Budi Belum Teregistrasi" }, Students(EducationCostOptionalStatusEnum.NotRegistered));

            foreach (var change in new[] { Tuple.Create(data.BudiId, EducationCostOptionalStatusEnum.NotRegistered), Tuple.Create(data.AniId, EducationCostOptionalStatusEnum.Registered) })
            {
                // The same registration call both registers and unregisters, depending on the
                // status set in each form.
                new EducationCostOptionalRegistrationService().registration(new EducationCostOptionalRegisterUnRegisterFormVM { StudentId = change.Item1, EducationCostId = data.StudyTourId, EducationCostOptionalStatus = change.Item2 });
            }
            // After the swap, Budi is the only student shown as registered.
            Assert.Equal(new[] { "Budi Teregistrasi" }, Students(EducationCostOptionalStatusEnum.Registered));
        }

        List<string> Students(EducationCostOptionalStatusEnum? status)
        {
            var form = new EducationCostOptionalSearchStudentFormVM { EducationCostId = data.StudyTourId, EducationCostOptionalStatus = status };
            // Each row becomes the student's name followed by the status name, for example "Budi
            // Teregistrasi".
            return new EducationCostOptionalRegistrationService().LoadSearchStudentForm(form).Results.Select(r => r.Student.Name + " " + r.EducationCostOptionalStatusName).ToList();
        }

        static List<string> Search(EducationCostSearchFormVM form)
        {
            // Only cost names are kept, in the order the search returns them.
            return new EducationCostService().GetEducationCost(form).Results.Select(r => r.CostName).ToList();
        }
    }
}
