// Stand-in for NGUI's Localization: keys and languages from the text asset "Localization" (CSV: KEY, languages...).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
    static string[] mLanguages;
    static Dictionary<string, string[]> mDictionary;
    static int mLanguageIndex = -1;
    static string mLanguage;

    public static string[] knownLanguages
    {
        get
        {
            Load();
            return mLanguages;
        }
    }

    // Kept in PlayerPrefs under "Language", as NGUI does.
    public static string language
    {
        get
        {
            if (string.IsNullOrEmpty(mLanguage))
            {
                mLanguage = PlayerPrefs.GetString("Language", "English");
                SelectLanguage(mLanguage);
            }
            return mLanguage;
        }
        set
        {
            if (mLanguage != value)
            {
                mLanguage = value;
                SelectLanguage(value);
            }
        }
    }

    // The text in the current language; the first language when that cell is empty; the key itself when missing.
    public static string Get(string key)
    {
        Load();
        string lang = language;
        if (mLanguageIndex == -1)
        {
            for (int i = 0; i < mLanguages.Length; ++i)
            {
                if (mLanguages[i] == lang)
                {
                    mLanguageIndex = i;
                    break;
                }
            }
        }
        if (mLanguageIndex == -1 && mLanguages.Length > 0)
        {
            mLanguageIndex = 0;
            mLanguage = mLanguages[0];
            Debug.LogWarning("Language not found: " + lang);
        }

        string[] vals;
        if (key != null && mLanguageIndex != -1 && mDictionary.TryGetValue(key, out vals))
        {
            if (mLanguageIndex < vals.Length && !string.IsNullOrEmpty(vals[mLanguageIndex]))
                return vals[mLanguageIndex];
            return vals.Length > 0 ? vals[0] : key;
        }
        return key;
    }

    static bool SelectLanguage(string lang)
    {
        Load();
        mLanguageIndex = -1;
        for (int i = 0; i < mLanguages.Length; ++i)
        {
            if (mLanguages[i] == lang)
            {
                mLanguageIndex = i;
                mLanguage = lang;
                PlayerPrefs.SetString("Language", lang);
                return true;
            }
        }
        return false;
    }

    static void Load()
    {
        if (mDictionary != null)
            return;
        mDictionary = new Dictionary<string, string[]>();
        mLanguages = new string[0];
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        if (asset == null)
        {
            Debug.LogError("No localization data present");
            return;
        }
        List<List<string>> rows = ReadCSV(asset.text);
        if (rows.Count == 0)
            return;
        List<string> header = rows[0];
        mLanguages = new string[header.Count - 1];
        for (int i = 1; i < header.Count; i++)
            mLanguages[i - 1] = header[i];
        for (int r = 1; r < rows.Count; r++)
        {
            List<string> row = rows[r];
            if (row.Count < 2 || string.IsNullOrEmpty(row[0]))
                continue;
            string[] values = new string[mLanguages.Length];
            for (int i = 0; i < values.Length && i + 1 < row.Count; i++)
                values[i] = row[i + 1];
            mDictionary[row[0]] = values;
        }
    }

    // Comma-separated, fields may be quoted ("" for a quote, commas and line breaks inside); a literal \n is a line break.
    static List<List<string>> ReadCSV(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool insideQuotes = false;
        bool rowHasContent = false;
        if (text.Length > 0 && text[0] == '\uFEFF')
            text = text.Substring(1);
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (insideQuotes)
            {
                if (c == '"')
                {
                    if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                        insideQuotes = false;
                }
                else
                    field.Append(c);
                continue;
            }
            switch (c)
            {
                case '"':
                    insideQuotes = true;
                    rowHasContent = true;
                    break;
                case ',':
                    row.Add(Unescape(field));
                    field.Length = 0;
                    rowHasContent = true;
                    break;
                case '\r':
                    break;
                case '\n':
                    if (rowHasContent || field.Length > 0)
                    {
                        row.Add(Unescape(field));
                        rows.Add(row);
                    }
                    row = new List<string>();
                    field.Length = 0;
                    rowHasContent = false;
                    break;
                default:
                    field.Append(c);
                    break;
            }
        }
        if (rowHasContent || field.Length > 0)
        {
            row.Add(Unescape(field));
            rows.Add(row);
        }
        return rows;
    }

    static string Unescape(StringBuilder field)
    {
        return field.ToString().Replace("\\n", "\n");
    }
}
