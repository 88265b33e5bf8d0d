/*
 * TryGetText builds a key-to-text dictionary on its first call and answers every later lookup from
 * it.
 */
using System.Collections.Generic;

// One language: its id, its shown name and its text table (keys[i] -> values[i]).
[System.Serializable]
public class LanguageData
{
    public string languageID;
    public string languageName;
    public List<string> keys = new List<string>();
    public List<string> values = new List<string>();

    /// <summary>
    /// Not serialized, so a loaded language builds it afresh, but changes to keys or values made
    /// after it is built are not seen.
    /// </summary>
    [System.NonSerialized] private Dictionary<string, string> table;

    public bool TryGetText(string key, out string text)
    {
        if (table == null)
        {
            table = new Dictionary<string, string>();
            // Entries past the shorter list are ignored, null keys are skipped, and a repeated key
            // keeps its last value.
            for (int i = 0; i < keys.Count && i < values.Count; i++)
            {
                if (keys[i] != null)
                {
                    table[keys[i]] = values[i];
                }
            }
        }
        return table.TryGetValue(key, out text);
    }
}
