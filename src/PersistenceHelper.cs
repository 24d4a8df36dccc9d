using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Packs strings into one: each value is followed by a comma, commas and backslashes inside a
/// value are escaped with a backslash, and a null value is written as "\0". So "" and null and
/// "no values" all stay apart.
/// </summary>
public static class PersistenceHelper
{
    public static string ConcatenateValues(params string[] values)
    {
        StringBuilder sb = new StringBuilder();
        foreach (string value in values)
        {
            if (value == null)
                sb.Append("\\0");
            else
                sb.Append(value.Replace("\\", "\\\\").Replace(",", "\\,"));
            sb.Append(',');
        }
        return sb.ToString();
    }

    public static string[] SeparateValues(string data)
    {
        List<string> values = new List<string>();
        if (data == null)
            return values.ToArray();

        StringBuilder sb = new StringBuilder();
        bool isNull = false;
        for (int i = 0; i < data.Length; i++)
        {
            char c = data[i];
            if (c == '\\' && i + 1 < data.Length)
            {
                i++;
                if (data[i] == '0')
                    isNull = true;
                else
                    sb.Append(data[i]);
            }
            else if (c == ',')
            {
                values.Add(isNull ? null : sb.ToString());
                sb.Length = 0;
                isNull = false;
            }
            else
            {
                sb.Append(c);
            }
        }
        return values.ToArray();
    }

    public static int[] ParseIDS(string ids)
    {
        string[] values = SeparateValues(ids);
        int[] result = new int[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            int.TryParse(values[i], out result[i]);
        }
        return result;
    }

    public static bool CheckPersistentDataPath(string fileName)
    {
        return File.Exists(Path.Combine(Application.persistentDataPath, fileName));
    }
}
