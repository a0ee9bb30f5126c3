/*
 * Compares strings so that runs of digits order by numeric value, so "file2" sorts before
 * "file10". Both strings are walked in step. Each digit run is compared as a whole number with its
 * leading zeros stripped. Other characters are compared one at a time through the culture's
 * CompareInfo, optionally ignoring case. The object overload compares the ToString text, which
 * lets the comparer serve as a non-generic IComparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Sorting;

public sealed class NaturalStringComparer : IComparer<string>, IComparer
    {
        private readonly CompareInfo _cmp;
        private readonly CompareOptions _opt;

        /// <summary>
        /// These instances capture CultureInfo.CurrentCulture once, at type initialization, so a
        /// later culture change does not affect them.
        /// </summary>
        public static readonly NaturalStringComparer CurrentCultureIgnoreCase =
            new(CultureInfo.CurrentCulture, ignoreCase: true);
        public static readonly NaturalStringComparer CurrentCultureCaseSensitive =
            new(CultureInfo.CurrentCulture, ignoreCase: false);

        public NaturalStringComparer(CultureInfo culture, bool ignoreCase)
        {
            _cmp = culture.CompareInfo;
            _opt = ignoreCase ? CompareOptions.IgnoreCase : CompareOptions.None;
        }

        public int Compare(object? x, object? y) =>
            Compare(x?.ToString(), y?.ToString());

        public int Compare(string? a, string? b)
        {
            if (ReferenceEquals(a, b)) return 0;
            if (a is null)             return -1;
            if (b is null)             return  1;

            // The indices advance separately because digit runs of different raw length, such as
            // "007" and "7", are consumed at different rates.
            int i = 0, j = 0;
            for (; i < a.Length && j < b.Length;)
            {
                bool aIsDigit = char.IsDigit(a[i]);
                bool bIsDigit = char.IsDigit(b[j]);

                if (aIsDigit && bIsDigit)          // vollständige Zahl vergleichen
                {
                    int startA = i, startB = j;
                    while (i < a.Length && char.IsDigit(a[i])) i++;
                    while (j < b.Length && char.IsDigit(b[j])) j++;

                    // Führende Nullen ignorieren  → 0001 == 1
                    int ni = startA; while (ni < i && a[ni] == '0') ni++;
                    // An all-zero run like "000" ends with a significant length of 0 and therefore
                    // equals "0".
                    int nj = startB; while (nj < j && b[nj] == '0') nj++;

                    int lenA = i - ni, lenB = j - nj;
                    // More significant digits means a larger number, so "45" and "123" compare by
                    // length (2 < 3) without parsing. This also means very long runs cannot
                    // overflow.
                    if (lenA != lenB) return lenA.CompareTo(lenB); // kürzere kleiner

                    // gleich lange Zahl → ziffernweise vergleichen
                    for (int k = 0; k < lenA; k++)
                    {
                        char ca = a[ni + k], cb = b[nj + k];
                        // Runs of equal length decide at the first differing digit, so "452" is
                        // less than "459".
                        if (ca != cb) return ca.CompareTo(cb);
                    }

                    // Sonderfall: gleicher Wert, aber verschiedene Länge mit führenden Nullen
                    int zeroCntA = ni - startA, zeroCntB = nj - startB;
                    // This breaks the tie between equal values: "7" (no zeros) sorts before "007"
                    // (two zeros). Equal zero counts continue past the run.
                    if (zeroCntA != zeroCntB) return zeroCntA.CompareTo(zeroCntB);
                }
                else if (aIsDigit != bIsDigit) return aIsDigit ? -1 : 1; // Ziffern vor Text

                else // beide Zeichen nicht-Ziffern
                {
                    // Each call compares exactly one character from each side, so culture rules
                    // apply per character and never to multi-character sequences.
                    int diff = _cmp.Compare(a, i, 1, b, j, 1, _opt);
                    if (diff != 0) return diff;
                    i++; j++;
                }
            }
            // When one string runs out first, the shorter remainder is smaller, so "abc" sorts
            // before "abc1".
            return (a.Length - i).CompareTo(b.Length - j);  // kürzerer String kleiner
        }
    }
