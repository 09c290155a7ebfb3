// Stand-in for Unity's engine services: Time, Input, Screen, Application, PlayerPrefs, Resources, Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public const float frame = 1f / 60f;
		public static float timeScale = 1f;
		/// <summary>
		/// Always 1/60 second times timeScale, unlike Unity, where deltaTime is the measured length
		/// of the last frame.
		/// </summary>
		public static float deltaTime => frame * timeScale;
		public static float time { get; internal set; }
	}

	public enum KeyCode { None, Escape, Delete, LeftControl, LeftShift }

	public static class Input
	{
		internal static HashSet<string> held = new HashSet<string>(), down = new HashSet<string>();
		internal static bool mouseDown;
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetKey(KeyCode key) => held.Contains(key.ToString().ToLowerInvariant());
		public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString().ToLowerInvariant());
		public static bool GetKeyDown(string name) => down.Contains(name.ToLowerInvariant());
	}

	public static class Screen
	{
		public static int width = 720, height = 1280;
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public enum SystemLanguage { English, Japanese }

	public static class Application
	{
		public static int targetFrameRate = -1;
		/// <summary>
		/// Taken from the LANG environment variable and limited to English or Japanese, unlike
		/// Unity, which reports the operating system language.
		/// </summary>
		public static SystemLanguage systemLanguage =>
			(Environment.GetEnvironmentVariable("LANG") ?? string.Empty).StartsWith("ja") ? SystemLanguage.Japanese : SystemLanguage.English;
		public static string persistentDataPath => Environment.GetEnvironmentVariable("UNITY_DATA_PATH") is string p && p != string.Empty ? p
			: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Program");
		/// <summary>
		/// Only prints the address; Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("open: " + url);
		public static void Quit() => Host.quit = true;
	}

	public class PlayerPrefsException : Exception
	{
		public PlayerPrefsException(string message) : base(message) { }
	}

	// strings kept in a file under persistentDataPath
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Dictionary<string, string> Prefs
		{
			get
			{
				if(prefs == null){
					prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				}
				return prefs;
			}
		}
		internal static void Forget() => prefs = null;
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var s) ? s : defaultValue;
		public static void SetString(string key, string value) => Prefs[key] = value;
		public static void DeleteAll() => Prefs.Clear();
		public static void Save()
		{
			try{
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
			}catch(IOException e){
				throw new PlayerPrefsException(e.Message);
			}
		}
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class AudioClip : Object { }

	public static class Resources
	{
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static string Dir => Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			if(prefabs.TryGetValue(path, out var go)) return type.IsInstanceOfType(go) ? go : null;
			if(type.IsAssignableFrom(typeof(TextAsset))){
				foreach(var ext in new[] { ".csv", ".txt", ".tmx" }){
					string f = Path.Combine(Dir, path + ext);
					if(File.Exists(f)) return new TextAsset(File.ReadAllText(f));
				}
			}
			if(type.IsAssignableFrom(typeof(Sprite)) && File.Exists(Path.Combine(Dir, path + ".png"))){
				if(!loaded.TryGetValue(path, out var s)) loaded[path] = s = new Sprite(Path.GetFileName(path));
				return s;
			}
			return null;
		}

		// a sheet cut into 16x16 cells, row by row from the top left
		public static T[] LoadAll<T>(string path) where T : Object
		{
			// Cuts cells by the width and height read from the PNG header, unlike Unity, which
			// returns the sprites set in the import settings.
			string f = Path.Combine(Dir, path + ".png");
			if(typeof(T) != typeof(Sprite) || !File.Exists(f)) return new T[0];
			var head = new byte[24];
			using(var s = File.OpenRead(f)) s.ReadExactly(head, 0, 24);
			int w = head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19];
			int h = head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23];
			var cells = new T[(w / 16) * (h / 16)];
			for(int i = 0; i < cells.Length; i++) cells[i] = (T)(Object)new Sprite(Path.GetFileName(path) + "_" + i);
			return cells;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
	}
}
