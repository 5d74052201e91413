using System.Linq;
using System.Web.Routing;
using ClassLibrary.Service.ActivationModule.Models;
using ClassLibrary.Service.Helper;
using ClassLibrary.Service.InstitutionModule.Models;
using ClassLibrary.Service.MenuModule;
using ClassLibrary.Service.MenuModule.Models;
using ClassLibrary.Service.OverdueBillReportModule.Models;
using Xunit;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// The jobs that need no database: the menu, the route and display helpers, and the cipher.
    /// </summary>
    public class GeneralTests
    {
        [Fact]
        public void SearchMenu_FiltersByNameIgnoringCase_AndEmptyNameListsAll()
        {
            var service = new MenuService();

            var found = service.SearchMenu(new MenuSearchFormVM { MenuName = "PEMBAYARAN" }).MenuSearchDataVMs;
            Assert.NotEmpty(found);
            Assert.All(found, m => Assert.Contains("pembayaran", m.MenuName.ToLower()));
            Assert.Equal(found.OrderBy(m => m.Order).Select(m => m.MenuName), found.Select(m => m.MenuName));

            var all = service.SearchMenu(new MenuSearchFormVM { MenuName = "" }).MenuSearchDataVMs;
            Assert.Equal(service.GetAllMenu().Count, all.Count);
            Assert.True(all.Count > found.Count);
        }

        [Fact]
        public void CombineRoute_SecondRouteWinsOnSharedKey()
        {
            var combined = GeneralHelper.CombineRoute(
                new RouteValueDictionary { { "page", 1 }, { "sort", "name" } },
                new RouteValueDictionary { { "page", 3 } });

            Assert.Equal(3, combined["page"]);
            Assert.Equal("name", combined["sort"]);
        }

        [Fact]
        public void DisplayName_UsesDisplayAttribute_ElseThePropertyName()
        {
            Assert.Equal("Kode Pos", GeneralHelper.DisplayName(typeof(InstitutionEditFormVM), "PostalCode"));
            Assert.Equal("NoSuchProperty", GeneralHelper.DisplayName(typeof(InstitutionEditFormVM), "NoSuchProperty"));
        }

        [Fact]
        public void GetCurrentRoute_LeavesOutVirtualAndNullProperties()
        {
            var form = new OverdueBillReportSearchFromVM { EducationYearId = 7, EducationYearName = "x", CurrentPage = 2 };

            var route = form.GetCurrentRoute();

            Assert.Equal(7, route["EducationYearId"]);
            Assert.Equal(2, route["CurrentPage"]);
            Assert.False(route.ContainsKey("EducationYearName"));
            Assert.False(route.ContainsKey("Results"));
            Assert.False(route.ContainsKey("ShortOrder"));
        }

        [Fact]
        public void Cipher_RoundTrips_AndNullGivesNull()
        {
            var encrypted = Cipher.Encrypt("server=127.0.0.1;password=rahasia");

            Assert.NotEqual("server=127.0.0.1;password=rahasia", encrypted);
            Assert.Equal("server=127.0.0.1;password=rahasia", Cipher.Decrypt(encrypted));
            Assert.Null(Cipher.Encrypt(null));
            Assert.Null(Cipher.Decrypt(null));
        }
    }
}
