// Stand-in for the Localizatron package, used to run the game outside Unity.
using System;
using System.Collections.Generic;
using System.IO;

public class Localizatron {
	public static Localizatron Instance { get; } = new();
	public string language = "en";
	string loaded;
	Dictionary<string, string> table = new();

	public string Translate(string key) {
		if (loaded != language) {
			loaded = language;
			table.Clear();
			var file = Path.Combine(AppContext.BaseDirectory, "Languages", language + ".txt");
			if (File.Exists(file))
				foreach (var line in File.ReadAllLines(file))
					if (line.Split('\t', 2) is [var k, var v]) table[k] = v;
		}
		return table.TryGetValue(key, out var s) ? s : key;
	}
}
