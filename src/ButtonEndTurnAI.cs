using UnityEngine;

[System.Serializable]
public class ButtonEndTurnAI : MonoBehaviour
{
  public int TurnsPassed;
  GameAI Game;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
  }

  /// <summary>
  /// Called by the end-turn button and by a replayed "E" step. In round 3, with the deck and the
  /// open cards empty, ending the turn is the player's final move.
  /// </summary>
  public virtual void EndTurn ()
  {
    Game.AddReplayStep("E", null);
    Game.CurrentPlayer.DeselectCards();
    if (Game.CurrentRound == 3 && !Game.OpenCards.CardsLeft() && !Game.Deck.CardsLeft())
      Game.CurrentPlayer.MadeFinalMove = true;
    Game.ChangeTurn();
  }
}
