/*
 * Base for paged search forms: it sets default paging values and turns the form's non-virtual
 * public properties into route values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Routing;

namespace ClassLibrary.Service.Models
{
    public class SearchFormVM
    {
        /// <summary>
        /// The auto-properties are still 0 when this runs, so every new form starts with PageSize
        /// 10 and CurrentPage 1; values assigned afterwards replace them.
        /// </summary>
        public SearchFormVM()
        {
            if (this.PageSize == 0)
                this.PageSize = 10;

            if (this.CurrentPage == 0)
                this.CurrentPage = 1;
        }

        public int PageSize { get; set; }
        public int CurrentPage { get; set; }
        public string ShortOrder { get; set; }

        /// <summary>
        /// Reflects over the runtime type, so subclass properties count too. A property is skipped
        /// when its getter is virtual, when it is named Results, or when its value is null.
        /// Example: an OverdueBillReportSearchFromVM with EducationYearId 3 and no sort gives
        /// PageSize 10, CurrentPage 1 and EducationYearId 3, leaving out Results, the virtual
        /// summary members and the null ShortOrder.
        /// </summary>
        public RouteValueDictionary GetCurrentRoute()
        {
            RouteValueDictionary searchRouteDictionary = new RouteValueDictionary();
            List<string> exceptionColumns = new List<string> { "Results" };

            foreach (var p in this.GetType().GetProperties())
            {
                if (!p.GetMethod.IsVirtual)
                {
                    string propertyName = p.Name;
                    object propertyValue = p.GetValue(this);

                    if (propertyValue != null && !exceptionColumns.Contains(propertyName))
                    {
                        searchRouteDictionary.Add(propertyName, propertyValue);
                    }
                }
            }

            return searchRouteDictionary;
        }
    }
}
