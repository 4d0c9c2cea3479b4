/*
 * Loads each config table's text from Resources once and passes it to the matching template class,
 * using the Chinese item and string tables when the resolved language is "chinese". Template
 * classes call Initialize on their first lookup, so the load usually happens on demand; Reset
 * clears the flag and loads again.
 */
using System;
using UnityEngine;
public class ConfigManager
{
    /// <summary>
    /// Optional hook that rewrites the platform language string before it is compared with
    /// "chinese".
    /// </summary>
    public static Func<string, string> onLanguageConvert;
    static bool sInitialized = false;
    ConfigManager() { }
    static string GetConfigText(string name)
    {
        var textAsset = Resources.Load<TextAsset>(name);
        // The named resource must exist as a TextAsset; if it is missing, textAsset is null and
        // this line throws.
        var text = textAsset.text;
        Resources.UnloadAsset(textAsset);
        return text;
    }
    public static void Reset()
    {
        sInitialized = false;
        Initialize();
    }
    public static void Initialize()
    {
        if (sInitialized)
            return;
        sInitialized = true;
        string language = CandyUtils.GetLanguage();
        if (onLanguageConvert != null)
        {
            language = onLanguageConvert(language);
        }

        if (language == "chinese")
        {
			ItemTemplate.SetSerializeCsv(GetConfigText("ItemTemplate_Chinese"));
        }
        else
        {
			ItemTemplate.SetSerializeCsv(GetConfigText("ItemTemplate"));
        }
		LaunchGiftTemplate.SetSerializeCsv(GetConfigText("LaunchGiftTemplate"));
		LevelCountGiftTemplate.SetSerializeCsv(GetConfigText("LevelCountGiftTemplate"));
		LevelTemplate.SetSerializeCsv(GetConfigText("LevelTemplate"));
		RealLevelTemplate.SetSerializeCsv(GetConfigText("RealLevelTemplate"));
		SoundTemplate.SetSerializeCsv(GetConfigText("SoundTemplate"));
		SpinGiftTemplate.SetSerializeCsv(GetConfigText("SpinGiftTemplate"));
        if (language == "chinese")
        {
			StringTemplate.SetSerializeCsv(GetConfigText("StringTemplate_Chinese"));
        }
        else
        {
			StringTemplate.SetSerializeCsv(GetConfigText("StringTemplate"));
        }
    }
}
