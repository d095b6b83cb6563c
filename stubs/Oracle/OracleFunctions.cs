// Part of the Oracle client stand-in: the Oracle SQL functions that the library's SQL calls and
// SQLite lacks, registered on each connection that opens. Dates are kept as ISO text
// ('yyyy-MM-dd', or with ' HH:mm:ss'), so that they compare as Oracle's dates do.
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Oracle.ManagedDataAccess.Client
{
    internal static class OracleFunctions
    {
        internal static void Register(SqliteConnection toConnection)
        {
            toConnection.CreateFunction<object, object, object>("nvl", Nvl, true);
            toConnection.CreateFunction<object, object, object>("to_date", ToDate, true);
            toConnection.CreateFunction<object, object>("trunc", Trunc, true);
            toConnection.CreateFunction<object, object>("to_char", ToChar, true);
            toConnection.CreateFunction<object, object, object>("lpad", (toText, toLength) => Lpad(toText, toLength, " "), true);
            toConnection.CreateFunction<object, object, object, object>("lpad", Lpad, true);
            toConnection.CreateFunction<object, object, object, object, object>("decode", Decode, true);
            // not Oracle's: the product's own database provides patindex, and Productenabled calls it
            toConnection.CreateFunction<object, object, object>("patindex", Patindex, true);
        }

        internal static string IsoDate(DateTime tdDate)
        {
            return tdDate.TimeOfDay == TimeSpan.Zero ? tdDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : tdDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        // Oracle holds '' as null.
        private static bool IsNull(object toValue)
        {
            return toValue == null || toValue is DBNull || (toValue is string && (string)toValue == string.Empty);
        }

        private static string Text(object toValue)
        {
            return IsNull(toValue) ? null : Convert.ToString(toValue, CultureInfo.InvariantCulture);
        }

        private static object Nvl(object toValue, object toDefault)
        {
            return IsNull(toValue) ? toDefault : toValue;
        }

        private static object ToDate(object toText, object toFormat)
        {
            if (IsNull(toText))
            {
                return DBNull.Value;
            }
            string lcFormat = Text(toFormat).ToUpperInvariant().Replace("YYYY", "yyyy").Replace("MON", "MMM").Replace("DD", "dd").Replace("HH24", "HH").Replace("MI", "mm").Replace("SS", "ss");
            return IsoDate(DateTime.ParseExact(Text(toText), lcFormat, CultureInfo.InvariantCulture));
        }

        private static object Trunc(object toDate)
        {
            if (IsNull(toDate))
            {
                return DBNull.Value;
            }
            string lcDate = Text(toDate);
            return lcDate.Length > 10 ? lcDate.Substring(0, 10) : lcDate;
        }

        private static object ToChar(object toValue)
        {
            return IsNull(toValue) ? (object)DBNull.Value : Text(toValue);
        }

        private static object Lpad(object toText, object toLength, object toPad)
        {
            if (IsNull(toText) || IsNull(toLength) || IsNull(toPad))
            {
                return DBNull.Value;
            }
            string lcText = Text(toText);
            string lcPad = Text(toPad);
            int lnLength = Convert.ToInt32(toLength, CultureInfo.InvariantCulture);
            if (lcText.Length >= lnLength)
            {
                return lcText.Substring(0, lnLength);
            }
            string lcPadding = string.Empty;
            while (lcPadding.Length < lnLength - lcText.Length)
            {
                lcPadding = lcPadding + lcPad;
            }
            return lcPadding.Substring(0, lnLength - lcText.Length) + lcText;
        }

        private static object Decode(object toValue, object toSearch, object toResult, object toDefault)
        {
            return Text(toValue) == Text(toSearch) ? toResult : toDefault;
        }

        // the 1-based position of the first match of a LIKE pattern with [ ] classes, 0 when none
        private static object Patindex(object toPattern, object toText)
        {
            if (IsNull(toPattern) || IsNull(toText))
            {
                return DBNull.Value;
            }
            string lcPattern = Text(toPattern);
            StringBuilder loRegex = new StringBuilder(lcPattern.StartsWith("%") ? string.Empty : "^");
            for (int i = 0; i < lcPattern.Length; i++)
            {
                char lcChar = lcPattern[i];
                int lnClose = lcPattern.IndexOf(']', i + 1);
                if (lcChar == '[' && lnClose > i)
                {
                    loRegex.Append('[').Append(lcPattern.Substring(i + 1, lnClose - i - 1).Replace("\\", "\\\\")).Append(']');
                    i = lnClose;
                }
                else if (lcChar == '%')
                {
                    loRegex.Append(i == 0 || i == lcPattern.Length - 1 ? string.Empty : ".*?");
                }
                else
                {
                    loRegex.Append(lcChar == '_' ? "." : Regex.Escape(lcChar.ToString()));
                }
            }
            loRegex.Append(lcPattern.EndsWith("%") ? string.Empty : "$");
            Match loMatch = Regex.Match(Text(toText), loRegex.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return loMatch.Success ? loMatch.Index + 1 : 0;
        }
    }
}
