// Stand-in for the game engine's value types and services (UnityEngine): vectors, colours, textures, sound, camera, input, physics, preferences.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public struct Vector3
  {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).x * (a - b).x + (a - b).y * (a - b).y + (a - b).z * (a - b).z < 1e-9f; }
    public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
    public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
    public override int GetHashCode() { return 0; }
  }

  public struct Quaternion
  {
    public static Quaternion identity { get { return new Quaternion(); } }
  }

  public struct Color
  {
    /// <summary>
    /// The components are dropped; Unity's Color keeps r, g and b, with alpha 1.
    /// </summary>
    public Color(float r, float g, float b) { }
  }

  public class Texture2D : Object
  {
    public Texture2D(int width, int height) { }
  }

  public class AudioClip : Object
  {
    public float length;
    /// Stand-in only: a silent clip of the given length.
    public AudioClip(string name, float length) { this.name = name; this.length = length; }
  }

  public class AudioSource : Behaviour
  {
    public AudioClip clip;
    public bool loop;
    public float volume = 1;
    /// <summary>
    /// Stays true after Play even past the clip's length; Unity's isPlaying is read-only and turns
    /// false when a non-looping clip ends.
    /// </summary>
    public bool isPlaying;
    string heard;

    public void Play() { isPlaying = true; }
    public void Pause() { isPlaying = false; }

    /// The speaker's stand-in: after each frame, prints the clip when what is heard of it changed.
    internal void Speak()
    {
      string _now = clip == null ? null : (!isPlaying ? "sound paused: " : volume == 0 ? "sound silent: " : "sound: ") + clip.name;
      if (_now != heard) Console.WriteLine(_now);
      heard = _now;
    }
    public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1); }
    public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { Console.WriteLine("sound: " + clip.name); }
  }

  public struct Ray { }

  public struct RaycastHit
  {
    public Collider collider;
  }

  public class Collider : Component { }

  public class Camera : Behaviour
  {
    /// <summary>
    /// Any camera on an active object counts; Unity's Camera.main is the first enabled camera
    /// tagged MainCamera.
    /// </summary>
    public static Camera main { get { return (Camera)Object.FindObjectOfType(typeof(Camera)); } }
    public Ray ScreenPointToRay(Vector3 position) { return new Ray(); }
  }

  public static class Physics
  {
    /// Hits the collider of the object the host clicked in this frame.
    public static bool Raycast(Ray ray, out RaycastHit hit, float distance)
    {
      hit = new RaycastHit();
      // The ray and distance are ignored; the hit is the object clicked this frame, unlike Unity,
      // which casts against colliders.
      if (!Input.clicked || !Input.clicked.activeInHierarchy) return false;
      hit.collider = Input.clicked.GetComponent<Collider>();
      return hit.collider;
    }
  }

  public enum KeyCode { None, Escape }

  public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

  public struct Touch
  {
    public TouchPhase phase;
  }

  public static class Input
  {
    internal static KeyCode key;
    internal static GameObject clicked;
    /// <summary>
    /// No touches ever exist here, and the mouse always sits at the origin.
    /// </summary>
    public static int touchCount { get { return 0; } }
    public static Vector3 mousePosition { get { return Vector3.zero; } }
    public static Touch GetTouch(int index) { return new Touch(); }
    public static bool GetKeyDown(KeyCode k) { return k != KeyCode.None && key == k; }
    public static bool GetMouseButtonDown(int button) { return button == 0 && clicked; }
  }

  public enum SystemLanguage { Dutch, English, French, German }

  public static class Application
  {
    public static bool QuitRequested;

    public static SystemLanguage systemLanguage
    {
      get
      {
        string _lang = Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
        if (_lang.StartsWith("nl")) return SystemLanguage.Dutch;
        if (_lang.StartsWith("de")) return SystemLanguage.German;
        if (_lang.StartsWith("fr")) return SystemLanguage.French;
        return SystemLanguage.English;
      }
    }

    public static void Quit() { QuitRequested = true; }
  }

  /// Keeps values in memory; with the setting PLAYERPREFS naming a file, reads it at start and writes it after each change.
  public static class PlayerPrefs
  {
    static Dictionary<string, string> values;
    static string File { get { return Environment.GetEnvironmentVariable("PLAYERPREFS"); } }

    static Dictionary<string, string> Values
    {
      get
      {
        if (values != null) return values;
        values = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(File) && System.IO.File.Exists(File))
          foreach (string _line in System.IO.File.ReadAllLines(File))
            if (_line.Contains("=")) values[_line.Substring(0, _line.IndexOf('='))] = Uri.UnescapeDataString(_line.Substring(_line.IndexOf('=') + 1));
        return values;
      }
    }

    static void Changed()
    {
      if (string.IsNullOrEmpty(File)) return;
      List<string> _lines = new List<string>();
      foreach (KeyValuePair<string, string> _e in Values) _lines.Add(_e.Key + "=" + Uri.EscapeDataString(_e.Value));
      System.IO.File.WriteAllLines(File, _lines);
    }

    public static bool HasKey(string key) { return Values.ContainsKey(key); }
    public static int GetInt(string key) { return HasKey(key) ? int.Parse(Values[key]) : 0; }
    public static string GetString(string key) { return HasKey(key) ? Values[key] : string.Empty; }
    public static void SetInt(string key, int value) { Values[key] = value.ToString(); Changed(); }
    public static void SetString(string key, string value) { Values[key] = value; Changed(); }
    public static void DeleteKey(string key) { Values.Remove(key); Changed(); }
    public static void DeleteAll() { Values.Clear(); Changed(); }
  }

  public struct Resolution
  {
    public int width;
  }

  public static class Screen
  {
    /// <summary>
    /// The width is fixed here; Unity reports the display's actual resolution.
    /// </summary>
    public static Resolution currentResolution { get { return new Resolution { width = 1024 }; } }
  }

  public static class Resources
  {
    public static void UnloadUnusedAssets() { }
  }

  public static class Debug
  {
    public static void Log(object message) { Console.Error.WriteLine(message); }
  }

  public static class Random
  {
    static System.Random generator = new System.Random();
    public static void InitState(int seed) { generator = new System.Random(seed); }
    public static int Range(int min, int max) { return min >= max ? min : generator.Next(min, max); }
  }
}
