using System.Collections;
using UnityEngine;

/// <summary>
/// Three face-up cards beside the deck that a player may draw.
/// </summary>
[System.Serializable]
public class OpenCardsAI : MonoBehaviour
{
  public Vector3 PreviousSlot;
  public Vector3[] Slots = new Vector3[] { new Vector3(0, 0, -6.15f), new Vector3(1.5f, 0, -6.15f), new Vector3(3, 0, -6.15f) };
  GameAI Game;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
  }

  public virtual bool CardsLeft ()
  {
    return transform.childCount > 0;
  }

  /// <summary>
  /// Fills each empty slot from the deck, the slot of the card taken last first.
  /// </summary>
  public virtual void DrawCard ()
  {
    Vector3[] _slots = (Vector3[])Slots.Clone();
    int _previous = System.Array.IndexOf(_slots, PreviousSlot);
    if (_previous > 0)
    {
      _slots[_previous] = _slots[0];
      _slots[0] = PreviousSlot;
    }

    foreach (Vector3 _slot in _slots)
    {
      bool _taken = false;
      foreach (Transform _card in transform)
        if (_card.position == _slot)
          _taken = true;
      if (_taken)
        continue;

      GameObject _next = Game.Deck.DrawCard();
      if (_next == null)
        return;

      ((CardAI)_next.GetComponent(typeof(CardAI))).CardStatus = "OpenCard";
      _next.transform.parent = transform;
      LeanTween.move(_next, _slot, 0.5f, new object[] { "useEstimatedTime", false, "ease", LeanTweenType.easeOutCubic });
      LeanTween.rotate(_next, new Vector3(0, 180, 180), 0.5f, new object[] { "useEstimatedTime", false, "ease", LeanTweenType.easeOutCubic });
    }
  }
}
