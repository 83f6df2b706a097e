/*
 * Builds a text report of an object's public and non-public instance properties through
 * reflection, one "name : value" line each. Only properties of type int, string, bool, DateTime,
 * double, decimal, List<string> or string[] whose value is not null are included. A null instance
 * gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace dordanix.Tools {
    public static class MyExtensions {
        public static string ReportAllProperties<T>(this T instance) where T : class {
            if (instance == null) {
                return string.Empty;
            }

            // Values of these two collection types are joined with ", " instead of being printed
            // with ToString.
            Type arrayTypeList = typeof(List<string>);
            Type arrayTypeArray = typeof(string[]);
            var arrayTypes = new Type[] { arrayTypeList, arrayTypeArray };

            var handledTypes = new Type[]
            {
                typeof(int),
                typeof(string),
                typeof(bool),
                typeof(DateTime),
                typeof(double),
                typeof(decimal),
                arrayTypeList,
                arrayTypeArray
            };

            // Each property value is read twice, once by this filter and once when printing, so
            // each getter runs twice.
            var properties = instance.GetType()
                .GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(prop => handledTypes.Contains(prop.PropertyType))
                .Where(prop => prop.GetValue(instance, null) != null)
                .ToList();

            // The names are padded to the longest one: 8 characters gives "{0,-8} : {1}". With no
            // qualifying property the report is empty.
            var format = string.Format("{{0,-{0}}} : {{1}}", properties.Select(prp => prp.Name.Length).DefaultIfEmpty().Max());

            return string.Join(Environment.NewLine,
                properties.Select(prop =>
                    string.Format(format,
                        prop.Name,
                        arrayTypes.Contains(prop.PropertyType)
                            ? string.Join(", ", (IEnumerable<string>) prop.GetValue(instance, null))
                            : prop.GetValue(instance, null))));
        }
    }
}
