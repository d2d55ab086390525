/*
 * Index searches over strings: each method scans for the first or last character that is, or is
 * not, in a given character set and returns its index, or null when nothing matches. Null
 * arguments throw ArgumentNullException, and an empty source returns null before the set is looked
 * at.
 */
using System;
namespace BravaTro.Utils.Calculation
{
    public static class StringExtensions
    {
        public static int? FindFirstOf(this String source, string chars, int from = 0)
        {
            if (null == source) throw new ArgumentNullException("source");
            if (null == chars) throw new ArgumentNullException("chars");

            if (source.Length == 0) return null;
            // An empty set matches at once and returns 0, whatever from is.
            if (chars.Length == 0) return 0;

            // from is not range-checked: a negative value makes source[i] throw, and a value at or
            // past the end returns null.
            for (int i = from; i < source.Length; ++i)
            {
                // FindFirstOf("a,b;c", ",;") returns 1, and with from 2 it returns 3.
                if (chars.IndexOf(source[i]) != -1)
                {
                    return i;
                }
            }
            return null;
        }

        public static int? FindFirstNotOf(this string source, string chars, int from = 0)
        {
            if (null == source) throw new ArgumentNullException("source");
            if (null == chars) throw new ArgumentNullException("chars");

            if (source.Length == 0) return null;
            // Same empty-set shortcut as FindFirstOf, returning 0 and ignoring from.
            if (chars.Length == 0) return 0;

            for (int i = from; i < source.Length; ++i)
            {
                if (chars.IndexOf(source[i]) == -1)
                {
                    return i;
                }
            }
            return null;
        }

        public static int? FindLastOf(this string source, string chars)
        {
            if (null == source) throw new ArgumentNullException("source");
            if (null == chars) throw new ArgumentNullException("chars");

            if (source.Length == 0) return null;
            // With no characters to look for, the last index is returned, so "abc" gives 2.
            if (chars.Length == 0) return source.Length - 1;

            // Scans backward from the end, so FindLastOf("a/b/c", "/") returns 3.
            for (int i = source.Length - 1; i >= 0; --i)
            {
                if (chars.IndexOf(source[i]) != -1)
                {
                    return i;
                }
            }
            return null;
        }

        public static int? FindLastNotOf(this string source, string chars)
        {
            if (null == source) throw new ArgumentNullException("source");
            if (null == chars) throw new ArgumentNullException("chars");

            if (source.Length == 0) return null;
            // FindLastNotOf("path//", "/") returns 3, the index of 'h', which gives the length to
            // keep when trimming trailing separators.
            if (chars.Length == 0) return source.Length - 1;

            for (int i = source.Length - 1; i >= 0; --i)
            {
                if (chars.IndexOf(source[i]) == -1)
                {
                    return i;
                }
            }
            return null;
        }
    }
}
