/*
 * Tests saving and restoring game state. A game is played into round two, captured with GetState,
 * and loaded into a host with a different seed to be compared. Board joins the "look" output with
 * the deck card names in order, so the order of the deck is compared as well as the table.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SavedStateTests
{
  static string Board(Host h)
  {
    // Deck child order is included so that a reshuffled deck would not compare equal.
    return h.Run("look") + string.Join(",", h.Game.Deck.transform.Cast<Transform>().Select(c => c.name));
  }

  [Fact]
  public void AStateLoadsIntoAFreshScene()
  {
    string _state, _board, _card;
    Vector3 _position;
    using (Host h = new Host(5))
    {
      h.Run("press DialogTitle/ButtonSinglePlayer", "press ButtonEndTurn");
      h.Empty(h.Game.Deck, h.Game.Discarded);
      h.Empty(h.Game.OpenCards, h.Game.Discarded);
      h.Game.ResultsController.AddPoints("black", 1);
      h.Game.StartNewRound();
      // StartNewRound is followed by "wait 10" so that round 2 has begun before the board is
      // captured.
      h.Run("wait 10");
      Assert.Equal(2, h.Game.CurrentRound);
      h.Build("white", "AB", "AE");
      h.Game.Rules.CheckRules();
      // PlayerID is set by hand to check that it is saved too.
      h.Black().PlayerID = "G:123";
      _board = Board(h);
      _card = h.White().transform.GetChild(0).name;
      _position = h.Get<Transform>(_card).position;
      // A second card is clicked after capturing the board, so the saved state includes a
      // selection.
      h.Run("click " + h.White().transform.GetChild(1).name + "/Front");
      _state = h.Game.GameStateManager.GetState(h.Game.ReplaySteps);
    }

    using (Host h = new Host(9))
    {
      // This host was seeded with 9, so a matching board has to come from the loaded state rather
      // than the deal.
      h.Game.GameStateManager.SetState(_state);
      Assert.Equal(_board, Board(h));
      Assert.Equal("G:123", h.Black().PlayerID);
      Assert.Equal(_position, h.Get<Transform>(_card).position);
      Assert.Equal("white", h.Game.IslandsController.Owner("A"));

      // A hand shown after loading has no card selected, so the count saved with a selection is cleared.
      h.Game.StartCoroutine(h.Game.GameStateManager.LoadMatch(_state));
      Assert.Equal(0, h.White().NrSelectedCards);
    }
  }

  [Fact]
  public void TheGameIsSavedWhenWhitesTurnStarts()
  {
    using (Host h = new Host())
    {
      h.Run("press DialogTitle/ButtonSinglePlayer");
      PlayerPrefs.DeleteKey("AutoSave");
      // Ending the turn lets the computer play, and the save is written when white's turn begins
      // again.
      h.Run("press ButtonEndTurn");
      string _saved = PlayerPrefs.GetString("AutoSave");
      Assert.Contains("CurrentPlayer:1White", _saved);

      // Only the first line is kept, with the round text changed to 3 and the mode entry removed;
      // loading it still leaves the round at 1.
      string _game = _saved.Split('\n')[0].Replace("CurrentRound:1", "CurrentRound:3").Replace("Mode:SinglePlayer", "");
      h.Game.Deserialize(h.Game.GameStateManager.String2Hash(_game));
      Assert.Equal(1, h.Game.CurrentRound);
    }
  }
}
