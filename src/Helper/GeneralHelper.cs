using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.UI;
using ClassLibrary.Entities.Models;
using PagedList;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Net.Mail;

namespace ClassLibrary.Service.Helper
{
    public static class GeneralHelper
    {
        /// <summary>
        /// Method to combine asp.net routing dictionary
        /// akan mereplace jika memiliki kunci yang sama
        /// </summary>
        /// <param name="route1">route 1</param>
        /// <param name="route2">route 2</param>
        /// <returns>combined route</returns>
        public static RouteValueDictionary CombineRoute(RouteValueDictionary route1, RouteValueDictionary route2)
        {
            // Changes route1 in place and returns the same instance; route2 is only read. Passing
            // null for either argument throws.
            foreach (var item in route2)
            {
                // On a shared key route2 wins: {page=1, sort=name} merged with {page=3} gives
                // {page=3, sort=name}.
                if (route1.Where(r => r.Key == item.Key).Select(r => r.Key).Count() > 0)
                {
                    // Removed first because Add throws on a key that is already present.
                    route1.Remove(item.Key);
                }
                route1.Add(item.Key, item.Value);
            }

            return route1;
        }

        /// <summary>
        /// Get Display Name
        /// </summary>
        /// <param name="type">Model Type</param>
        /// <param name="propertyName">Property Name</param>
        /// <returns>display name</returns>
        public static string DisplayName(Type type, string propertyName)
        {
            // Falls back to the property name itself, so a missing property or label still gives
            // usable text.
            var property = type.GetProperty(propertyName);
            if (property == null)
                return propertyName;

            // Inherited Display attributes count too; the first one found is used.
            var displayAttribute = property.GetCustomAttributes(typeof(DisplayAttribute), true).FirstOrDefault() as DisplayAttribute;
            if (displayAttribute == null)
                return propertyName;

            // Example: (typeof(InstitutionEditFormVM), "PostalCode") gives "Kode Pos". A Display
            // attribute with no Name set gives null.
            return displayAttribute.Name;
        }
    }
}
