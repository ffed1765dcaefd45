using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// The face-down stack; its last child is the top card.
/// </summary>
[System.Serializable]
public class DeckAI : MonoBehaviour
{
  public Vector3 Spot = new Vector3(-2, 0, -6.15f);
  GameAI Game;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
  }

  public virtual bool CardsLeft ()
  {
    return transform.childCount > 0;
  }

  public virtual void CorrectPosition ()
  {
    transform.position = Spot;
  }

  /// <summary>
  /// Gives the top card, or null when the deck is empty; the caller takes it away.
  /// </summary>
  public virtual GameObject DrawCard ()
  {
    if (!CardsLeft())
      return null;

    return transform.GetChild(transform.childCount - 1).gameObject;
  }

  /// <summary>
  /// A new game shuffles every card of the deck; a new round first takes the discard pile back.
  /// Then each hand is topped up to three and the open cards are laid.
  /// </summary>
  public virtual IEnumerator Reshuffle (bool NewRound)
  {
    Game.AddPauseTask("DeckAI: Reshuffle");

    if (NewRound)
      foreach (Transform _card in Game.Discarded.transform.Cast<Transform>().ToArray())
      {
        CardAI _cardAI = (CardAI)_card.GetComponent(typeof(CardAI));
        _cardAI.CardStatus = "Deck";
        _card.parent = transform;
        Game.IslandsController.CardsLeftInPlay[_cardAI.CardName] = (int)Game.IslandsController.CardsLeftInPlay[_cardAI.CardName] + 1;
      }

    Transform[] _cards = transform.Cast<Transform>().ToArray();
    for (int i = _cards.Length - 1; i > 0; i--)
    {
      int _j = Random.Range(0, i + 1);
      Transform _swap = _cards[i];
      _cards[i] = _cards[_j];
      _cards[_j] = _swap;
    }
    foreach (Transform _card in _cards)
    {
      _card.parent = null;
      _card.parent = transform;
      ((CardAI)_card.GetComponent(typeof(CardAI))).Mask.SetActive(false);
    }
    ShowCardsInDeck(true);

    yield return new WaitForSeconds(0.5f);

    foreach (Transform _player in Game.Players.transform)
      ((PlayerAI)_player.GetComponent(typeof(PlayerAI))).DrawCards();
    Game.OpenCards.DrawCard();
    ShowCardsInDeck();

    foreach (Transform _player in Game.Players.transform)
      ((PlayerAI)_player.GetComponent(typeof(PlayerAI))).ShowCards();
    Game.CurrentPlayer.EnableCards();
    Game.OtherPlayer.DisableCards();

    Game.RemovePauseTask("DeckAI: Reshuffle");
  }

  public virtual void ShowCardsInDeck ()
  {
    ShowCardsInDeck(false);
  }

  /// <summary>
  /// Stacks the deck's cards on its spot, turned face down when Flip is set.
  /// </summary>
  public virtual void ShowCardsInDeck (bool Flip)
  {
    int _i = 0;
    foreach (Transform _card in transform)
    {
      LeanTween.move(_card.gameObject, Spot + new Vector3(0, 0.01f * _i, 0), 0.3f, new object[] { "useEstimatedTime", false, "ease", LeanTweenType.easeOutCubic });
      if (Flip)
        LeanTween.rotate(_card.gameObject, new Vector3(0, 180, 0), 0.3f, new object[] { "useEstimatedTime", false, "ease", LeanTweenType.easeInQuad });
      _i++;
    }
  }
}
