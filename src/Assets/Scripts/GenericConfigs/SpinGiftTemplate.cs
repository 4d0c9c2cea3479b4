/*
 * Parses spin-gift rows into a static table keyed by the first field, with a float ratio, an item
 * key and hint and coin counts. The table is filled lazily: Serialize runs on each lookup but
 * parses only when the stored text is marked stale. ConfigManager supplies the text on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpinGiftTemplate
{
    protected static Dictionary<string, SpinGiftTemplate> msData = new Dictionary<string, SpinGiftTemplate>();
    protected static string sCSV = "";
    protected static bool sInitialized = false;
    public string key;
    public string type;
    public float ratio;
    public string itemKey;
    public int hintNum;
    public int coinNum;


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

	    // A trailing "%-%" would leave an empty final record, and indexing past sl[0] on it
	    // throws.
	    string[] items = sCSV.Split(new string[]{"%-%"}, System.StringSplitOptions.None);
	    foreach (var item in items)
	    {
		    string[] sl = item.Split(new string[]{"%^%"}, System.StringSplitOptions.None);

		    var t = new SpinGiftTemplate();

		    t.key = sl[0];
            t.type = sl[1];
            // The ratio is parsed with the invariant culture, so "0.25" always reads as 0.25; text
            // that does not parse leaves 0.
            float.TryParse(sl[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out t.ratio);
            t.itemKey = sl[3];
            int.TryParse(sl[4], out t.hintNum);
            int.TryParse(sl[5], out t.coinNum);

		    msData.Add(t.key, t);
	    }
	    
    }

	public static List<SpinGiftTemplate> Lis(params object[] keys)
	{
		Serialize();

		string p = "";
		foreach (var k in keys)
		{
			p = p + k + ":";
		}

		List<SpinGiftTemplate> ret = new List<SpinGiftTemplate>();
		foreach (var item in msData)
		{
			if((item.Key + ":").StartsWith(p)){
				ret.Add(item.Value);
			}
		}
		
		return ret;
	}
	public static Dictionary<string, SpinGiftTemplate> Dic()
	{
		Serialize();

		return msData;
	}
	/// <summary>
	/// Arguments are joined with ":"; Tem(2, 1) finds the row keyed "2:1" or returns null.
	/// </summary>
	public static SpinGiftTemplate Tem(params object[] keys)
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

		SpinGiftTemplate ret;
		if(msData.TryGetValue(key, out ret) == false)
		{
			return null;
		}
		return ret;
	}
}
