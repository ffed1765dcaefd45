/*
 * Tests of board play in a single-player game. Each test starts through Host.Started, sets up the
 * hand and bridges directly with SetHand and Build, and drives clicks through Run. It then checks
 * highlight states, bridge owners, where cards went, and the printed output. Build never runs the
 * rule check, so any test that depends on island ownership calls Rules.CheckRules itself before
 * acting.
 */
using UnityEngine;
using Xunit;

public class BoardTests
{
  [Fact]
  public void OccupyingABridge()
  {
    using (Host h = Host.Started())
    {
      h.SetHand(h.White(), "A1", "L1");
      h.Run("click CardA1/Front");
      // With A1 selected, both bridges touching island A offer "occupy".
      Assert.Equal("occupy", h.Get<HighlightAI>("Bridges/BridgeAB/HighlightAB").State);
      Assert.Equal("occupy", h.Get<HighlightAI>("Bridges/BridgeAE/HighlightAE").State);
      // BridgeBC does not touch A, so its highlight object is switched off altogether rather than
      // given another state.
      Assert.False(h.Get<HighlightAI>("Bridges/BridgeBC/HighlightBC").gameObject.activeSelf);

      string _out = h.Run("click HighlightAB");
      Assert.Equal("white", h.Bridge("AB").Owner);
      Assert.Contains("sound: Bridge", _out);
      // The played card goes under Discarded instead of staying in the hand, and one white bridge
      // is not enough for island A to get an owner.
      Assert.Same(h.Game.Discarded.transform, h.Card("A1").transform.parent);
      Assert.Equal(1, h.Game.IslandsController.CardsLeftInPlay["A"]);
      Assert.Equal("", h.Game.IslandsController.Owner("A"));
    }
  }

  [Fact]
  public void AnOwnedIslandBlocksTheOpponent()
  {
    using (Host h = Host.Started())
    {
      h.Build("black", "BC", "BF");
      // Build skips the rule check, so black only becomes owner of B (through BC and BF) once
      // CheckRules runs here.
      h.Game.Rules.CheckRules();
      h.SetHand(h.White(), "A1");
      h.Run("click CardA1/Front");
      // Island B now belongs to black, so AB is no longer offered to white at all, while AE stays
      // open.
      Assert.False(h.Get<HighlightAI>("Bridges/BridgeAB/HighlightAB").gameObject.activeSelf);
      Assert.Equal("occupy", h.Get<HighlightAI>("Bridges/BridgeAE/HighlightAE").State);
    }
  }

  [Fact]
  public void DestroyingABridge()
  {
    using (Host h = Host.Started())
    {
      h.Build("black", "AB");
      h.SetHand(h.White(), "A1", "B1", "L1");
      // Destroying an opponent's bridge uses two cards selected together, one for each end of the
      // bridge, here A1 and B1 for AB.
      h.Run("click CardA1/Front", "click CardB1/Front");
      Assert.True(h.Card("A1").Selected && h.Card("B1").Selected);
      Assert.Equal("destroy", h.Get<HighlightAI>("Bridges/BridgeAB/HighlightAB").State);

      string _out = h.Run("click HighlightAB");
      Assert.Equal("", h.Bridge("AB").Owner);
      Assert.Contains("sound: LosingBridge", _out);
      Assert.Same(h.Game.Discarded.transform, h.Card("A1").transform.parent);
      Assert.Same(h.Game.Discarded.transform, h.Card("B1").transform.parent);
      // The Host constructor clears PlayerPrefs, so this key can only have been written by the
      // destroy in this test.
      Assert.True(PlayerPrefs.HasKey("Achievement1"));
    }
  }

  [Fact]
  public void NoBridgeIsPlayedAfterADiscard()
  {
    using (Host h = Host.Started())
    {
      h.Build("black", "AB");
      h.SetHand(h.White(), "A1", "B1", "L1");
      // Discarding L1 first makes the later destroy attempt fail with only a message, so the owner
      // stays black and A1 stays in white's hand.
      h.Run("click CardL1/Front", "click Discarded", "click CardA1/Front", "click CardB1/Front");
      Assert.Contains("You have already discarded a card...", h.Run("click HighlightAB"));
      Assert.Equal("black", h.Bridge("AB").Owner);
      Assert.Same(h.White().transform, h.Card("A1").transform.parent);
    }
  }

  [Fact]
  public void WinningAnIslandRemovesTheOpponentsBridgesThere()
  {
    using (Host h = Host.Started())
    {
      h.Build("black", "BC", "BF");
      // Black holds B through BC and BF, and white already has EF and FG next to F.
      h.Build("white", "EF", "FG");
      h.Game.Rules.CheckRules();
      Assert.Equal("black", h.Game.IslandsController.Owner("B"));

      h.SetHand(h.White(), "J1");
      // Taking FJ wins F for white and removes black's BF there, which in turn costs black island
      // B.
      string _out = h.Run("click CardJ1/Front", "click HighlightFJ");
      Assert.Equal("white", h.Game.IslandsController.Owner("F"));
      Assert.Equal("", h.Bridge("BF").Owner);
      Assert.Equal("", h.Game.IslandsController.Owner("B"));
      Assert.Contains("sound: WinningStone", _out);
      Assert.Contains("Islandswhite: 1", _out);
      // The printed island counters follow the swap: white 1, black 0.
      Assert.Contains("Islandsblack: 0", _out);
    }
  }

  [Fact]
  public void APlayerWithoutBridgesLosesFromRoundTwo()
  {
    using (Host h = Host.Started())
    {
      // The round is set to 2 directly; black has no bridges, so ending white's turn ends the game
      // as a total defeat.
      h.Game.CurrentRound = 2;
      h.Build("white", "AB");
      string _out = h.Run("press ButtonEndTurn");
      Assert.True(h.Game.DialogScore.TotalDefeat);
      Assert.Contains("DialogMessage: Premature Ending", _out);
      Assert.Contains("EndWinner: YOU", _out);
      Assert.Equal(GameAI.GameMode.None, h.Game.Mode);
      Assert.Contains("sound: Achievement", _out);
      Assert.True(PlayerPrefs.HasKey("Achievement22"));

      // Going back to the title and starting again resets the round, clears white's bridges and
      // deals a fresh three-card hand.
      h.Run("press DialogEndGame/ButtonBack");
      Assert.Equal("Shown", h.Get<ShowHideAI>("DialogTitle").State);
      h.Run("press DialogTitle/ButtonSinglePlayer");
      Assert.Equal(1, h.Game.CurrentRound);
      Assert.Empty(h.Game.Rules.GetOccupiedBridges("white"));
      Assert.Equal(3, h.White().NrOfCards());
      // The new game still hands the turn to the computer after white ends it.
      Assert.Contains("HistoryText: Fisherman", h.Run("press ButtonEndTurn"));
    }
  }
}
