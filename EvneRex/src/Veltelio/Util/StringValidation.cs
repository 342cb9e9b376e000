/*
 * Validates and normalizes user-facing strings: CSS class lists, phone numbers, names, e-mail
 * addresses, passwords, ids, serials and MAC addresses. FilterPhoneNumber, FilterEmailAddress and
 * the ToNull* methods return the cleaned value or null, while the Is* and Get* methods report
 * validity. Several rely on StringExtensions helpers such as Tokenize and IsHexDigit, and
 * AddCssClass stores its results in a dictionary shared by all threads and guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Veltelio.Util
{
    public static class StringValidation
    {
        /// <summary>
        /// 17 and 12 characters, the separated and bare MAC forms.
        /// </summary>
        private static readonly int MacLengthLong = "00:00:00:00:00:00".Length;
        private static readonly int MacLengthShort = "000000000000".Length;
        /// <summary>
        /// Keyed by the input and class pair with nulls mapped to empty; shared by all threads,
        /// hence the lock below.
        /// </summary>
        private static readonly Dictionary<Tuple<string, string>, string> AddCssClassCache = new Dictionary<Tuple<string, string>, string>();

        public static bool HasCssClass(this string str, string appendix) => str != null && str.Tokenize().Any(s => s.Equals(appendix));

        public static string AddCssClass(this string str, string appendix)
        {
            string css;
            var cacheKey = new Tuple<string, string>(str ?? string.Empty, appendix ?? string.Empty);
            lock (AddCssClassCache)
            {
                if (!AddCssClassCache.TryGetValue(cacheKey, out css))
                {
                    // The set drops duplicate classes, so adding a class that is already present
                    // adds nothing.
                    var set = new HashSet<string>();
                    if (str != null)
                        foreach (var s in str.Tokenize())
                            set.Add(s);
                    set.Add(appendix);
                    css = string.Join(" ", set).Trim();
                    AddCssClassCache[cacheKey] = css;
                }
            }

            return css;
        }

        public static string RemoveCssClass(this string str, string appendix)
        {
            var set = new HashSet<string>();
            if (str != null)
                foreach (var s in str.Tokenize())
                    set.Add(s);
            set.Remove(appendix);
            return string.Join(" ", set).Trim();
        }

        /// <summary>
        /// Turns + into 00 and keeps only digits, then prefixes 10-digit numbers with 00 and
        /// 8-digit numbers with 0047; results of two digits or fewer give null. Both +47 1234 5678
        /// and 12345678 give 004712345678.
        /// </summary>
        public static string FilterPhoneNumber(this string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return null;

            // Replace international country code with local country code
            str = str.Replace("+", "00");

            // Remove all non-numeric characters
            str = Regex.Replace(str, @"[^0-9]", "");

            // Add country-specific (Norway+US) prefixes if needed
            if (str.Length == 10)
                str = "00" + str;
            // Runs after the 10-digit case, which has already made such numbers 12 digits long, so
            // only numbers that started with 8 digits get 0047.
            if (str.Length == 8)
                str = "0047" + str;

            // Return result or null if invalid length
            return str.Length > 2 ? str : null;
        }

        /// <summary>
        /// Input of five characters or fewer and input already starting with + pass unchanged; a
        /// leading 00 becomes +, so 004712345678 gives +4712345678, and anything else gets +47.
        /// </summary>
        public static string ToInternationalPhoneNumber(this string phoneNumber)
        {
            if (phoneNumber == null || phoneNumber.Length <= 5)
                return phoneNumber;

            if (phoneNumber.OrdStartsWith("+"))
                return phoneNumber;

            if (phoneNumber.OrdStartsWith("00"))
                return "+" + phoneNumber.Substring(2);
            
            return "+47" + phoneNumber;
        }

        /// <summary>
        /// Maps æ, ø, å and their capitals to plain letters, then keeps ASCII letters only, so Møte
        /// rom 2 gives Moterom.
        /// </summary>
        public static string FilterRoomName(this string str) => Regex.Replace(str.Replace('æ', 'e').Replace('ø', 'o').Replace('å', 'a').Replace('Æ', 'E').Replace('Ø', 'O').Replace('Å', 'A'), @"[^A-Za-z]", "");

        public static string FilterName(this string str) { 
            str = Regex.Replace(str, @"[^\w ]", "").Trim();
            return str; 
        }

        public static bool IsValidPhoneNumber(this string str) => FilterPhoneNumber(str) != null;

        public static string FilterEmailAddress(this string str) => !IsValidEmailAddress(str) ? null : str;

        public static bool IsValidEmailAddress(this string str) => str != null && Regex.IsMatch(str, @".*?@.*?\..*?");


        /// <summary>
        /// Rejects blank text and leading or trailing whitespace, and needs at least four
        /// characters.
        /// </summary>
        public static bool IsValidPassword(this string str) => 
            !(string.IsNullOrWhiteSpace(str) || str != str.Trim()) && str.Length >= 4;

        public static bool IsValidCustomerId(this string str) => !string.IsNullOrWhiteSpace(str) && long.TryParse(str, out var _);

        public static bool IsValidContactId(this string str) => !string.IsNullOrWhiteSpace(str) && str.Contains("-");

        public static bool IsValidSerial(this string str) => !string.IsNullOrWhiteSpace(str) && str.ToUpperInvariant().ToCharArray().All(v => v.IsHexDigit() || v.Equals('-'));

        public static bool GetSerial(this string str, out string serial)
        {
            if (!str.IsValidSerial())
            {
                serial = "";
                return false;
            }

            // Hyphens are dropped and letters uppercased, so ab-12 gives AB12.
            serial = str.ToUpperInvariant().ToCharArray().Where(v => v.IsHexDigit()).ToArray().Aggregate("", (s, d) => s + d);
            return true;
        }

        /// <summary>
        /// Keeps only digits and uppercase letters without uppercasing first, so ab12CD gives 12CD.
        /// </summary>
        public static string FilterAlphaNumericOnly(this string s) => s.ToCharArray().Where(v => v.IsAlNum()).ToArray().Aggregate("", (current, d) => current + d);

        public static string ToNullSerial(this string str) => !str.GetSerial(out var serial) ? null : serial;

        public static string ToNullMacAddress(this string str) => !str.GetMacAddress(out var mac) ? null : mac;

        public static bool GetMacAddress(this string str, out string mac)
        {
            mac = null;

            var res = new char[MacLengthLong];

            if (str == null || str.Length > MacLengthLong || str.Length < MacLengthShort)
                return false;

            var digits = str.Replace(":", "").Replace("-", "").ToUpperInvariant().ToCharArray();
            // Colons and hyphens may appear anywhere, but exactly 12 hex digits must remain.
            if (digits.Length != MacLengthShort || digits.Any(v => !v.IsHexDigit()))
                return false;

            // Positions 2, 5, 8 and so on get a colon, and every other position di reads digit
            // di/3*2 + di%3 (position 4 reads digit 3), so 001a2b3c4d5e becomes 00:1A:2B:3C:4D:5E.
            for (var di = 0; di < res.Length; di++)
                res[di] = (di > 0) && ((di + 1) % 3 == 0) ? ':' : digits[di / 3 * 2 + di % 3];

            mac = new string(res);
            return true;
        }

      	/// <summary>
      	/// Two nulls are equal; null and non-null are not.
      	/// </summary>
      	public static bool InvEquals(this string a, string b) => a?.Equals(b, StringComparison.InvariantCulture) ?? (b == null);

        public static string Limit(this string s, int maxLength) => s == null?null:(s.Length <= maxLength) ? s : s.Substring(0,maxLength);

        public static bool InvContains(this string a, string b) => (a != null) && (b != null) && a.Contains(b, StringComparison.InvariantCulture);
    }
}
