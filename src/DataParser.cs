/*
 * Turns int, bool, list and dictionary data into flat strings and parses them back. Each element
 * is written followed by '|', so every string ends with a separator. The parsers split on '|' and
 * either skip or stop at empty pieces, and that is how the trailing separator is absorbed. Values
 * are written with their ToString, and the parsers read them back only as ints or "1"/other flags.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static class DataParser {
	static char innerSeparator='|';
	static char outSeparator=';';

	public static string IntMassToString(int[] mass){
		StringBuilder builder = new StringBuilder ();
		for (int i = 0; i < mass.Length; i++) {
			builder.Append (mass [i]);
			builder.Append (innerSeparator);
		}
		return builder.ToString ();
	}
	public static int[] StringToIntMass(string str){
		string[] strs = str.Split (new char[] {innerSeparator});
		List<int> nums = new List<int> ();
		for (int i = 0; i < strs.Length; i++) {
			// Empty pieces are skipped wherever they appear, so "1||2|" gives {1, 2}. A
			// non-numeric piece makes Convert.ToInt32 throw.
			if (strs [i] != string.Empty) {
				nums.Add (Convert.ToInt32 (strs [i]));
			}
		}
		return nums.ToArray();
	}

	public static string BoolMassToString(bool[] mass){
		StringBuilder builder = new StringBuilder ();
		for (int i = 0; i < mass.Length; i++) {
			builder.Append (mass[i] ? 1 : 0);
			builder.Append (innerSeparator);
		}
		return builder.ToString ();
	}
	public static bool[] StringToBoolMass(string str){
		string[] strs = str.Split (new char[] {innerSeparator});
		List<bool> values = new List<bool> ();
		for (int i = 0; i < strs.Length; i++) {
			if (strs [i] != string.Empty) {
				// Only the exact text "1" reads as true. Every other non-empty piece reads as
				// false.
				values.Add (strs[i]=="1" ? true : false);
			}
		}
		return values.ToArray();
	}

	/// <summary>
	/// Writes key|value| pairs in the dictionary's enumeration order, so an empty dictionary gives
	/// an empty string.
	/// </summary>
	public static string DictionaryToString<T,M>(Dictionary<T,M> dictionary) {
		StringBuilder builder = new StringBuilder ();
		foreach (KeyValuePair<T, M> p in dictionary) {
			builder.Append (p.Key);
			builder.Append (innerSeparator);
			builder.Append (p.Value);
			builder.Append (innerSeparator);
		}
		return builder.ToString ();
	}
	public static Dictionary<int,int> StringToDictionary(string str) {
		string[] strs = str.Split (new char[] { innerSeparator });
		Dictionary<int, int> dictionary = new Dictionary<int,int> ();
		// Reads two pieces at a time and stops at the first empty key, so "1|5|2|7|" gives {1:5,
		// 2:7}. A key with no value after it makes the parse throw, and a repeated key makes Add
		// throw.
		for(int i=0;i<strs.Length&&strs[i]!=string.Empty;i+=2)
			dictionary.Add (Convert.ToInt32 (strs [i]),Convert.ToInt32 (strs [i+1]));
		return dictionary;
	}

	public static string ListToString<T>(List<T> list) {
		StringBuilder builder = new StringBuilder ();
		foreach (T p in list) {
			builder.Append (p);
			builder.Append (innerSeparator);
		}
		return builder.ToString ();
	}
	public static List<int> StringToList(string str) {
		string[] strs = str.Split (new char[] { innerSeparator });
		List<int> list = new List<int> ();
		// Unlike StringToIntMass, this stops at the first empty piece instead of skipping it, so
		// "1||2|" gives only {1}.
		for(int i=0;i<strs.Length&&strs[i]!=string.Empty;i++)
			list.Add (Convert.ToInt32 (strs [i]));
		return list;
	}
}
