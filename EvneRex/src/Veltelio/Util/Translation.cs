using System.Globalization;
using System.Text;

namespace Veltelio.Util
{
    public static class Translation
    {
        /// <summary>
        /// Code page 1252 comes from the code-pages provider, as it is not built in on every runtime.
        /// </summary>
        public static Encoding VeltelioEncoding = CodePagesEncodingProvider.Instance.GetEncoding(1252);

        public static CultureInfo VeltelioCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();

        static Translation()
        {
            // Removes currency digit grouping; other number formats keep the invariant defaults.
            VeltelioCulture.NumberFormat.CurrencyGroupSizes = new[] {0};
            VeltelioCulture.NumberFormat.CurrencyGroupSeparator = string.Empty;
        }

        /// <summary>
        /// With no args the format is returned as is, so braces in it are not treated as
        /// placeholders.
        /// </summary>
        public static string VeltelioFormat(string format, params object[] args) => args.Length == 0 ? format : string.Format(VeltelioCulture, format, args);
    }
}
