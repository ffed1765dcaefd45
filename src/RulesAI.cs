using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The island rule, and the computer's moves. The computer plays through the same calls as a
/// person's touches, so replay steps, sounds, the rule and the pause tasks all follow.
/// </summary>
[System.Serializable]
public class RulesAI : MonoBehaviour
{
  public bool ActionDone;
  public Hashtable Relevancy = new Hashtable();
  GameAI Game;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
  }

  public virtual BridgeAI[] GetOccupiedBridges (string Color)
  {
    return Array.FindAll(Game.BridgesController.Bridges, b => b.Owner == Color);
  }

  public virtual BridgeAI[] GetIslandBridges (string Island)
  {
    return Array.FindAll(Game.BridgesController.Bridges, b => b.Touches(Island));
  }

  /// <summary>
  /// An island belongs to the player who holds more than half of its bridges. A player who gains
  /// it removes the opponent's bridges there; one who no longer holds more than half loses it.
  /// Repeats until nothing changes.
  /// </summary>
  public virtual void CheckRules ()
  {
    bool _won = false;
    bool _changed = true;
    while (_changed)
    {
      _changed = false;
      foreach (string _island in Game.IslandsController.Islands)
      {
        BridgeAI[] _bridges = GetIslandBridges(_island);
        string _owner = Game.IslandsController.Owner(_island);
        foreach (string _color in new string[] { "white", "black" })
        {
          int _held = Array.FindAll(_bridges, b => b.Owner == _color).Length;
          if (_held * 2 > _bridges.Length && _owner != _color)
          {
            Game.IslandsController.Owners[_island] = _color;
            foreach (BridgeAI _bridge in _bridges)
              if (_bridge.Owner != _color && _bridge.Owner != String.Empty)
                _bridge.HideStick(true);
            _won = _changed = true;
          }
          else if (_held * 2 <= _bridges.Length && _owner == _color)
          {
            Game.IslandsController.Owners[_island] = String.Empty;
            _changed = true;
          }
        }
      }
    }

    if (_won)
      Game.PlaySound("WinningStone");
    Game.ResultsController.Show();
  }

  // THE COMPUTER

  /// <summary>
  /// How much each island is worth to the current player: the fewer bridges it still needs there
  /// and the fewer of the island's cards are left for the opponent, the more; one that the next
  /// bridge wins, or the opponent's next bridge would win, 10 more, above any that gains nothing.
  /// An island it owns is worth 1; one the opponent owns is worth taking back.
  /// </summary>
  public virtual void ResetRelevancy ()
  {
    string _me = Game.CurrentPlayer.Color;
    foreach (string _island in Game.IslandsController.Islands)
    {
      BridgeAI[] _bridges = GetIslandBridges(_island);
      Func<string, int> _needs = c => _bridges.Length / 2 + 1 - Array.FindAll(_bridges, b => b.Owner == c).Length;
      int _needed = _needs(_me);
      string _owner = Game.IslandsController.Owner(_island);
      int _opponentNeeds = _needs(Game.OtherPlayer.Color);
      int _relevancy = 10 - 2 * _needed - (int)Game.IslandsController.CardsLeftInPlay[_island];
      if (_needed == 1 || _opponentNeeds == 1)
        _relevancy += 10;
      if (_owner == _me)
        _relevancy = 1;
      else if (_owner != String.Empty)
        _relevancy = 8;
      Relevancy[_island] = _relevancy;
    }
  }

  public virtual List<CardAI> HandCards ()
  {
    List<CardAI> _cards = new List<CardAI>();
    foreach (Transform _child in Game.CurrentPlayer.transform)
      _cards.Add((CardAI)_child.GetComponent(typeof(CardAI)));
    return _cards;
  }

  /// <summary>
  /// The best occupation: the card and the bridge, and its worth (0 when there is none).
  /// </summary>
  public virtual int BestOccupation (out CardAI Card, out BridgeAI Bridge)
  {
    int _best = 0;
    Card = null;
    Bridge = null;
    foreach (CardAI _card in HandCards())
      foreach (BridgeAI _bridge in Game.BridgesController.Bridges)
        if (Game.BridgesController.CanOccupy(_bridge, _card.CardName))
        {
          int _value = (int)Relevancy[_bridge.IslandA] + (int)Relevancy[_bridge.IslandB];
          if (_value > _best)
          {
            _best = _value;
            Card = _card;
            Bridge = _bridge;
          }
        }
    return _best;
  }

  /// <summary>
  /// The best destruction: two cards and the opponent's bridge, and its worth (0 when there is none).
  /// </summary>
  public virtual int BestDestruction (out CardAI Card1, out CardAI Card2, out BridgeAI Bridge)
  {
    int _best = 0;
    Card1 = Card2 = null;
    Bridge = null;
    List<CardAI> _cards = HandCards();
    foreach (BridgeAI _bridge in Game.BridgesController.Bridges)
      for (int i = 0; i < _cards.Count; i++)
        for (int j = i + 1; j < _cards.Count; j++)
          if (Game.BridgesController.CanDestroy(_bridge, _cards[i].CardName, _cards[j].CardName))
          {
            int _value = (int)Relevancy[_bridge.IslandA] + (int)Relevancy[_bridge.IslandB] + 2;
            if (_value > _best)
            {
              _best = _value;
              Card1 = _cards[i];
              Card2 = _cards[j];
              Bridge = _bridge;
            }
          }
    return _best;
  }

  /// <summary>
  /// One move, the best that the hand allows: destroy an opponent's bridge or occupy one; nothing
  /// when nothing helps.
  /// </summary>
  public virtual IEnumerator MakeAIMove ()
  {
    ResetRelevancy();
    CardAI _card1, _card2, _card;
    BridgeAI _destroy, _occupy;
    int _destroyValue = BestDestruction(out _card1, out _card2, out _destroy);
    int _occupyValue = BestOccupation(out _card, out _occupy);

    if (_destroyValue > 0 && _destroyValue >= _occupyValue)
      yield return StartCoroutine(PlayCards(new CardAI[] { _card1, _card2 }, _destroy, "DestroysBridge"));
    else if (_occupyValue > 0)
      yield return StartCoroutine(PlayCards(new CardAI[] { _card }, _occupy, "OccupiesBridge"));
  }

  public virtual IEnumerator ActionRulePlayOneCard ()
  {
    ResetRelevancy();
    CardAI _card;
    BridgeAI _bridge;
    if (BestOccupation(out _card, out _bridge) > 0)
      yield return StartCoroutine(PlayCards(new CardAI[] { _card }, _bridge, "OccupiesBridge"));
  }

  public virtual IEnumerator ActionRulePlayTwoCards ()
  {
    ResetRelevancy();
    CardAI _card1, _card2;
    BridgeAI _bridge;
    if (BestDestruction(out _card1, out _card2, out _bridge) > 0)
      yield return StartCoroutine(PlayCards(new CardAI[] { _card1, _card2 }, _bridge, "DestroysBridge"));
  }

  /// <summary>
  /// Selects the cards and touches the bridge's highlight, holding a pause task meanwhile.
  /// </summary>
  public virtual IEnumerator PlayCards (CardAI[] Cards, BridgeAI Bridge, string Verb)
  {
    ActionDone = true;
    Game.AddPauseTask("RulesAI: PlayCards");
    Game.CurrentPlayer.DeselectCards();
    foreach (CardAI _card in Cards)
    {
      Game.CardTouched(_card.gameObject, false);
      yield return new WaitForSeconds(0.7f);
    }

    Game.HighlightTouched(Bridge.Highlight.gameObject, false);
    Game.ShowShortMessage(Game.CurrentPlayer.ProfileName + " " + Game.Localize(Verb) + " " + Bridge.IslandA + "-" + Bridge.IslandB);
    Game.RemovePauseTask("RulesAI: PlayCards");
  }

  /// <summary>
  /// Discards the card of the least relevant island.
  /// </summary>
  public virtual IEnumerator ActionRuleDiscardCard ()
  {
    List<CardAI> _cards = HandCards();
    if (_cards.Count == 0)
      yield break;

    ResetRelevancy();
    _cards.Sort((a, b) => ((int)Relevancy[a.CardName]).CompareTo((int)Relevancy[b.CardName]));
    ActionDone = true;
    Game.AddPauseTask("RulesAI: DiscardCard");
    Game.CurrentPlayer.DeselectCards();
    Game.CardTouched(_cards[0].gameObject, false);
    yield return new WaitForSeconds(0.7f);

    Game.DiscardPileTouched();
    Game.ShowShortMessage(Game.CurrentPlayer.ProfileName + " " + Game.Localize("DiscardsACard"));
    Game.RemovePauseTask("RulesAI: DiscardCard");
  }

  /// <summary>
  /// Draws the open card of the most relevant island, when the hand has room.
  /// </summary>
  public virtual void ActionRuleDrawOpenCard ()
  {
    if (Game.CurrentPlayer.NrOfCards() >= 5 || !Game.OpenCards.CardsLeft())
      return;

    ResetRelevancy();
    CardAI _best = null;
    foreach (Transform _child in Game.OpenCards.transform)
    {
      CardAI _card = (CardAI)_child.GetComponent(typeof(CardAI));
      if (_best == null || (int)Relevancy[_card.CardName] > (int)Relevancy[_best.CardName])
        _best = _card;
    }

    ActionDone = true;
    Game.ShowShortMessage(Game.CurrentPlayer.ProfileName + " " + Game.Localize("DrawsAnOpenCard"));
    Game.CardTouched(_best.gameObject, false);
  }

  public virtual void ActionRulePassTurn ()
  {
    ActionDone = true;
    Game.ShowShortMessage(Game.CurrentPlayer.ProfileName + " " + Game.Localize("Passes"));
    Game.ButtonEndTurn.EndTurn();
  }
}
