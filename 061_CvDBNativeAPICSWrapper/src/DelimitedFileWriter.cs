using System;
using System.Data;
using System.IO;

/// <summary>
/// Writes the rows of a data reader as delimited text, one line per row.
/// </summary>
public static class DelimitedFileWriter
{
    public static void WriteHeadersToStream(TextWriter writer, IDataRecord record, string delimiter, bool quoteAll)
    {
        for (int i = 0; i < record.FieldCount; i++)
        {
            WriteField(writer, record.GetName(i), i, delimiter, quoteAll);
        }
        writer.WriteLine();
    }

    public static void WriteRowToStream(TextWriter writer, IDataRecord record, string delimiter, bool quoteAll)
    {
        for (int i = 0; i < record.FieldCount; i++)
        {
            WriteField(writer, record.IsDBNull(i) ? "" : Convert.ToString(record.GetValue(i)), i, delimiter, quoteAll);
        }
        writer.WriteLine();
    }

    /// <summary>
    /// A field is quoted when asked, or when it holds the delimiter, a quote or a line break;
    /// quotes inside it are doubled.
    /// </summary>
    private static void WriteField(TextWriter writer, string value, int index, string delimiter, bool quoteAll)
    {
        if (index > 0)
        {
            writer.Write(delimiter);
        }
        if (quoteAll || value.Contains(delimiter) || value.IndexOfAny(new char[] { '"', '\r', '\n' }) != -1)
        {
            value = "\"" + value.Replace("\"", "\"\"") + "\"";
        }
        writer.Write(value);
    }
}
