using System;
using UnityEngine;

/// <summary>
/// Plays the game from typed lines: key names (RightArrow, UpArrow, Escape...), "click COL ROW",
/// or an empty line to let a second pass. Escape or the end of input ends it.
/// </summary>
public static class Program {
	public static void Main() {
		bool quit = false;
		Application.quitting += () => quit = true;
		Scene.Build();
		Host.Frame(Scene.Step);
		Console.Write(Scene.View());
		string line;
		while (!quit && (line = Console.ReadLine()) != null) {
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) {
				Scene.Wait(1);
			}
			for (int i = 0; i < words.Length && !quit; i++) {
				KeyCode key;
				int column, row;
				if (words[i] == "click" && i + 2 < words.Length && int.TryParse(words[i + 1], out column) && int.TryParse(words[i + 2], out row)) {
					Scene.Click(column, row);
					i += 2;
				} else if (Enum.TryParse(words[i], out key) && Enum.IsDefined(key)) {
					Scene.Press(key);
				} else {
					Console.WriteLine("Unknown: " + words[i] + " (keys: UpArrow DownArrow LeftArrow RightArrow Escape; click COL ROW)");
				}
			}
			if (!quit) {
				Console.Write(Scene.View());
			}
		}
	}
}
