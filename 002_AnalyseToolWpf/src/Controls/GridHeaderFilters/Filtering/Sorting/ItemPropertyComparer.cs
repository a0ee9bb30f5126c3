/*
 * Sorts row objects by the value found at a dot-separated property path, as a non-generic
 * IComparer. Compare resolves the path on both items, compares the two values, and negates the
 * result for descending order. Strings, and pairs where only one side is a string, go through the
 * shared NaturalStringComparer. Values of the same runtime type use IComparable, and anything else
 * falls back to a culture string comparison.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Sorting;

public sealed class ItemPropertyComparer : IComparer
    {
        private readonly string[] _path;
        private readonly bool _descending;
        private readonly NaturalStringComparer _natural;

        public ItemPropertyComparer(string sortMemberPath, bool descending, bool ignoreCase = true)
        {
            // A path such as "Order.Customer.Name" becomes three segments, which GetPathValue
            // walks in order.
            _path          = sortMemberPath.Split('.');
            _descending    = descending;
            _natural       = ignoreCase ? NaturalStringComparer.CurrentCultureIgnoreCase
                                        : NaturalStringComparer.CurrentCultureCaseSensitive;
        }

        public int Compare(object x, object y)
        {
            object valX = GetPathValue(x);
            object valY = GetPathValue(y);
            int cmp = CompareValues(valX, valY);
            // The null ordering is negated as well, so missing values come first ascending and
            // last descending.
            return _descending ? -cmp : cmp;
        }

        #region Intern

        private object GetPathValue(object obj)
        {
            object current = obj;
            for (int i = 0; i < _path.Length; i++)
            {
                // A null along the path yields null instead of throwing.
                if (current == null) return null;

                var pd = TypeDescriptor.GetProperties(current).Find(_path[i], ignoreCase: false);
                // The lookup is case-sensitive, so an unknown segment makes the item sort like a
                // null value.
                if (pd == null) return null;            // Eigenschaft nicht vorhanden
                current = pd.GetValue(current);
            }
            return current;
        }

        private int CompareValues(object a, object b)
        {
            // null- / Referenz-Checks
            if (ReferenceEquals(a, b)) return 0;
            if (a == null)             return -1;
            if (b == null)             return  1;

            // 1) Strings – immer natürlich vergleichen
            if (a is string sa && b is string sb) return _natural.Compare(sa, sb);

            // 2) Typ ist string vs. anderes => Konvertieren und natürlich vergleichen
            if (a is string && !(b is string)) return _natural.Compare(a.ToString(), b.ToString());
            if (b is string && !(a is string)) return _natural.Compare(a.ToString(), b.ToString());

            // 3) IComparable beider Typen => Standard-Vergleich
            if (a is IComparable ca && a.GetType() == b.GetType()) return ca.CompareTo(b);

            // 4) Fallback: lexikografisch nach string
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }
        #endregion
    }
