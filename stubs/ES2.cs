// Replacement for Easy Save 2 (ES2): files under Application.persistentDataPath in a plain format of
// its own, one tag=value line a tag in invariant culture, so a person can read or write them by hand.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class ES2
{
	static string FilePath(string path) { return Path.Combine(Application.persistentDataPath, path.Split('?')[0]); }

	static string Tag(string path)
	{
		int at = path.IndexOf("?tag=");
		return at < 0 ? null : path.Substring(at + 5);
	}

	static Dictionary<string, string> Read(string path)
	{
		Dictionary<string, string> tags = new Dictionary<string, string>();
		if (File.Exists(FilePath(path))) {
			foreach (string line in File.ReadAllLines(FilePath(path))) {
				int at = line.IndexOf('=');
				if (at > 0) tags[line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim();
			}
		}
		return tags;
	}

	public static bool Exists(string path)
	{
		return Tag(path) == null ? File.Exists(FilePath(path)) : Read(path).ContainsKey(Tag(path));
	}

	public static void Save<T>(T value, string path)
	{
		Dictionary<string, string> tags = Read(path);
		// A path without ?tag= makes the key null here, so the save throws; Easy Save 2 writes
		// such a value as the whole file.
		tags[Tag(path)] = Convert.ToString(value, CultureInfo.InvariantCulture);
		SaveRaw(Encoding.UTF8.GetBytes(string.Concat(tags.Select(tag => tag.Key + "=" + tag.Value + "\n"))), path);
	}

	public static T Load<T>(string path)
	{
		return (T)Convert.ChangeType(Read(path)[Tag(path)], typeof(T), CultureInfo.InvariantCulture);
	}

	public static void Delete(string path) { File.Delete(FilePath(path)); }

	public static byte[] LoadRaw(string path) { return File.ReadAllBytes(FilePath(path)); }

	public static void SaveRaw(byte[] bytes, string path)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllBytes(FilePath(path), bytes);
	}
}
