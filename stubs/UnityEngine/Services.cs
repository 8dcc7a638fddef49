// A stand-in for the Unity engine: input, time, saved settings, level loading, GUI, sound and
// physics. Nothing is drawn, played or simulated; what would be is recorded for the host.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// The host presses a button for one frame, and sets an axis that holds until it is changed.
	/// </summary>
	public static class Input
	{
		static List<string> pressedButtons = new List<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();

		public static bool GetButtonDown (string buttonName)
		{
			return pressedButtons.Contains(buttonName);
		}

		public static float GetAxis (string axisName)
		{
			float value;
			axes.TryGetValue(axisName, out value);
			return value;
		}

		public static void PressButton (string buttonName)
		{
			pressedButtons.Add(buttonName);
		}

		public static void SetAxis (string axisName, float value)
		{
			axes[axisName] = value;
		}

		internal static void endFrame ()
		{
			pressedButtons.Clear();
		}
	}

	public static class Time
	{
		public static float deltaTime { get { return 1f / 60; } }
		internal static float time;
	}

	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	/// <summary>
	/// Kept in PlayerPrefs.txt in the working directory, a key and its value a line, so that
	/// they outlast the program.
	/// </summary>
	public static class PlayerPrefs
	{
		const string path = "PlayerPrefs.txt";
		static Dictionary<string, string> values;

		static Dictionary<string, string> load ()
		{
			if (values == null)
			{
				values = new Dictionary<string, string>();
				foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
				{
					int tab = line.IndexOf('\t');
					values[line.Substring(0, tab)] = line.Substring(tab + 1);
				}
			}
			return values;
		}

		static void save ()
		{
			File.WriteAllLines(path, values.Select(pair => pair.Key + "\t" + pair.Value));
		}

		public static int GetInt (string key, int defaultValue)
		{
			return int.Parse(GetString(key, defaultValue.ToString()));
		}

		public static string GetString (string key, string defaultValue)
		{
			string value;
			return load().TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value)
		{
			SetString(key, value.ToString());
		}

		public static void SetString (string key, string value)
		{
			load()[key] = value;
			save();
		}

		public static void DeleteAll ()
		{
			load().Clear();
			save();
		}
	}

	public static class Application
	{
		/// <summary>
		/// Takes effect at the end of the frame, when the host is handed the name.
		/// </summary>
		public static void LoadLevel (string name)
		{
			Engine.levelToLoad = name;
		}
	}

	/// <summary>
	/// Records each label's text and each texture's name that the last OnGUI pass drew.
	/// </summary>
	public static class GUI
	{
		public static Matrix4x4 matrix;
		public static Color color;
		public static List<string> labels = new List<string>();
		public static List<string> textureNames = new List<string>();

		public static void Label (Rect position, string text, GUIStyle style)
		{
			labels.Add(text);
		}

		public static void DrawTexture (Rect position, Texture image)
		{
			textureNames.Add(image.name);
		}
	}

	/// <summary>
	/// The event that the OnGUI pass handles. The stand-in makes one pass a frame, a repaint.
	/// </summary>
	public class Event
	{
		public static Event current = new Event();
		public EventType type = EventType.Repaint;
	}

	public enum EventType
	{
		Repaint
	}

	public class GUIStyle
	{
		public Font font;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class Font : Object
	{
	}

	public class Texture : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		/// <summary>
		/// The name of each clip played, until the host clears it.
		/// </summary>
		public static List<string> playedClipNames = new List<string>();

		public void PlayOneShot (AudioClip clip)
		{
			playedClipNames.Add(clip.name);
		}
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// The sum of the forces added.
		/// </summary>
		public Vector3 force;

		public void AddForce (Vector3 force)
		{
			this.force = this.force + force;
		}
	}
}
