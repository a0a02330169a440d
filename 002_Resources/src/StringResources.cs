/*
 * Serves localized strings from a semicolon-delimited CSV embedded in the assembly. The first Get
 * call reads the whole file into one static dictionary per supported language code and sets a flag
 * so the file is not read again. Every lookup uses Language.Current and falls back to the "en"
 * table. GetInt builds on Get to read numbers.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using CsvHelper;
using CsvHelper.Configuration;

namespace Resources
{

public class StringResources
{
    /// <summary>
    /// One table per supported code; columns for other codes are ignored, and Language.Current must
    /// be one of these keys or the lookup indexer throws KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, string>> strings = new Dictionary<string, Dictionary<string, string>>
    {
        { "en", new Dictionary<string, string>() },
        { "ru", new Dictionary<string, string>() },
        { "es", new Dictionary<string, string>() },
        { "fr", new Dictionary<string, string>() },
        { "de", new Dictionary<string, string>() },
        { "zh", new Dictionary<string, string>() },
        { "pl", new Dictionary<string, string>() },
        { "uk", new Dictionary<string, string>() },
    };
    /// <summary>
    /// Set only after every row is read.
    /// </summary>
    private static bool isResourcesLoaded = false;

    public static string Get(string tag)
    {
        if (!isResourcesLoaded)
        {
            string resName = "Resources.Strings.csv";

            using (Stream resStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resName))
            using (StreamReader tableReader = new StreamReader(resStream))
            {
                CsvConfiguration csvConfig = new CsvConfiguration(CultureInfo.InvariantCulture);
                csvConfig.Delimiter = ";";
                {  // suppress errors while reading missing fields of the last rows
                    csvConfig.MissingFieldFound = (CsvHelper.MissingFieldFoundArgs args)
                        => {};
                }

                using (CsvReader csv = new CsvReader(tableReader, csvConfig))
                {
                    // The first Read moves onto the header row so ReadHeader can map column names
                    // such as "en" to indexes.
                    csv.Read();
                    csv.ReadHeader();
                    while (csv.Read())
                    {
                        string key = csv.GetField(0);
                        // Blank keys are skipped, and for a repeated key the first row wins
                        // because the English table already holds it.
                        if (string.IsNullOrEmpty(key) || strings[Language.DEFAULT_LANG].ContainsKey(key))
                        {
                            continue;
                        }

                        string value;
                        // at least the English string should be present for the row to be valid
                        if (string.IsNullOrEmpty(value = csv.GetField(Language.DEFAULT_LANG)))
                        {
                            continue;
                        }
                        strings[Language.DEFAULT_LANG].Add(key, value);
                        // The "en" table is included here and simply gets the same value assigned
                        // again.
                        foreach (KeyValuePair<string, Dictionary<string, string>> lang in strings)
                        {
                            // Languages with no column in the file are skipped.
                            if (csv.GetFieldIndex(lang.Key, 0, false) < 0)
                            {
                                continue;
                            }
                            // Empty cells are not stored, so Get falls back to English for them.
                            if (!string.IsNullOrEmpty(value = csv.GetField(lang.Key)))
                            {
                                lang.Value[key] = value;
                            }
                        }
                    }
                }
            }
            isResourcesLoaded = true;
        }

        // A key with no text in the selected language falls back to English; one missing there too
        // throws.
        if (!strings[Language.Current].TryGetValue(tag, out string res))
        {
            // res stays null when English lacks the tag too.
            strings[Language.DEFAULT_LANG].TryGetValue(tag, out res);
        }
        if (res == null)
        {
            throw new System.Exception(string.Format("No string provided in VResources with tag '{0}'", tag));
        }
        return res;
    }

    public static int GetInt(string tag)
    {
        // Text that is not an integer gives 0 because the TryParse result is ignored, while a
        // missing tag still throws from Get.
        int.TryParse(StringResources.Get(tag), out int res);
        return res;
    }
}

}
