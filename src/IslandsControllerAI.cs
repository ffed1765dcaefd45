using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps each island's owner and the number of its cards still in play, by island letter; the
/// islands are the children "IslandA" to "IslandL".
/// </summary>
[System.Serializable]
public class IslandsControllerAI : MonoBehaviour, SerializableGameObject
{
  public Hashtable CardsLeftInPlay = new Hashtable();
  public string[] Islands;
  public Hashtable Owners = new Hashtable();

  public virtual void Awake ()
  {
    Islands = new string[transform.childCount];
    for (int i = 0; i < Islands.Length; i++)
      Islands[i] = transform.GetChild(i).name.Substring(6);
    Reset();
  }

  public virtual int NrOfIslands (string Color)
  {
    int _count = 0;
    foreach (string _island in Islands)
      if (Owner(_island) == Color)
        _count++;
    return _count;
  }

  public virtual string Owner (string Island)
  {
    return (string)Owners[Island];
  }

  public virtual void Reset ()
  {
    foreach (string _island in Islands)
    {
      Owners[_island] = String.Empty;
      CardsLeftInPlay[_island] = 2;
    }
  }

  public virtual void UpdateIslandCardsLeftInPlay (string CardName)
  {
    CardsLeftInPlay[CardName] = (int)CardsLeftInPlay[CardName] - 1;
  }

  public virtual void Deserialize (Hashtable Props)
  {
    foreach (string _island in Islands)
    {
      string[] _value = ((String)Props[_island]).Split(new char[] { '/' });
      Owners[_island] = _value[0];
      CardsLeftInPlay[_island] = int.Parse(_value[1]);
    }
  }

  /// <summary>
  /// One entry per island: its owner and its cards in play, as "white/2".
  /// </summary>
  public virtual Hashtable Serialize ()
  {
    Hashtable _props = new Hashtable();
    _props["Name"] = name;
    foreach (string _island in Islands)
      _props[_island] = Owners[_island] + "/" + CardsLeftInPlay[_island];
    return _props;
  }
}
