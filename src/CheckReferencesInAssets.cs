/*
 * A MonoBehaviour holding only static fields: three StringBuilders, a CSV file name and a shared
 * string list.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class CheckReferencesInAssets : MonoBehaviour
{
	public static StringBuilder sb;
	public static StringBuilder assetName;
	public static string saveFilePath = "ReferencesInAllAssets.csv";
	public static StringBuilder path;
	public static List<string> strings = new List<string>();
	

}
