using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Texts by id from strings files in Android's form (&lt;resources&gt;&lt;string name="id"&gt;),
/// kept under Resources as values/strings and, per language, values-&lt;language&gt;/strings.
/// </summary>
public static class AndroidStringsReader
{
    private static Dictionary<string, string> _strings = new Dictionary<string, string>();

    /// <summary>
    /// Loads the default texts, then those of the named language over them where its file exists.
    /// "system" names the default file alone.
    /// </summary>
    public static void LoadLocalization(string postfix)
    {
        _strings = new Dictionary<string, string>();
        ReadFile("values/strings");
        if (postfix != "system")
            ReadFile("values-" + postfix + "/strings");
    }

    private static void ReadFile(string path)
    {
        TextAsset asset = Resources.Load<TextAsset>(path);
        if (asset == null)
            return;
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(asset.text);
        foreach (XmlNode node in doc.SelectNodes("/resources/string"))
            _strings[node.Attributes["name"].Value] = node.InnerText.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
    }

    /// <summary>The text of the id; an unknown id is given back as it is.</summary>
    public static string GetString(string id)
    {
        if (_strings.Count == 0)
            LoadLocalization("system");
        string text;
        return _strings.TryGetValue(id, out text) ? text : id;
    }
}
