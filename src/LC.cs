using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Localised strings, read once from the Resources text asset "Localization": semicolon-separated
/// lines as CSVParser reads them, a header "key;English;Russian;..." naming each language column
/// after SystemLanguage, then one line per key. Texts come from the column of the system language,
/// or from the first language column when that one is missing or empty.
/// </summary>
public static class LC
{
    private const string TableAsset = "Localization";

    private static Dictionary<string, string> table;

    private static Dictionary<string, string> Table
    {
        get { return table ?? (table = Load()); }
    }

    /// <summary>
    /// The text of key, with args put into its {0}, {1}... places; a key without text is returned
    /// as is.
    /// </summary>
    public static string T(string key, params object[] args)
    {
        string text;
        if (key == null || !Table.TryGetValue(key, out text))
        {
            return key;
        }
        return args.Length > 0 ? string.Format(text, args) : text;
    }

    public static bool HasKey(string key)
    {
        return Table.ContainsKey(key);
    }

    private static Dictionary<string, string> Load()
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        TextAsset asset = Resources.Load<TextAsset>(TableAsset);
        if (asset == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Localization table {0} not found", TableAsset);
            return result;
        }
        List<string> lines = CSVParser.GetLines(asset.text);
        if (lines.Count == 0)
        {
            return result;
        }
        List<string> header = CSVParser.GetLine(lines[0].TrimEnd('\r'));
        int column = header.IndexOf(Application.systemLanguage.ToString());
        if (column < 1)
        {
            column = 1;
        }
        for (int i = 1; i < lines.Count; i++)
        {
            List<string> fields = CSVParser.GetLine(lines[i].TrimEnd('\r'));
            if (fields.Count < 2 || string.IsNullOrEmpty(fields[0]))
            {
                continue;
            }
            string text = fields.Count > column && fields[column] != string.Empty ? fields[column] : fields[1];
            result[fields[0]] = text;
        }
        return result;
    }
}
