// Stands in for DevExpress.Utils.Extensions (DevExpress utility library): only the ForEach
// extension the web service calls on IEnumerable<XElement>.
using System;
using System.Collections.Generic;

namespace DevExpress.Utils.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source) action(item);
        }
    }
}
