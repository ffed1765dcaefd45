/*
 * Tests of scoring at the end of a round and at the end of the game. Each test empties the deck
 * and open cards into Discarded, so the last card taken or played ends the round. Island ownership
 * comes from Build followed by CheckRules, and points are read from ResultsController.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ScoringTests
{
  [Fact]
  public void TheRoundEndsWhenTheLastOpenCardIsTaken()
  {
    using (Host h = Host.Started())
    {
      h.Build("white", "AB", "AE", "KL");
      h.Game.Rules.CheckRules();
      h.SetHand(h.White(), "C1", "D1");
      h.Empty(h.Game.Deck, h.Game.Discarded);
      h.Empty(h.Game.OpenCards, h.Game.Discarded);
      // L1 is the only open card left, so taking it ends the round.
      h.Card("L1").transform.parent = h.Game.OpenCards.transform;
      h.Card("L1").CardStatus = "OpenCard";
      // Pressing New Round while the score dialog is hidden does nothing, and the round stays at
      // 1.
      Assert.Contains("is hidden", h.Run("press DialogScore/ButtonNewRound"));
      Assert.Equal(1, h.Game.CurrentRound);

      string _out = h.Run("click CardL1/Front");
      Assert.Equal("Shown", h.Get<ShowHideAI>("DialogScore").State);
      Assert.Contains("sound: Score", _out);
      Assert.Contains("ScoreIslandswhite: 1", _out);
      // Island A scores white 1 point; KL alone gives no island.
      Assert.Equal(1, h.Game.ResultsController.Points["white"]);
      Assert.Equal(0, h.Game.ResultsController.Points["black"]);

      string[] _hand = h.White().transform.Cast<Transform>().Select(c => c.name).ToArray();
      h.Run("press DialogScore/ButtonNewRound");
      Assert.Equal(2, h.Game.CurrentRound);
      Assert.Equal("Hidden", h.Get<ShowHideAI>("DialogScore").State);
      // A new round keeps white's hand, refills the deck and carries the points over.
      Assert.Equal(_hand, h.White().transform.Cast<Transform>().Select(c => c.name).ToArray());
      Assert.True(h.Game.Deck.CardsLeft());
      Assert.Equal(1, h.Game.ResultsController.Points["white"]);
    }
  }

  [Fact]
  public void TheThirdRoundEndsTheGameAfterBothFinalMoves()
  {
    using (Host h = Host.Started())
    {
      h.Game.CurrentRound = 3;
      h.Build("white", "AB", "AE");
      h.Build("black", "KL");
      h.Game.Rules.CheckRules();
      // Black starts with 1 point, so white's island A brings the final score level.
      h.Game.ResultsController.AddPoints("black", 1);
      h.SetHand(h.White(), "H1");
      h.SetHand(h.Black());
      h.Empty(h.Game.Deck, h.Game.Discarded);
      h.Empty(h.Game.OpenCards, h.Game.Discarded);

      // Once H1 is discarded white has nothing left to do, so End Turn pulses.
      Assert.Contains("ButtonEndTurn: pulses", h.Run("click CardH1/Front", "click Discarded"));
      string _out = h.Run("press ButtonEndTurn");
      Assert.Contains("Make your last move!", _out);
      // The final move prompt is followed by the result, a draw at one point each.
      Assert.Contains("EndWinner: " + h.Game.Localize("Draw"), _out);
      Assert.Contains("sound: EndGame", _out);
      Assert.DoesNotContain("ButtonEndTurn: pulses", _out);
      // After the game ends, End Turn is disabled.
      Assert.Contains("ButtonEndTurn is disabled", h.Run("press ButtonEndTurn"));
      Assert.Equal(1, h.Game.ResultsController.Points["white"]);
      Assert.Equal("Shown", h.Get<ShowHideAI>("DialogEndGame").State);
    }
  }
}
