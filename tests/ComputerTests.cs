/*
 * Tests of the computer opponent, which the history text calls Fisherman. Each test arranges
 * black's hand and then presses ButtonEndTurn, so black's whole turn runs inside that one Run
 * call. Results are read from printed history lines, with wording taken from Game.Localize, and
 * from the board afterwards.
 */
using UnityEngine;
using Xunit;

public class ComputerTests
{
  [Fact]
  public void TheComputerPlaysItsTurn()
  {
    using (Host h = Host.Started())
    {
      h.Build("white", "AB");
      // A1 and B1 let black destroy white's AB; K1 leaves a card to occupy a bridge in the same
      // turn.
      h.SetHand(h.Black(), "A1", "B1", "K1");
      string _out = h.Run("press ButtonEndTurn");
      Assert.Equal("", h.Bridge("AB").Owner);
      Assert.Contains("HistoryText: Fisherman " + h.Game.Localize("DestroysBridge") + " A-B", _out);
      Assert.Contains("Fisherman " + h.Game.Localize("OccupiesBridge"), _out);
      Assert.Contains("Fisherman " + h.Game.Localize("DrawsAnOpenCard"), _out);
      Assert.NotEmpty(h.Game.Rules.GetOccupiedBridges("black"));
      // Control is back with white once the command returns.
      Assert.Same(h.White(), h.Game.CurrentPlayer);
    }
  }

  [Fact]
  public void TheComputerTakesTheIslandItCanWin()
  {
    using (Host h = Host.Started())
    {
      h.Build("black", "EF", "FJ");
      // Black already has EF and FJ, so B2 on BF gives black F.
      h.SetHand(h.Black(), "B2");
      h.Game.IslandsController.CardsLeftInPlay["A"] = 0;
      h.Run("press ButtonEndTurn");
      Assert.Equal("black", h.Bridge("BF").Owner);
      Assert.Equal("black", h.Game.IslandsController.Owner("F"));
    }
  }

  [Fact]
  public void WithNothingToPlayAndAFullHandTheComputerDiscards()
  {
    using (Host h = Host.Started())
    {
      foreach (string _island in new string[] { "A", "B", "C" })
        h.Game.IslandsController.Owners[_island] = "white";
      h.SetHand(h.Black(), "A1", "A2", "B1", "B2", "C1");
      string _out = h.Run("press ButtonEndTurn");
      Assert.Contains("Fisherman " + h.Game.Localize("DiscardsACard"), _out);
      // A five-card hand cannot draw, so exactly one card ends up discarded and no bridge is
      // built.
      Assert.Equal(1, h.Game.Discarded.transform.childCount);
      Assert.Empty(h.Game.Rules.GetOccupiedBridges("black"));
    }
  }

  [Fact]
  public void WithNothingAtAllTheComputerPasses()
  {
    using (Host h = Host.Started())
    {
      h.SetHand(h.Black());
      h.Empty(h.Game.OpenCards, h.Game.Discarded);
      // An empty hand, with open cards and deck both moved to Discarded, leaves black nothing to
      // play, draw or discard.
      h.Empty(h.Game.Deck, h.Game.Discarded);
      string _out = h.Run("press ButtonEndTurn");
      Assert.Contains("Fisherman " + h.Game.Localize("Passes"), _out);
      Assert.Same(h.White(), h.Game.CurrentPlayer);
    }
  }
}
