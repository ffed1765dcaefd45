/*
 * Holds a card's island letter, its place in play and whether it is selected. Serialize writes the
 * card's name, its parent's name, its position, its rotation and its status into a Hashtable.
 * Deserialize reverses this by finding the parent by name and parsing the vectors through
 * Game.String2Vector3.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A card names an island. CardStatus is "Deck", "OpenCard", "PlayerCard" or "Discarded".
/// </summary>
[System.Serializable]
public class CardAI : MonoBehaviour, SerializableGameObject
{
  public string CardName;
  public string CardStatus = "Deck";
  public GameObject Mask;
  public bool Selected;
  GameAI Game;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
    Mask = transform.Find("Mask").gameObject;
  }

  public virtual void Deserialize (Hashtable Props)
  {
    // The parent is looked up by name, so a card can be restored only under an object whose name
    // is found this way, such as Deck, Discarded or OpenCards.
    transform.parent = GameObject.Find((String)Props["Parent"]).transform;
    transform.position = Game.String2Vector3((String)Props["Position"]);
    transform.eulerAngles = Game.String2Vector3((String)Props["EulerAngles"]);
    CardStatus = (String)Props["CardStatus"];
    // Selection is never saved, so a restored card always comes back unselected.
    Selected = false;
  }

  public virtual Hashtable Serialize ()
  {
    Hashtable _props = new Hashtable();
    _props["Name"] = name;
    _props["Parent"] = transform.parent.name;
    // The invariant culture keeps the decimal point a '.', so the comma between components stays
    // unambiguous, e.g. "(-2,0,-6.15)".
    _props["Position"] = String.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", transform.position.x, transform.position.y, transform.position.z);
    _props["EulerAngles"] = String.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z);
    _props["CardStatus"] = CardStatus;
    return _props;
  }
}
