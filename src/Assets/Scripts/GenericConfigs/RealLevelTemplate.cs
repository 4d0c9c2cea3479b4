/*
 * Parses real-level rows, each holding two integers and two image strings, into a static table
 * keyed by the first field. Parsing is deferred until a lookup finds the table stale.
 * SetSerializeCsv is what marks it stale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RealLevelTemplate
{
    protected static Dictionary<string, RealLevelTemplate> msData = new Dictionary<string, RealLevelTemplate>();
    protected static string sCSV = "";
    protected static bool sInitialized = false;
    public string key;
    public int realLevelA;
    public int realLevelB;
    public string ImgA;
    public string ImgB;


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
		    // Fields are read by position, so a record with fewer than five "%^%"-separated parts
		    // makes the indexing throw.
		    string[] sl = item.Split(new string[]{"%^%"}, System.StringSplitOptions.None);

		    var t = new RealLevelTemplate();

		    t.key = sl[0];
            int.TryParse(sl[1], out t.realLevelA);
            int.TryParse(sl[2], out t.realLevelB);
            // The image fields are stored as raw text, with no check that they name anything.
            t.ImgA = sl[3];
            t.ImgB = sl[4];

		    msData.Add(t.key, t);
	    }
	    
    }

	public static List<RealLevelTemplate> Lis(params object[] keys)
	{
		Serialize();

		string p = "";
		foreach (var k in keys)
		{
			p = p + k + ":";
		}

		List<RealLevelTemplate> ret = new List<RealLevelTemplate>();
		foreach (var item in msData)
		{
			// The ":" appended to the key lets an exact key such as "7" match the prefix "7:".
			if((item.Key + ":").StartsWith(p)){
				ret.Add(item.Value);
			}
		}
		
		return ret;
	}
	public static Dictionary<string, RealLevelTemplate> Dic()
	{
		Serialize();

		return msData;
	}
	/// <summary>
	/// Returns null when no row has the joined key.
	/// </summary>
	public static RealLevelTemplate Tem(params object[] keys)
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

		RealLevelTemplate ret;
		if(msData.TryGetValue(key, out ret) == false)
		{
			return null;
		}
		return ret;
	}
}
