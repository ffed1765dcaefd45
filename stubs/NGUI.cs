// Stand-in for the UI package (NGUI): labels, buttons, sprites, textures, its tools and the localization table.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// The text renderer's stand-in: a change of text prints the object's name and the text.
public class UILabel : MonoBehaviour
{
  string _text = string.Empty;

  public string text
  {
    get { return _text; }
    set
    {
      if (_text == value) return;
      _text = value;
      Console.WriteLine(name + ": " + value);
    }
  }
}

public class UIButton : MonoBehaviour
{
  public bool isEnabled = true;
}

public class UISprite : MonoBehaviour
{
  public string spriteName;
}

public class UITexture : MonoBehaviour
{
  public Texture2D mainTexture;
}

public static class NGUITools
{
  public static float soundVolume = 1;

  public static void SetActive(GameObject go, bool state) { go.SetActive(state); }
}

/// Reads Localization.csv (KEY and one column a language) from the program's folder.
public static class Localization
{
  public static string language = "English";
  static Dictionary<string, string[]> table;
  static string[] languages;

  public static string Get(string key)
  {
    if (table == null) Load();
    int _column = Array.IndexOf(languages, language);
    string[] _row;
    if (_column < 1 || !table.TryGetValue(key, out _row) || _row.Length <= _column || _row[_column] == string.Empty) return key;
    return _row[_column];
  }

  static void Load()
  {
    table = new Dictionary<string, string[]>();
    string[] _lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Localization.csv"));
    languages = Split(_lines[0]);
    for (int i = 1; i < _lines.Length; i++)
    {
      string[] _row = Split(_lines[i]);
      if (_row[0] != string.Empty) table[_row[0]] = _row;
    }
  }

  /// One CSV row: fields split on commas, a quoted field may hold commas and doubled quotes.
  static string[] Split(string line)
  {
    List<string> _fields = new List<string>();
    string _field = string.Empty;
    bool _quoted = false;
    for (int i = 0; i < line.Length; i++)
    {
      char _ch = line[i];
      if (_ch == '"' && _quoted && i + 1 < line.Length && line[i + 1] == '"') { _field += '"'; i++; }
      else if (_ch == '"') _quoted = !_quoted;
      else if (_ch == ',' && !_quoted) { _fields.Add(_field); _field = string.Empty; }
      else _field += _ch;
    }
    _fields.Add(_field);
    return _fields.ToArray();
  }
}
