/*
 * Runs the game from the console. It builds the scene and runs one frame so that every behaviour
 * wakes and starts. Then, for each line read, it presses that button (or none for an empty line),
 * runs a second of frames, and prints what was heard, drawn and the player's state. Level loads
 * come back through loadLevel, which rebuilds "main" and ends the game on any other name.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Does the engine's part: builds the scene, runs its frames, and presses the buttons typed, one a
/// line.
/// </summary>
public static class Program
{
	/// <summary>
	/// These are the only lines accepted besides an empty one, and each is passed unchanged to
	/// Input.PressButton.
	/// </summary>
	static string[] buttons = { "Forward", "Backward", "Left", "Right", "Fire", "Surrender", "Sprint", "Law", "Arrest" };
	static bool isAtMainMenu;

	static void Main ()
	{
		// This must be set before the first frame, because RunFrame calls onLoadLevel unchecked
		// whenever a level has been requested.
		Engine.onLoadLevel = loadLevel;
		Scene.build();
		Engine.RunFrame();

		string line;
		// ReadLine gives null at the end of input, which ends the program.
		while ((line = System.Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line != string.Empty && !buttons.Contains(line))
			{
				System.Console.WriteLine("Buttons: " + string.Join(", ", buttons) + "; an empty line only lets a second pass.");
				continue;
			}

			// Cleared per pass so report lists only this second's sounds; the GUI records are
			// cleared by RunFrame itself and show the last frame.
			AudioSource.playedClipNames.Clear();
			if (line != string.Empty)
			{
				Input.PressButton(line);
			}
			// One second of frames, the first with the button pressed.
			for (int frame = 0; frame * Time.deltaTime < 1f; frame++)
			{
				Engine.RunFrame();
				// A level request is handled at the end of RunFrame, so this is checked after each
				// frame. Returning matters: Engine.Clear has already emptied the objects, so
				// report would find no Player.
				if (isAtMainMenu)
				{
					System.Console.WriteLine("The main menu is reached; the game ends.");
					return;
				}
			}
			report();
		}
	}

	static void loadLevel(string levelName)
	{
		if (levelName == "main")
		{
			Scene.build();
		}
		else
		{
			isAtMainMenu = true;
		}
	}

	static void report()
	{
		// Looked up anew on every report, since loading "main" replaces the Player object.
		PlayerControl player = GameObject.Find("Player").GetComponent<PlayerControl>();

		System.Console.WriteLine("Sounds: " + string.Join(", ", AudioSource.playedClipNames));
		foreach (string label in GUI.labels)
		{
			System.Console.WriteLine("Label: " + label);
		}
		// Repeats are counted, so a texture drawn three times in the last frame prints as its name
		// and "x3".
		System.Console.WriteLine("Drawn: " + string.Join(", ", GUI.textureNames.GroupBy(name => name).Select(group => group.Key + " x" + group.Count())));
		System.Console.WriteLine("Tile (" + player.xIndex + ", " + player.yIndex + ") facing " + player.playerFacing
		                         + ", health " + player.currentHealth + "/" + player.maxHealth
		                         + ", ammo " + player.currentAmmo + "/" + player.maxAmmo
		                         + ", bullhorns " + player.currentBullhorns + "/" + player.maxBullhorns
		                         + ", action points " + player.currentActionPoints + ", level " + player.level + ", turn " + player.turn);
	}
}
