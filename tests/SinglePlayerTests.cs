/*
 * Tests of a single-player turn: dealing, selecting, discarding, drawing and ending the turn. Each
 * test sets up hands with SetHand and drives clicks through Run. The turn counter and the current
 * player are checked to see when the computer has moved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SinglePlayerTests
{
  [Fact]
  public void StartingAGameDeals()
  {
    using (Host h = new Host())
    {
      string _out = h.Run("press DialogTitle/ButtonSinglePlayer");
      // The printed round label has two spaces before the number.
      Assert.Contains("RoundNumber:  1", _out);
      Assert.Contains("DialogMessage: > READY FOR ROUND 1! <", _out);
      Assert.Equal(3, h.White().NrOfCards());
      Assert.Equal(3, h.Black().NrOfCards());
      Assert.Equal(3, h.Game.OpenCards.transform.childCount);
      // 3 + 3 + 3 + 15 accounts for all 24 cards dealt at the start.
      Assert.Equal(15, h.Game.Deck.transform.childCount);
      Assert.Same(h.White(), h.Game.CurrentPlayer);
      Assert.Contains("Tips: " + h.Game.Localize("Tip0"), _out);
      Assert.True(h.Game.UIRoot.ButtonEndTurn.isEnabled);
      Assert.Equal("Hidden", h.Get<ShowHideAI>("DialogTitle").State);
    }
  }

  [Fact]
  public void SelectingCards()
  {
    using (Host h = Host.Started())
    {
      h.SetHand(h.White(), "A1", "C1", "L1");
      h.SetHand(h.Black(), "B1");
      h.Run("click CardA1/Front");
      Assert.True(h.Card("A1").Selected);
      h.Run("click CardA1/Front");
      Assert.False(h.Card("A1").Selected);
      // A1 and C1 cannot be selected together, so clicking C1 replaces A1 and the count stays at
      // 1.
      h.Run("click CardA1/Front", "click CardC1/Front");
      Assert.False(h.Card("A1").Selected);
      Assert.True(h.Card("C1").Selected);
      Assert.Equal(1, h.White().NrSelectedCards);

      h.Run("click CardB1/Front");
      // B1 belongs to black, so white cannot select it.
      Assert.False(h.Card("B1").Selected);
      h.Game.AddPauseTask("test");
      // While a pause task is pending, card clicks select nothing.
      h.Run("click CardL1/Front");
      Assert.False(h.Card("L1").Selected);
    }
  }

  [Fact]
  public void DiscardingSelectedCards()
  {
    using (Host h = Host.Started())
    {
      h.SetHand(h.White(), "A1", "B1", "L1");
      h.Run("click CardL1/Front", "click Discarded");
      Assert.Same(h.Game.Discarded.transform, h.Card("L1").transform.parent);
      Assert.Equal("Discarded", h.Card("L1").CardStatus);
      // A discarded card lies unrotated.
      Assert.Equal(0, h.Card("L1").transform.eulerAngles.z);
      Assert.True(h.White().CardDiscardedInTurn);
    }

    using (Host h = Host.Started())
    {
      h.SetHand(h.White(), "A1", "B1", "L1");
      h.Run("click CardA1/Front", "click HighlightAB", "click CardL1/Front");
      // Once a bridge is played, discarding is refused and L1 stays in the hand.
      Assert.Contains("You cannot discard after playing a card!", h.Run("click Discarded"));
      Assert.Same(h.White().transform, h.Card("L1").transform.parent);
    }
  }

  [Fact]
  public void DrawingAnOpenCardOrFromTheDeck()
  {
    using (Host h = Host.Started())
    {
      Transform _open = h.Game.OpenCards.transform.GetChild(1);
      Vector3 _slot = _open.position;
      h.Run("click " + _open.name + "/Front");
      Assert.Same(h.White().transform, _open.parent);
      Assert.Equal("PlayerCard", _open.GetComponent<CardAI>().CardStatus);
      // Drawing an open card ends white's turn, so TurnsPassed reaches 2, as after pressing End
      // Turn.
      Assert.Equal(2, h.Game.ButtonEndTurn.TurnsPassed);
      // The slot the card came from is filled again.
      Assert.Contains(h.Game.OpenCards.transform.Cast<Transform>(), c => c.position == _slot);

      Transform _top = h.Game.Deck.transform.GetChild(h.Game.Deck.transform.childCount - 1);
      // Clicking the back of any deck card draws the last child, which is the top of the deck.
      h.Run("click " + h.Game.Deck.transform.GetChild(0).name + "/Back");
      Assert.Same(h.White().transform, _top.parent);
    }
  }

  [Fact]
  public void AFullHandTakesNoCard()
  {
    using (Host h = Host.Started())
    {
      h.SetHand(h.White(), "A1", "B1", "C1", "D1", "E1");
      Transform _open = h.Game.OpenCards.transform.GetChild(0);
      string _out = h.Run("click " + _open.name + "/Front");
      Assert.Contains("> You cannot have more than 5 cards <", _out);
      // The refusal also switches the tips to tip 4 and leaves the turn with white.
      Assert.Equal(4, h.Game.Tips.TipShowing);
      Assert.Same(h.Game.OpenCards.transform, _open.parent);
      Assert.Same(h.White(), h.Game.CurrentPlayer);
    }
  }

  [Fact]
  public void EndingTheTurn()
  {
    using (Host h = Host.Started())
    {
      h.Run("press ButtonEndTurn");
      Assert.Equal(2, h.Game.ButtonEndTurn.TurnsPassed);
      Assert.Same(h.White(), h.Game.CurrentPlayer);
      // No end-turn animation is left running once the computer's turn is over.
      Assert.Null(h.Game.endTurnAnimationId);

      h.SetHand(h.White(), "A1");
      h.Empty(h.Game.OpenCards, h.Game.Discarded);
      h.Run("click CardA1/Front", "click HighlightAB");
      // Playing a bridge with no open cards to draw starts the end-turn animation.
      Assert.NotNull(h.Game.endTurnAnimationId);
    }
  }
}
