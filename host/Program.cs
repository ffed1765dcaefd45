// Host example: does the engine's part. Loads the scene, runs frames in simulated time, reads one command a line and prints what the screen would show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
  static Dictionary<string, string> dialogs = new Dictionary<string, string>();

  public static void Main()
  {
    CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
    CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    Start();
    string _line;
    while (!Application.QuitRequested && (_line = Console.ReadLine()) != null)
      Execute(_line);
  }

  /// <summary>
  /// Builds and loads the scene, then runs frames until no coroutine is left.
  /// </summary>
  public static void Start()
  {
    dialogs.Clear();
    Scene.Build();
    EngineLoop.Load();
    Settle();
  }

  /// <summary>
  /// One command; afterwards frames run until no coroutine is left, at most 60 simulated seconds.
  /// </summary>
  public static void Execute(string line)
  {
    string[] _words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
    if (_words.Length == 0 || _words[0].StartsWith("#"))
      return;

    Console.WriteLine("> " + line.Trim());
    GameAI _game = (GameAI)UnityEngine.Object.FindObjectOfType(typeof(GameAI));
    GameHubAI _hub = _game.GameHub;
    string _arg = _words.Length > 1 ? _words[1] : null;
    switch (_words[0])
    {
      case "press": Press(_arg); break;
      case "click": if (Find(_arg) == null) Console.WriteLine("no object " + _arg); else EngineLoop.Click(Find(_arg)); break;
      case "key": if (_arg == "escape") EngineLoop.PressKey(KeyCode.Escape); break;
      case "wait": EngineLoop.Run(float.Parse(_arg)); break;
      case "look": Look(_game); return;
      case "quit": Application.Quit(); return;
      case "hub":
        if (!_hub.isAuthenticated) { Console.WriteLine("hub: not signed in"); break; }
        if (_arg == "new") _hub.NewMatch(_words[2]);
        else if (_arg == "open") _hub.OpenMatch(_words[2]);
        else if (_arg == "quit") _hub.QuitMatch(_words[2]);
        else if (_arg == "decline") _hub.DeclineMatch(_words[2]);
        else if (_arg == "score") _hub.ShowScore();
        break;
      default: Console.WriteLine("unknown command: " + _words[0]); break;
    }
    Settle();
  }

  static void Settle()
  {
    EngineLoop.RunUntilIdle();
    foreach (ShowHideAI _dialog in Dialogs())
    {
      string _was;
      if (dialogs.TryGetValue(_dialog.name, out _was) && _was == _dialog.State) continue;
      if (_was != null || _dialog.State == "Shown") Console.WriteLine("[" + _dialog.name + " " + _dialog.State.ToLower() + "]");
      dialogs[_dialog.name] = _dialog.State;
    }
  }

  static IEnumerable<ShowHideAI> Dialogs()
  {
    foreach (Transform _child in GameObject.Find("UI Root (2D)").transform)
    {
      ShowHideAI _dialog = (ShowHideAI)_child.GetComponent(typeof(ShowHideAI));
      if (_dialog != null) yield return _dialog;
    }
  }

  /// <summary>
  /// An object by name, or by a path "a/b" from an object found by name.
  /// </summary>
  public static GameObject Find(string path)
  {
    string[] _parts = path.Split(new char[] { '/' }, 2);
    GameObject _go = GameObject.Find(_parts[0]);
    if (_go == null || _parts.Length == 1) return _go;
    Transform _child = _go.transform.Find(_parts[1]);
    return _child == null ? null : _child.gameObject;
  }

  /// <summary>
  /// A button's press: a disabled button, or one that is or sits in a hidden dialog, takes none;
  /// otherwise its messages go out in order, each to its target or else the button's own object.
  /// </summary>
  static void Press(string path)
  {
    GameObject _go = Find(path);
    if (_go == null) { Console.WriteLine("no object " + path); return; }
    UIButton _button = (UIButton)_go.GetComponent(typeof(UIButton));
    if (_button != null && !_button.isEnabled) { Console.WriteLine(path + " is disabled"); return; }
    for (Transform _t = _go.transform; _t != null; _t = _t.parent)
    {
      ShowHideAI _dialog = (ShowHideAI)_t.GetComponent(typeof(ShowHideAI));
      if (_dialog != null && _dialog.State == "Hidden") { Console.WriteLine(path + " is hidden"); return; }
    }
    foreach (ButtonMessage _message in _go.GetComponents(typeof(ButtonMessage)))
      (_message.Target != null ? _message.Target : _go).SendMessage(_message.Method);
  }

  static string Cards(Transform parent)
  {
    List<string> _cards = new List<string>();
    foreach (Transform _card in parent)
      _cards.Add(_card.name + (((CardAI)_card.GetComponent(typeof(CardAI))).Selected ? "*" : ""));
    return string.Join(" ", _cards);
  }

  /// <summary>
  /// The board: mode, round, whose turn, hands with selections (*), open cards, deck and discard
  /// counts, bridges with owners and highlights, islands with owners, points.
  /// </summary>
  static void Look(GameAI game)
  {
    Console.WriteLine("mode: " + game.Mode + "  round: " + game.CurrentRound + "  turn: " + game.CurrentPlayer.Color
      + " (" + game.CurrentPlayer.ProfileName + ")" + (game.Paused ? "  paused" : ""));
    foreach (Transform _player in game.Players.transform)
    {
      PlayerAI _playerAI = (PlayerAI)_player.GetComponent(typeof(PlayerAI));
      Console.WriteLine("hand " + _playerAI.Color + ": " + Cards(_player));
    }
    Console.WriteLine("open: " + Cards(game.OpenCards.transform));
    Console.WriteLine("deck: " + game.Deck.transform.childCount + "  discarded: " + game.Discarded.transform.childCount
      + (game.Discarded.Highlighted ? " (target)" : ""));
    List<string> _bridges = new List<string>();
    foreach (BridgeAI _bridge in game.BridgesController.Bridges)
      if (_bridge.Owner != "" || _bridge.Highlight.State != "")
        _bridges.Add(_bridge.IslandA + _bridge.IslandB + ":" + (_bridge.Owner == "" ? "free" : _bridge.Owner)
          + (_bridge.Highlight.State == "" ? "" : "(" + _bridge.Highlight.State + ")"));
    Console.WriteLine("bridges: " + string.Join(" ", _bridges));
    List<string> _islands = new List<string>();
    foreach (string _island in game.IslandsController.Islands)
      if (game.IslandsController.Owner(_island) != "")
        _islands.Add(_island + ":" + game.IslandsController.Owner(_island));
    Console.WriteLine("islands: " + string.Join(" ", _islands));
    Console.WriteLine("points: white " + game.ResultsController.Points["white"] + "  black " + game.ResultsController.Points["black"]);
  }
}
