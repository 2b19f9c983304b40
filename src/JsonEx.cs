/*
 * Wraps JsonFx's JsonWriter and JsonReader to turn a flat string-to-string dictionary into JSON
 * text and back, with no extra processing.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using JsonFx.IO;

// Json Serialize, Deserialize curstom Proxy
public class JsonEx : MonoBehaviour
{
	
	public static string Write(Dictionary<string, string> dic)
	{
		return JsonWriter.Serialize(dic);
	}
	
	public static Dictionary<string, string> Read(string json)
	{
		return JsonReader.Deserialize<Dictionary<string, string>>(json);
	}
}
