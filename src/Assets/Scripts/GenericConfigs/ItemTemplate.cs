/*
 * Parses one config text into ItemTemplate rows and serves them by key. Records are split on "%-%"
 * and fields on "%^%", and the first field of a row is its dictionary key. Lis, Dic and Tem each
 * call Serialize first, which parses only when the table is stale and gets the text through
 * ConfigManager if it has not been loaded yet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemTemplate
{
    protected static Dictionary<string, ItemTemplate> msData = new Dictionary<string, ItemTemplate>();
    protected static string sCSV = "";
    protected static bool sInitialized = false;
    public string key;
    public string name;
    public int LockType;
    public string purchaseKey;
    public string cost;
    public int coin;
    public string giftFrom;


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

		// Runs after the flag is set: when this call triggers the load, its SetSerializeCsv fills
		// sCSV before the split below but clears the flag again, so the next lookup parses once
		// more.
		ConfigManager.Initialize();
		
		msData.Clear();

	    string[] items = sCSV.Split(new string[]{"%-%"}, System.StringSplitOptions.None);
	    foreach (var item in items)
	    {
		    string[] sl = item.Split(new string[]{"%^%"}, System.StringSplitOptions.None);

		    var t = new ItemTemplate();

		    t.key = sl[0];
            t.name = sl[1];
            // A blank or non-numeric LockType or coin leaves the field at 0.
            int.TryParse(sl[2], out t.LockType);
            t.purchaseKey = sl[3];
            t.cost = sl[4];
            int.TryParse(sl[5], out t.coin);
            t.giftFrom = sl[6];

		    msData.Add(t.key, t);
	    }
	    
    }

	public static List<ItemTemplate> Lis(params object[] keys)
	{
		Serialize();

		string p = "";
		foreach (var k in keys)
		{
			p = p + k + ":";
		}

		List<ItemTemplate> ret = new List<ItemTemplate>();
		foreach (var item in msData)
		{
			if((item.Key + ":").StartsWith(p)){
				ret.Add(item.Value);
			}
		}
		
		return ret;
	}
	public static Dictionary<string, ItemTemplate> Dic()
	{
		Serialize();

		return msData;
	}
	public static ItemTemplate Tem(params object[] keys)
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

		ItemTemplate ret;
		if(msData.TryGetValue(key, out ret) == false)
		{
			return null;
		}
		return ret;
	}
}
