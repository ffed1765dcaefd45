using UnityEngine;

/// <summary>
/// The discard pile; its last child lies on top.
/// </summary>
[System.Serializable]
public class DiscardedAI : MonoBehaviour
{
  public bool Highlighted;
  GameAI Game;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
  }

  public virtual Vector3 GetNewPosition ()
  {
    return transform.position + new Vector3(0, 0.01f * transform.childCount, 0);
  }

  public virtual float GetNewRotation ()
  {
    return 180;
  }

  /// <summary>
  /// The pile is a target only while the current player has cards selected and has not played a
  /// card in this turn.
  /// </summary>
  public virtual void Highlight ()
  {
    Highlighted = Game.CurrentPlayer.NrSelectedCards > 0 && !Game.CurrentPlayer.CardPlayedInTurn;
  }
}
