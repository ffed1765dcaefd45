using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the host's scene: starts it with a fixed shuffle and runs host commands, keeping what
/// they print.
/// </summary>
public class Host : IDisposable
{
  public StringWriter Output = new StringWriter();
  TextWriter original = Console.Out;

  /// <summary>
  /// A new empty folder for the game service.
  /// </summary>
  public static void NewHubFolder()
  {
    Environment.SetEnvironmentVariable("GAMEHUB_DIR", Path.Combine(Path.GetTempPath(), "hub-" + Guid.NewGuid()));
  }

  public Host(int seed = 1, string player = null)
  {
    if (Environment.GetEnvironmentVariable("GAMEHUB_DIR") == null)
      NewHubFolder();
    Environment.SetEnvironmentVariable("GAMEHUB_PLAYER", player);
    Console.SetOut(Output);
    CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
    CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    PlayerPrefs.DeleteAll();
    UnityEngine.Random.InitState(seed);
    Program.Start();
  }

  /// <summary>
  /// A scene with a single-player game started.
  /// </summary>
  public static Host Started()
  {
    Host h = new Host();
    h.Run("press DialogTitle/ButtonSinglePlayer");
    return h;
  }

  /// <summary>
  /// From the title to the games list.
  /// </summary>
  public static string[] ToGamesList = { "press DialogTitle/ButtonTwoPlayers", "press DialogMultiplayer/ButtonGamesList" };

  public GameAI Game { get { return (GameAI)UnityEngine.Object.FindObjectOfType(typeof(GameAI)); } }

  public T Get<T>(string name) where T : Component { return (T)Program.Find(name).GetComponent(typeof(T)); }

  /// <summary>
  /// Runs the commands and gives what they printed.
  /// </summary>
  public string Run(params string[] commands)
  {
    int _start = Output.GetStringBuilder().Length;
    foreach (string _command in commands)
      Program.Execute(_command);
    return Output.ToString().Substring(_start);
  }

  public void Dispose()
  {
    Console.SetOut(original);
    Assert.Empty(EngineLoop.Errors);
  }
}

public static class Scenes
{
  public static PlayerAI White(this Host h) { return h.Get<PlayerAI>("1White"); }

  public static PlayerAI Black(this Host h) { return h.Get<PlayerAI>("2Black"); }

  public static CardAI Card(this Host h, string name) { return h.Get<CardAI>("Card" + name); }

  public static BridgeAI Bridge(this Host h, string pair) { return h.Get<BridgeAI>("Bridge" + pair); }

  /// <summary>
  /// Moves every card of the parent to another parent (the deck by default).
  /// </summary>
  public static void Empty(this Host h, Component parent, Component to = null)
  {
    foreach (Transform _card in parent.transform.Cast<Transform>().ToArray())
    {
      _card.parent = (to ?? h.Game.Deck).transform;
      ((CardAI)_card.GetComponent(typeof(CardAI))).CardStatus = to == h.Game.Discarded ? "Discarded" : "Deck";
    }
  }

  /// <summary>
  /// Gives the player exactly these cards, e.g. "A1".
  /// </summary>
  public static void SetHand(this Host h, PlayerAI player, params string[] cards)
  {
    h.Empty(player);
    foreach (string _name in cards)
    {
      CardAI _card = h.Card(_name);
      _card.transform.parent = player.transform;
      _card.CardStatus = "PlayerCard";
    }
  }

  /// <summary>
  /// Builds these bridges for the colour, without the rule being checked.
  /// </summary>
  public static void Build(this Host h, string color, params string[] pairs)
  {
    foreach (string _pair in pairs)
      h.Bridge(_pair).ShowStick(color, false);
  }
}
