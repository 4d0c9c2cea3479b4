/*
 * Builds a key-to-SoundTemplate table from config text, holding a clip path, delay, volume and
 * loop flag per row. Records are split on "%-%" and fields on "%^%". Each accessor calls
 * Serialize, which parses again only after SetSerializeCsv has stored new text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundTemplate
{
    protected static Dictionary<string, SoundTemplate> msData = new Dictionary<string, SoundTemplate>();
    protected static string sCSV = "";
    protected static bool sInitialized = false;
    public string key;
    public string ClipPath;
    public float Delay;
    public float volume;
    public bool IsLoop;


    public static void SetSerializeCsv(string csv)
    {
        sCSV = csv;
        sInitialized = false;
    }

    protected static void Serialize()
    {
	    if(sInitialized)
		    return;
	    sInitialized = true;

		ConfigManager.Initialize();
		
		msData.Clear();

	    string[] items = sCSV.Split(new string[]{"%-%"}, System.StringSplitOptions.None);
	    foreach (var item in items)
	    {
		    string[] sl = item.Split(new string[]{"%^%"}, System.StringSplitOptions.None);

		    var t = new SoundTemplate();

		    t.key = sl[0];
            t.ClipPath = sl[1];
            // The invariant culture makes "0.5" parse as 0.5 even where the device locale uses a
            // comma decimal; a failed parse leaves 0.
            float.TryParse(sl[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out t.Delay);
            float.TryParse(sl[3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out t.volume);
            // bool.TryParse accepts "true" or "false" in any letter case; anything else, such as
            // "1", gives false.
            bool.TryParse(sl[4], out t.IsLoop);

		    msData.Add(t.key, t);
	    }
	    
    }

	public static List<SoundTemplate> Lis(params object[] keys)
	{
		Serialize();

		string p = "";
		foreach (var k in keys)
		{
			p = p + k + ":";
		}

		List<SoundTemplate> ret = new List<SoundTemplate>();
		foreach (var item in msData)
		{
			if((item.Key + ":").StartsWith(p)){
				ret.Add(item.Value);
			}
		}
		
		return ret;
	}
	/// <summary>
	/// The returned dictionary is the live table that every lookup shares.
	/// </summary>
	public static Dictionary<string, SoundTemplate> Dic()
	{
		Serialize();

		return msData;
	}
	public static SoundTemplate Tem(params object[] keys)
	{
		Serialize();

		string key = keys[0].ToString();
		if (keys.Length > 1)
		{
			for(int i = 1; i < keys.Length; ++ i)
			{
				key = key + ":" + keys[i];
			}
		}

		SoundTemplate ret;
		if(msData.TryGetValue(key, out ret) == false)
		{
			return null;
		}
		return ret;
	}
}
