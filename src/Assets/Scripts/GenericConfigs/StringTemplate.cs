/*
 * Maps string keys to display text, parsed from the Chinese or the default string table that
 * ConfigManager chose. Serialize rebuilds the table only when SetSerializeCsv has marked it stale.
 * Lookups then read from the static dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StringTemplate
{
    protected static Dictionary<string, StringTemplate> msData = new Dictionary<string, StringTemplate>();
    protected static string sCSV = "";
    protected static bool sInitialized = false;
    public string key;
    public string text;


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

		    var t = new StringTemplate();

		    t.key = sl[0];
            // Text is only the second field; any later "%^%" parts are dropped, so display text
            // cannot contain that separator.
            t.text = sl[1];

		    msData.Add(t.key, t);
	    }
	    
    }

	public static List<StringTemplate> Lis(params object[] keys)
	{
		Serialize();

		string p = "";
		foreach (var k in keys)
		{
			p = p + k + ":";
		}

		List<StringTemplate> ret = new List<StringTemplate>();
		foreach (var item in msData)
		{
			// Lis() with no arguments has an empty prefix and returns every string.
			if((item.Key + ":").StartsWith(p)){
				ret.Add(item.Value);
			}
		}
		
		return ret;
	}
	public static Dictionary<string, StringTemplate> Dic()
	{
		Serialize();

		return msData;
	}
	/// <summary>
	/// A missing key returns null rather than a fallback string, so callers must handle it.
	/// </summary>
	public static StringTemplate Tem(params object[] keys)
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

		StringTemplate ret;
		if(msData.TryGetValue(key, out ret) == false)
		{
			return null;
		}
		return ret;
	}
}
