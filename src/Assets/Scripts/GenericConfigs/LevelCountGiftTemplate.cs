/*
 * Keeps level-count gift rows in a static table keyed by the first field of each "%^%"-separated
 * record. The table is rebuilt only after SetSerializeCsv marks it stale, and each accessor calls
 * Serialize before it reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelCountGiftTemplate
{
    /// <summary>
    /// Shared by all lookups; it is cleared and refilled on every reparse.
    /// </summary>
    protected static Dictionary<string, LevelCountGiftTemplate> msData = new Dictionary<string, LevelCountGiftTemplate>();
    protected static string sCSV = "";
    protected static bool sInitialized = false;
    public string key;
    public string type;
    public string itemKey;
    public int coinNum;
    public int hintNum;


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

		    var t = new LevelCountGiftTemplate();

		    t.key = sl[0];
            t.type = sl[1];
            t.itemKey = sl[2];
            // Fields 3 and 4 are read as coin and then hint, the reverse of LaunchGiftTemplate.
            int.TryParse(sl[3], out t.coinNum);
            int.TryParse(sl[4], out t.hintNum);

		    // A repeated key makes Add throw.
		    msData.Add(t.key, t);
	    }
	    
    }

	public static List<LevelCountGiftTemplate> Lis(params object[] keys)
	{
		Serialize();

		string p = "";
		foreach (var k in keys)
		{
			p = p + k + ":";
		}

		List<LevelCountGiftTemplate> ret = new List<LevelCountGiftTemplate>();
		foreach (var item in msData)
		{
			if((item.Key + ":").StartsWith(p)){
				ret.Add(item.Value);
			}
		}
		
		return ret;
	}
	public static Dictionary<string, LevelCountGiftTemplate> Dic()
	{
		Serialize();

		return msData;
	}
	/// <summary>
	/// Joins the arguments with ":" into one key, so Tem(4, 2) looks up "4:2". An unknown key gives
	/// null, and calling with no arguments throws.
	/// </summary>
	public static LevelCountGiftTemplate Tem(params object[] keys)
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

		LevelCountGiftTemplate ret;
		if(msData.TryGetValue(key, out ret) == false)
		{
			return null;
		}
		return ret;
	}
}
