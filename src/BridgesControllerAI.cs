/*
 * Collects the BridgeAI children once in Awake and decides, from the current player's selected
 * cards, which bridges may be occupied or destroyed. HighlightBridges applies these rules to every
 * bridge and sets its highlight state; HighlightNone and Reset clear them. The opponent is always
 * Game.OtherPlayer, and island ownership comes from the islands controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BridgesControllerAI : MonoBehaviour
{
  public BridgeAI[] Bridges;
  GameAI Game;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
    List<BridgeAI> _bridges = new List<BridgeAI>();
    foreach (Transform _child in transform)
      _bridges.Add((BridgeAI)_child.GetComponent(typeof(BridgeAI)));
    Bridges = _bridges.ToArray();
  }

  /// <summary>
  /// The current player's selected cards, in hand order.
  /// </summary>
  public virtual List<CardAI> SelectedCards ()
  {
    List<CardAI> _cards = new List<CardAI>();
    // The children of the current player's object are its hand cards, so list order is hand order.
    foreach (Transform _child in Game.CurrentPlayer.transform)
    {
      CardAI _cardAI = (CardAI)_child.GetComponent(typeof(CardAI));
      if (_cardAI.Selected)
        _cards.Add(_cardAI);
    }
    return _cards;
  }

  /// <summary>
  /// One card may occupy a free bridge that touches its island, unless the opponent owns either
  /// island of the bridge.
  /// </summary>
  public virtual bool CanOccupy (BridgeAI Bridge, string CardName)
  {
    string _opponent = Game.OtherPlayer.Color;
    // Example: a single card F with the free bridge "BF" qualifies, because F touches it, unless
    // the opponent owns island B or island F. An owned bridge never qualifies, whatever the card.
    return Bridge.Owner == string.Empty && Bridge.Touches(CardName)
      && Game.IslandsController.Owner(Bridge.IslandA) != _opponent && Game.IslandsController.Owner(Bridge.IslandB) != _opponent;
  }

  /// <summary>
  /// Two cards that name both islands of an opponent's bridge may destroy it.
  /// </summary>
  public virtual bool CanDestroy (BridgeAI Bridge, string CardName1, string CardName2)
  {
    // Two cards of the same island never destroy a bridge, even one that touches it. The pair must
    // name both ends, in either order.
    return Bridge.Owner == Game.OtherPlayer.Color && CardName1 != CardName2 && Bridge.Touches(CardName1) && Bridge.Touches(CardName2);
  }

  public virtual bool CanDestroy ()
  {
    List<CardAI> _cards = SelectedCards();
    // Destroying needs exactly two selected cards; any other count returns false without testing a
    // bridge.
    if (_cards.Count != 2)
      return false;

    foreach (BridgeAI _bridge in Bridges)
      if (CanDestroy(_bridge, _cards[0].CardName, _cards[1].CardName))
        return true;
    return false;
  }

  public virtual void HighlightBridges ()
  {
    List<CardAI> _cards = SelectedCards();
    foreach (BridgeAI _bridge in Bridges)
    {
      string _state = string.Empty;
      // One selected card can only mark bridges for "occupy" and two only for "destroy". With zero
      // or three or more cards, every highlight is cleared and deactivated.
      if (_cards.Count == 1 && CanOccupy(_bridge, _cards[0].CardName))
        _state = "occupy";
      if (_cards.Count == 2 && CanDestroy(_bridge, _cards[0].CardName, _cards[1].CardName))
        _state = "destroy";
      _bridge.Highlight.State = _state;
      _bridge.Highlight.gameObject.SetActive(_state != string.Empty);
    }
  }

  public virtual void HighlightNone ()
  {
    foreach (BridgeAI _bridge in Bridges)
    {
      _bridge.Highlight.State = string.Empty;
      _bridge.Highlight.gameObject.SetActive(false);
    }
  }

  public virtual void Reset ()
  {
    // Clears the highlights first, then frees every bridge without animation, as at the start of a
    // game.
    HighlightNone();
    foreach (BridgeAI _bridge in Bridges)
      _bridge.HideStick(false);
  }
}
