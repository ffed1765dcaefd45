using System.Linq;
using UnityEngine;
using Xunit;

public class SavedStateTests
{
  static string Board(Host h)
  {
    return h.Run("look") + string.Join(",", h.Game.Deck.transform.Cast<Transform>().Select(c => c.name));
  }

  [Fact]
  public void AStateLoadsIntoAFreshScene()
  {
    string _state, _board;
    using (Host h = new Host(5))
    {
      h.Run("press Game StartSinglePlayer", "press ButtonEndTurn EndTurn");
      h.Empty(h.Game.Deck, h.Game.Discarded);
      h.Empty(h.Game.OpenCards, h.Game.Discarded);
      h.Game.ResultsController.AddPoints("black", 1);
      h.Run("press Game StartNewRound");
      h.Build("white", "AB", "AE");
      h.Game.Rules.CheckRules();
      h.Black().PlayerID = "G:123";
      _board = Board(h);
      _state = h.Game.GameStateManager.GetState(h.Game.ReplaySteps);
    }

    using (Host h = new Host(9))
    {
      h.Game.GameStateManager.SetState(_state);
      Assert.Equal(_board, Board(h));
      Assert.Equal("G:123", h.Black().PlayerID);
      Assert.Equal("YOU", h.White().ProfileName);
      Assert.Equal("white", h.Game.IslandsController.Owner("A"));
    }
  }

  [Fact]
  public void TheGameIsSavedWhenWhitesTurnStarts()
  {
    using (Host h = new Host())
    {
      h.Run("press Game StartSinglePlayer");
      PlayerPrefs.DeleteKey("AutoSave");
      h.Run("press ButtonEndTurn EndTurn");
      string _saved = PlayerPrefs.GetString("AutoSave");
      Assert.Contains("CurrentPlayer:1White", _saved);

      string _game = _saved.Split('\n')[0].Replace("CurrentRound:1", "CurrentRound:3").Replace("Mode:SinglePlayer", "");
      h.Game.Deserialize(h.Game.GameStateManager.String2Hash(_game));
      Assert.Equal(1, h.Game.CurrentRound);
    }
  }

  [Fact]
  public void LoadingAMatchReplaysItsSteps()
  {
    using (Host h = new Host(1, "alice"))
    {
      h.Run("hub new bob");
      string _card = h.White().transform.GetChild(0).name;
      string _island = h.Card(_card.Substring(4)).CardName;
      BridgeAI _bridge = h.Game.BridgesController.Bridges.First(b => b.Touches(_island));
      string _steps = "C" + _card + ",HHighlight" + _bridge.IslandA + _bridge.IslandB + ",E";

      h.Game.StartCoroutine(h.Game.GameStateManager.LoadMatch(h.Game.GameStateManager.BaseState + _steps));
      EngineLoop.RunUntilIdle();
      Assert.Contains(h.Game.Localize("ReplayingOpponent"), h.Output.ToString());
      Assert.Equal("white", _bridge.Owner);
      Assert.Same(h.Black(), h.Game.CurrentPlayer);
      Assert.Equal("", h.Game.ReplaySteps);
    }
  }
}
