/*
 * Keeps one bridge's state: its two island letters, read from its name, and its owner's colour,
 * with an empty string for a free bridge. The stick's visibility follows the owner: ShowStick sets
 * both, HideStick clears both, and Deserialize derives the stick from the restored owner.
 * Serialize and Deserialize round-trip only the name and the owner through a Hashtable.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A bridge between two neighbouring islands, named "Bridge" plus their two letters. Its stick
/// shows while a player owns it.
/// </summary>
[System.Serializable]
public class BridgeAI : MonoBehaviour, SerializableGameObject
{
  public HighlightAI Highlight;
  public string IslandA;
  public string IslandB;
  public string Owner;
  public GameObject Stick;
  GameAI Game;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
    // The name has the form "BridgeAB", so index 6 holds the first island letter and index 7 the
    // second. The highlight child must be named with the same two letters in the same order.
    IslandA = name.Substring(6, 1);
    IslandB = name.Substring(7, 1);
    Stick = transform.Find("Stick").gameObject;
    Highlight = (HighlightAI)transform.Find("Highlight" + IslandA + IslandB).GetComponent(typeof(HighlightAI));
  }

  public virtual bool Touches (string Island)
  {
    return IslandA == Island || IslandB == Island;
  }

  public virtual void ShowStick (string Color, bool Animate)
  {
    Owner = Color;
    Stick.SetActive(true);
    if (Animate)
      LeanTween.scale(Stick, new Vector3(1, 1, 1), 0.5f, new object[] { "useEstimatedTime", false, "ease", LeanTweenType.easeOutCubic });
    Game.PlaySound("Bridge");
  }

  public virtual void HideStick (bool Animate)
  {
    // The empty string is what CanOccupy treats as a free bridge, so clearing the owner here makes
    // the bridge available again.
    Owner = String.Empty;
    Stick.SetActive(false);
  }

  public virtual void Deserialize (Hashtable Props)
  {
    Owner = (String)Props["Owner"];
    // A saved empty owner hides the stick, which keeps the visuals in step with a restored free
    // bridge.
    Stick.SetActive(Owner != String.Empty);
  }

  public virtual Hashtable Serialize ()
  {
    Hashtable _props = new Hashtable();
    _props["Name"] = name;
    _props["Owner"] = Owner;
    return _props;
  }
}
