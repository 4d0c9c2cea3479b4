/*
 * Turns the level config text into LevelTemplate rows of four integers under a string key. Records
 * are split on "%-%" and fields on "%^%". Lookups call Serialize first, so the table is built
 * lazily from the text ConfigManager supplies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelTemplate
{
    protected static Dictionary<string, LevelTemplate> msData = new Dictionary<string, LevelTemplate>();
    protected static string sCSV = "";
    protected static bool sInitialized = false;
    public string key;
    public int levelCount;
    public int needStar;
    public int startLevel;
    public int endLevel;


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

		    var t = new LevelTemplate();

		    t.key = sl[0];
            // All four numbers use int.TryParse, so a blank or malformed cell becomes 0 instead of
            // stopping the load.
            int.TryParse(sl[1], out t.levelCount);
            int.TryParse(sl[2], out t.needStar);
            int.TryParse(sl[3], out t.startLevel);
            int.TryParse(sl[4], out t.endLevel);

		    msData.Add(t.key, t);
	    }
	    
    }

	/// <summary>
	/// Keeps rows whose key plus ":" starts with the joined prefix; Lis(1, 3) builds "1:3:", which
	/// matches "1:3" and "1:3:2" but not "1:30".
	/// </summary>
	public static List<LevelTemplate> Lis(params object[] keys)
	{
		Serialize();

		string p = "";
		foreach (var k in keys)
		{
			p = p + k + ":";
		}

		List<LevelTemplate> ret = new List<LevelTemplate>();
		foreach (var item in msData)
		{
			if((item.Key + ":").StartsWith(p)){
				ret.Add(item.Value);
			}
		}
		
		return ret;
	}
	public static Dictionary<string, LevelTemplate> Dic()
	{
		Serialize();

		return msData;
	}
	/// <summary>
	/// Tem("1:3") and Tem(1, 3) look up the same key; a miss returns null.
	/// </summary>
	public static LevelTemplate Tem(params object[] keys)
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

		LevelTemplate ret;
		if(msData.TryGetValue(key, out ret) == false)
		{
			return null;
		}
		return ret;
	}
}
