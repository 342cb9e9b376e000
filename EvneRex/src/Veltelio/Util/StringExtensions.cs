/*
 * String helpers for case-insensitive ordinal searching and slicing, splitting that keeps
 * double-quoted groups whole, version comparison, lenient parsing into numbers, GUIDs, booleans
 * and dates, and number formatting through the shared Translation culture. Most parsing helpers
 * return null or a default on bad input, while ToGuid, ReplaceQuotedWord, VersionComparer and
 * GetDigits can throw. The Ord* slicing methods build on OrdIndexOf and OrdLastIndexOf and return
 * string.Empty when the needle is absent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace Veltelio.Util
{
    public static class StringExtensions
    {
        /// <summary>
        /// Separators within the part of a version before the first '-'.
        /// </summary>
        private static readonly char[] Splits = {'.', '-'};
        /// <summary>
        /// Uppercase only, so callers uppercase the input first when lowercase hex should count.
        /// </summary>
        private static readonly char[] HexDigits = {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
        private static readonly char[] AlNum = {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'};

        public static T ToJson<T>(this string o) => JsonConvert.DeserializeObject<T>(o);

        public static Guid ToGuid(this string str) => Guid.TryParse(str, out var guid) ? guid : throw new FormatException("Invalid GUID");
        /// <summary>
        /// Splitting on '"' leaves the text outside quotes at even indexes, which is split on
        /// spaces, and the quoted text at odd indexes, which stays whole; a "b c" d gives a, b c
        /// and d. Quote characters are dropped, and an unclosed quote runs to the end.
        /// </summary>
        public static string[] Tokenize(this string str) => str.Split('"').Select((element, index) => index%2 == 0 ? element.SplitNoEmpty(' ') : new []{ element }).SelectMany(element => element).Select(v => v.Trim()).Where(v => v.Length > 0).ToArray();

        public static string NullIfWhiteSpace(this string str) => string.IsNullOrWhiteSpace(str) ? null : str;

        /// <summary>
        /// Replaces the zero-based word'th space-separated word, where a double-quoted group counts
        /// as one word, and requotes the replacement when it contains a space. For a "b c" d with
        /// word 1 and replacement x y, the word starts at the opening quote, the scan jumps to the
        /// closing quote and stops at the next space, giving a "x y" d.
        /// </summary>
        public static string ReplaceQuotedWord(this string str, int word, string replacement)
        {
            // Negative positions and positions past the last word both end in
            // IndexOutOfRangeException.
            if (word < 0)
                throw new IndexOutOfRangeException();

            int? startIndex = null;
            int? endIndex = null;

            // Find start and end index
            var cs = str.ToCharArray();
            // A word starts at a non-space character at the string start or after a space, and
            // word counts down at each start until the wanted one is reached.
            for (var i = 0; i < cs.Length; i++)
            {
                // First non-whitespace character
                if (!startIndex.HasValue && cs[i] != ' ')
                    if (i == 0 || cs[i - 1] == ' ')
                        if (word-- <= 0)
                            startIndex = i;

                // Jumps i to the closing quote so spaces inside quotes never end the word; with no
                // closing quote, i stops at the last character.
                if (cs[i] == '"')
                    while (i < cs.Length - 1 && cs[++i] != '"')
                        continue; // Do nothing

                // With no later space, endIndex stays null and the word runs to the end of the
                // string.
                if (startIndex.HasValue && cs[i] == ' ')
                {
                    endIndex = i;
                    break;
                }
            }

            if (!startIndex.HasValue)
                throw new IndexOutOfRangeException();

            replacement = replacement.Replace("\"", "");
            var quote = replacement.Contains(" ") ? "\"" : "";

            return str.Substring(0, startIndex.Value) +
                   (replacement.Contains(" ") ? quote + replacement + quote : replacement) +
                   str.Substring(endIndex ?? str.Length);
        }

        /// <summary>
        /// Puts a space before every uppercase letter, including the first, so FooBar becomes " Foo
        /// Bar" with a leading space.
        /// </summary>
        public static string CamelSpace(this string str) => str.ToCharArray().Aggregate("", (current, c) => current + (char.IsUpper(c) ? " " + c : c.ToString()));

        public static bool OrdStartsWith(this string haystack, string needle) => haystack.StartsWith(needle, StringComparison.OrdinalIgnoreCase);
        public static bool OrdEndsWith(this string haystack, string needle) => haystack.EndsWith(needle, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Returns the tail from the first match: abcdef with CD gives cdef, while
        /// OrdFromFirstIndexEndOf gives ef and OrdToFirstIndexOf gives ab.
        /// </summary>
        public static string OrdFromFirstIndexOf(this string haystack, string needle, int startIndex = 0)
        {
            var index = haystack.OrdIndexOf(needle, startIndex);
            return index < 0 ? string.Empty : haystack.Substring(index);
        }

        public static string OrdFromFirstIndexEndOf(this string haystack, string needle, int startIndex = 0)
        {
            var index = haystack.OrdIndexEndOf(needle, startIndex);
            return index < 0 ? string.Empty : haystack.Substring(index);
        }

        public static string OrdFromLastIndexOf(this string haystack, string needle, int startIndex = -1)
        {
            var index = haystack.OrdLastIndexOf(needle, startIndex);
            return index < 0 ? string.Empty : haystack.Substring(index);
        }

        public static string OrdFromLastIndexEndOf(this string haystack, string needle, int startIndex = -1)
        {
            var index = haystack.OrdLastIndexEndOf(needle, startIndex);
            return index < 0 ? string.Empty : haystack.Substring(index);
        }

        public static string OrdToFirstIndexOf(this string haystack, string needle, int startIndex = 0)
        {
            var index = haystack.OrdIndexOf(needle, startIndex);
            return index < 0 ? string.Empty : haystack.Substring(0, index);
        }

        public static string OrdToLastIndexOf(this string haystack, string needle, int startIndex = -1)
        {
            var index = haystack.OrdLastIndexOf(needle, startIndex);
            return index < 0 ? string.Empty : haystack.Substring(0, index);
        }

        public static string OrdToLastIndexEndOf(this string haystack, string needle, int startIndex = -1)
        {
            var index = haystack.OrdLastIndexEndOf(needle, startIndex);
            return index < 0 ? string.Empty : haystack.Substring(0, index);
        }

        public static int OrdIndexOf(this string haystack, string needle, int startIndex = 0) => haystack.IndexOf(needle, startIndex, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Returns the index just past the match, e.g. abcdef with CD gives 2 + 2 = 4; -1 passes
        /// through when nothing matches.
        /// </summary>
        public static int OrdIndexEndOf(this string haystack, string needle, int startIndex = 0)
        {
            var index = haystack.OrdIndexOf(needle, startIndex);
            return index < 0 ? index : index + needle.Length;
        }

        /// <summary>
        /// A negative startIndex searches backwards from the end of the string.
        /// </summary>
        public static int OrdLastIndexOf(this string haystack, string needle, int startIndex = -1) => haystack.LastIndexOf(needle, startIndex >= 0 ? startIndex : haystack.Length, StringComparison.OrdinalIgnoreCase);

        public static int OrdLastIndexEndOf(this string haystack, string needle, int startIndex = -1)
        {
            var index = haystack.OrdLastIndexOf(needle, startIndex);
            return index < 0 ? index : index + needle.Length;
        }

        public static bool OrdContains(this string haystack, string needle) => haystack.Contains(needle, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Pieces are trimmed and whitespace-only pieces are dropped, so a,  ,b split on commas
        /// gives a and b.
        /// </summary>
        public static string[] SplitNoEmpty(this string s, params char[] separator) => s.Split(separator, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).Where(v => !string.IsNullOrWhiteSpace(v)).ToArray();
        public static string[] SplitNoEmpty(this string s, params string[] separator) => s.Split(separator, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).Where(v => !string.IsNullOrWhiteSpace(v)).ToArray();

        public static bool Contains(this string haystack, string needle, StringComparison comparisonType) => haystack.IndexOf(needle, comparisonType) >= 0;

        public static bool OrdCompare(this string x, string y) => StringComparer.OrdinalIgnoreCase.Compare(x, y) == 0;


        public static bool VersionIsGreaterThan(this string x, string y) => VersionComparer(x, y) < 0;

        /// <summary>
        /// Returns -1 when x is the higher version, 1 when y is and 0 when they are equal, which
        /// VersionIsGreaterThan relies on; null counts as 0. When the parts before the first '-'
        /// differ they are compared number by number, and only when they match are the numbers
        /// after '-' compared, a missing or non-numeric suffix counting as 0.
        /// </summary>
        public static int VersionComparer(string x, string y)
        {
            var xVersionSplit = (x ?? "0").Split('-').ToList();
            var yVersionSplit = (y ?? "0").Split('-').ToList();

            List<int> xv;
            List<int> yv;

            if (xVersionSplit[0] != yVersionSplit[0])
            {
                // Every part must parse as an int or int.Parse throws, so 1.2-beta works but 1.x
                // does not.
                xv = xVersionSplit[0].Split(Splits).Select(int.Parse).ToList();
                yv = yVersionSplit[0].Split(Splits).Select(int.Parse).ToList();
            }
            else
            {
                xv = new List<int> { xVersionSplit.ElementAtOrDefault(1).ToNullInt() ?? 0 };
                yv = new List<int> { yVersionSplit.ElementAtOrDefault(1).ToNullInt() ?? 0 };
            }

            var i = 0;
            // For 1.2 against 1.10 the second parts compare 2 with 10, so the result is 1 and y is
            // higher.
            for (; i < xv.Count && i < yv.Count; i++)
                if (xv[i] != yv[i])
                    return xv[i] > yv[i] ? -1 : 1;

            // With a shared prefix the longer list wins, so 1.2.0 counts as higher than 1.2.
            return i >= xv.Count ? (i >= yv.Count ? 0 : 1) : -1;
        }



        public static string Append(this string str, string appendage) => str + appendage;

        /// <summary>
        /// Replaces multiple UNIX-style whitespace characters with a single space
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Bashify(this string str) => System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(str, @"[\n\r]{1,}", " "), @"[ \t]{1,}", " ");

        public static bool IsHexDigit(this char c) => HexDigits.Contains(c);

        public static bool IsAlNum(this char c) => AlNum.Contains(c);

        /// <summary>
        /// Formats a decimal ulong as 16 uppercase hex digits, so 255 gives 00000000000000FF; null,
        /// negative, non-numeric or overflowing input returns null.
        /// </summary>
        public static string NumberToHex(this string str)
        {
            try
            {
                return ulong.Parse(str).ToString("X16");
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string NumberToHexNoPadding(this string str)
        {
            try
            {
                return ulong.Parse(str).ToString("X");
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        public static int? ToNullInt(this string str) => int.TryParse(str, out var res) ? res : (int?)null;

        public static Guid? ToNullGuid(this string str) => string.IsNullOrEmpty(str) ? null : (Guid.TryParse(str, out var g) ? g : (Guid?)null);

        /// <summary>
        /// Embedded quotes become backslash-quote, and the value is wrapped in quotes only when it
        /// contains the separator, so a value with quotes but no separator stays unwrapped.
        /// </summary>
        public static string EscapeForCsv(this string str, char separator)
        {
            var res = str.Replace("\"", "\\\"");
            return res.OrdContains(separator.ToString()) ? "\"" + res + "\"" : res;
        }

        /// <summary>
        /// Removes every &lt;...&gt; span with a lazy match, so a&lt;b&gt;c&lt;/b&gt; gives ac.
        /// </summary>
        public static string StripHtml(this string str) => System.Text.RegularExpressions.Regex.Replace(str, @"<.*?>", string.Empty, System.Text.RegularExpressions.RegexOptions.Compiled, TimeSpan.FromHours(1));

        /// <summary>
        /// Requires a parseable GUID and rejects Guid.Empty unless allowEmpty is set.
        /// </summary>
        public static bool IsValidGuid(this string str, bool allowEmpty) => Guid.TryParse(str, out var g) && (allowEmpty || !g.Equals(Guid.Empty));

        public static bool IsValidGuid(this string str) => IsValidGuid(str, false);

        /// <summary>
        /// True for any nonzero integer and for true or yes in any case; blank input, zero and all
        /// other text give false.
        /// </summary>
        public static bool ToBoolean(this string str)
        {
            if (string.IsNullOrWhiteSpace(str)) return false;

            var s = str.ToLowerInvariant();
            return (long.TryParse(str, out var l) && l != 0) || s.Equals("true") || s.Equals("yes");
        }

        // Invariant number formatting, always using the shared culture.

        public static string InvToString(this bool value) => value.ToString(Translation.VeltelioCulture);
        /// <summary>
        /// Uses Translation.VeltelioCulture, a clone of the invariant culture, so the output does
        /// not depend on the thread's culture.
        /// </summary>
        public static string InvToString(this double value) => value.ToString(Translation.VeltelioCulture);
        public static string InvToString(this long value) => value.ToString(Translation.VeltelioCulture);
        public static string InvToString(this char value) => value.ToString(Translation.VeltelioCulture);
        public static string InvToString(this int value) => value.ToString(Translation.VeltelioCulture);
        public static string InvToString(this int? value) => value?.ToString(Translation.VeltelioCulture) ?? "";
        public static string InvToString(this float value) => value.ToString(Translation.VeltelioCulture);
        public static string InvToString(this decimal value) => value.ToString(Translation.VeltelioCulture);
        public static string InvToString(this short value) => value.ToString(Translation.VeltelioCulture);
        public static string InvToString(this ulong value) => value.ToString(Translation.VeltelioCulture);

        /// <summary>
        /// Parses either a count of seconds from origin or a fixed-format timestamp; blank or
        /// unparsable input returns null. A leading u or U is stripped, and in the seconds form it
        /// adds the current gap between ToNorwayLocalTime and UTC.
        /// </summary>
        public static DateTime? ToDateTime(this string str, DateTime? origin)
        {
            if (string.IsNullOrWhiteSpace(str))
                return null;

            var hasUtcPrefix = str.OrdStartsWith("u");
            var norwayUtcOffsetSeconds = 0.0;
            if (hasUtcPrefix)
            {
                str = str.Substring(1);
                norwayUtcOffsetSeconds = (DateTime.UtcNow.ToNorwayLocalTime() - DateTime.UtcNow).TotalSeconds;
            }

            // With an origin, a digit-only string is read as seconds first, so 90 gives origin
            // plus 90 seconds; a count that would pass DateTime.MaxValue falls through to the
            // formats below.
            if (origin.HasValue && long.TryParse(str, out var seconds) && seconds >= 0)
            {
                if (seconds < (long) (DateTime.MaxValue - origin.Value).TotalSeconds)
                    return origin.Value.AddSeconds(norwayUtcOffsetSeconds).AddSeconds(seconds);
            }

            try
            {
                return DateTime.ParseExact(str, 
                    new[]
                    {
                        "yyyy-MM-dd HH:mm:ss",
                        "yyyy-MM-dd HH:mm",
                        "yyyyMMdd HHmmss",
                        "yyyyMMdd HHmm",
                        "yyyyMMddTHHmmss",
                        "yyyyMMddTHHmm",
                        "yyyy-MM-dd"
                    }, null, DateTimeStyles.None);
            }
            catch (FormatException)
            {
                // Ignore
                return null;
            }
        }


        public static bool HasDigits(this string str) => str.ToCharArray().Any(char.IsDigit);
        /// <summary>
        /// Concatenates every digit anywhere in the string, so a1b2c3 gives 123; ulong.Parse throws
        /// when the digits exceed the ulong range.
        /// </summary>
        public static ulong? GetDigits(this string str)
        {
            var digits = str.ToCharArray().Where(char.IsDigit).ToList();
            if (digits.Any())
                return ulong.Parse(digits.Aggregate("", (s, d) => s + d));
            else
                return null;
        }

        /// <summary>
        /// Uppercases first so lowercase hex letters are kept; returns null when none remain.
        /// </summary>
        public static string GetHexDigits(this string str)
        {
            var digits = str.ToUpperInvariant().ToCharArray().Where(v => v.IsHexDigit()).ToArray();
            if (digits.Any())
                return digits.Aggregate("", (s, d) => s + d);
            return null;
        }

        /// <summary>
        /// Cut text gets ... appended, so the result can be up to maxLength + 3 characters long;
        /// null and empty input pass through.
        /// </summary>
        public static string Truncate(this string value, int maxLength, bool ellipses = false)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return value.Length > maxLength ? value.Substring(0, maxLength) + (ellipses ? "..." : string.Empty) : value;
        }



        //
        // Missing .NET extensions
        //
        public static int? ToInt(this string text) => int.TryParse(text, out var result) ? (int?)result : null;
        public static int ToInt(this string text, int defaultValue) => text.ToInt() ?? defaultValue;

        public static long? ToLong(this string text) => long.TryParse(text, out var result) ? (long?)result : null;
        public static long ToLong(this string text, long defaultValue) => text.ToLong() ?? defaultValue;

        /// <summary>
        /// Replaces every non-overlapping match from left to right under the given comparison, e.g.
        /// aXbxc with x, - and OrdinalIgnoreCase gives a-b-c.
        /// </summary>
        public static string Replace(this string str, string oldValue, string newValue, StringComparison comparison)
        {
            var sb = new System.Text.StringBuilder();

            int previousIndex = 0;
            int index = str.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                sb.Append(str.Substring(previousIndex, index - previousIndex));
                sb.Append(newValue);
                // The search resumes after the replaced match, so text inserted from newValue is
                // never rescanned.
                index += oldValue.Length;

                previousIndex = index;
                index = str.IndexOf(oldValue, index, comparison);
            }
            sb.Append(str.Substring(previousIndex));

            return sb.ToString();
        }
    }
}
