using System;
using System.Text;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// Runs the game as the engine would: the first scene, the frame loop, and typed commands that
	/// stand in for the touch screen.
	/// </summary>
	public static class Game
	{
		/// <summary>Frames run after each command (five seconds of game time), so that the game settles.</summary>
		public static int SettleFrames = 150;

		public static bool HasQuit { get; private set; }

		const string Help = "commands: click <object> | input <object> <text> | touch left|right | show | frames <n> | pause | resume [<seconds away>] | quit\n";

		/// <summary>The phone is in the background: no frames run until resume.</summary>
		static bool paused;

		/// <summary>Loads the first scene and points the game at the server, as ServerSelect does.</summary>
		public static void Start(string serverUrl)
		{
			HasQuit = false;
			paused = false;
			Application.SceneLoader = Scenes.Build;
			Application.QuitHandler = delegate { HasQuit = true; };
			// One seed, so that a run's stages, tile groups and enemies come the same way each time.
			UnityEngine.Random.seed = 1;
			Scenes.Build("Intro");
			Application.loadedLevelName = "Intro";
			Telreto.FxR.Api.ApiManager.Instance.DefaultServerUrl = serverUrl;
			WWW.BaseAddress = new Uri(serverUrl.TrimEnd('/') + "/");
		}

		public static string Settle()
		{
			return Frames(SettleFrames);
		}

		static string Frames(int count)
		{
			for (int i = 0; i < count && !HasQuit && !paused; i++) PlayerLoop.RunFrame();
			return "";
		}

		/// <summary>Runs one command line and returns what it prints.</summary>
		public static string Execute(string line)
		{
			string[] words = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			string command = words.Length > 0 ? words[0] : "";
			GameObject target = words.Length > 1 ? Find(words[1]) : null;
			if ((command == "click" || command == "input") && words.Length > 1 && target == null)
				return "no active object '" + words[1] + "'\n";
			switch (command)
			{
			case "click":
				if (words.Length != 2) break;
				// A button whose collider is off takes no touch, as NGUI's raycast misses it.
				if (target.GetComponent<Collider>() != null && !target.GetComponent<Collider>().enabled) return "'" + words[1] + "' is disabled\n";
				// What NGUI's button scripts do on a touch: the object gets the OnClick message.
				target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				return Settle();
			case "input":
				if (words.Length != 3 || target.GetComponent<UIInput2>() == null) break;
				target.GetComponent<UIInput2>().Submit(words[2]);
				return Settle();
			case "touch":
				if (words.Length != 2 || words[1] != "left" && words[1] != "right") break;
				// A new touch on that half of the screen for one frame (in a run: left jumps, right attacks).
				Touch touch = new Touch();
				touch.phase = TouchPhase.Began;
				touch.position = new Vector2(Screen.width * (words[1] == "left" ? 0.25f : 0.75f), Screen.height * 0.5f);
				Input.touches = new Touch[] { touch };
				PlayerLoop.RunFrame();
				Input.touches = new Touch[0];
				return "";
			case "show":
				return Show();
			case "frames":
				int count;
				if (words.Length != 2 || !int.TryParse(words[1], out count)) break;
				return Frames(count);
			case "pause":
			case "resume":
				// The phone sends the app to the background or back: every active object gets OnApplicationPause.
				int away = 0;
				if (paused == (command == "pause") || words.Length > 2 || words.Length == 2 && (command == "pause" || !int.TryParse(words[1], out away))) break;
				PlayerLoop.PassRealtime(away);
				paused = command == "pause";
				foreach (GameObject gameObject in GameObject.FindObjectsOfType(typeof(GameObject)))
					gameObject.SendMessage("OnApplicationPause", paused, SendMessageOptions.DontRequireReceiver);
				return Settle();
			case "quit":
				HasQuit = true;
				return "";
			}
			return Help;
		}

		/// <summary>The named active object; "name#n" is the n-th active object of that name (rows of a list share one).</summary>
		static GameObject Find(string name)
		{
			int hash = name.LastIndexOf('#'), index;
			if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out index)) return GameObject.Find(name);
			foreach (GameObject found in GameObject.FindObjectsOfType(typeof(GameObject)))
				if (found.name == name.Substring(0, hash) && --index == 0) return found;
			return null;
		}

		/// <summary>The scene's active objects as a tree, with the texts of their labels and the names of their sprites.</summary>
		static string Show()
		{
			StringBuilder text = new StringBuilder("scene " + Application.loadedLevelName + "\n");
			foreach (GameObject gameObject in GameObject.FindObjectsOfType(typeof(GameObject)))
				if (gameObject.transform.parent == null && gameObject.name != "Essential Check") Show(gameObject.transform, 1, text);
			return text.ToString();
		}

		/// <summary>Prints an object where it shows something, holds something that does, or is an open page or popup.</summary>
		static bool Show(Transform transform, int depth, StringBuilder text)
		{
			if (!transform.gameObject.activeSelf) return false;
			StringBuilder line = new StringBuilder(new string(' ', depth * 2) + transform.name);
			UILabel2 label = transform.GetComponent<UILabel2>();
			if (label != null && label.enabled) line.Append(" \"" + label.text + "\"");
			EasyFontTextMesh easyFont = transform.GetComponent<EasyFontTextMesh>();
			if (easyFont != null && easyFont.enabled) line.Append(" \"" + easyFont.Text + "\"");
			UIInput2 input = transform.GetComponent<UIInput2>();
			if (input != null) line.Append(" input \"" + input.text + "\"");
			UISprite sprite = transform.GetComponent<UISprite>();
			if (sprite != null && sprite.enabled) line.Append(" [" + sprite.spriteName + "]");
			bool shown = line.Length > depth * 2 + transform.name.Length
				|| transform.parent != null && (transform.parent.name == "Page" || transform.parent.name == "Popup");
			StringBuilder children = new StringBuilder();
			foreach (Transform child in transform) shown |= Show(child, depth + 1, children);
			if (shown) text.Append(line).Append('\n').Append(children);
			return shown;
		}
	}
}
