/*
 * Converts licence-usage records between their pipe-separated text and typed fields. Parse checks
 * all four fields strictly before building a record, ToString writes them back in the same order,
 * and both convert times through Utils.
 */
using System;
using System.Globalization;

/// <summary>
/// The numeric value is the record's first field; Parse rejects any number not listed here.
/// </summary>
public enum CvLicenseUsage_OpType
{
    Install = 1,
    Uninstall = 2
}

/// <summary>
/// A decrypted licence-usage record: "opType|opTime|expiryDate|eval", the times in Unix seconds
/// (UTC), an expiry of 0 meaning none.
/// </summary>
public class CvLicenseUsage
{
    public CvLicenseUsage_OpType OpType;
    public DateTime tOpTimeUTC;
    public DateTime tExpiryDateUTC;
    public bool Eval;

    /// <summary>
    /// Null when the text is not a licence-usage record.
    /// </summary>
    public static CvLicenseUsage Parse(string license)
    {
        // Null text is treated as empty, which splits into one field and so fails the field-count
        // check.
        string[] fields = (license ?? "").Split('|');
        int opType, eval;
        long opTime, expiry;
        // NumberStyles.None allows digits only: "-5" or " 1" gives null, so a time before the
        // epoch cannot be read.
        if (fields.Length != 4
            || !int.TryParse(fields[0], NumberStyles.None, CultureInfo.InvariantCulture, out opType)
            || !Enum.IsDefined(typeof(CvLicenseUsage_OpType), opType)
            || !long.TryParse(fields[1], NumberStyles.None, CultureInfo.InvariantCulture, out opTime)
            || !long.TryParse(fields[2], NumberStyles.None, CultureInfo.InvariantCulture, out expiry)
            || !int.TryParse(fields[3], NumberStyles.None, CultureInfo.InvariantCulture, out eval))
        {
            return null;
        }

        CvLicenseUsage usage = new CvLicenseUsage();
        usage.OpType = (CvLicenseUsage_OpType)opType;
        // A well-formed number too large for DateTime makes AddSeconds throw instead of returning
        // null.
        usage.tOpTimeUTC = Utils.ConvertFromUnixTime(opTime);
        usage.tExpiryDateUTC = Utils.ConvertFromUnixTime(expiry);
        // Any non-zero digits count as evaluation, e.g. "2", which ToString writes back as 1.
        usage.Eval = eval != 0;
        return usage;
    }

    public override string ToString()
    {
        // Times are cast to long, which drops fractions of a second. Parsing valid text and
        // writing it back gives the same text, except for eval values above 1 and leading zeros.
        return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}", (int)OpType,
            (long)Utils.ConvertToUnixTime(tOpTimeUTC), (long)Utils.ConvertToUnixTime(tExpiryDateUTC), Eval ? 1 : 0);
    }
}
