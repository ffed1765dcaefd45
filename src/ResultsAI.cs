/*
 * Points, the last round scored and their labels go through the saved state: Serialize writes them
 * under the object's name, and Deserialize parses them back and redraws the labels.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each colour's islands and points; ScoredRound is the last round whose points were given.
/// </summary>
[System.Serializable]
public class ResultsAI : MonoBehaviour, SerializableGameObject
{
  public Hashtable Points = new Hashtable();
  public int ScoredRound;
  GameAI Game;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
    Reset();
  }

  public virtual void AddPoints (string Color, int Nr)
  {
    // The cast needs Reset to have put an int under this colour first; a colour other than white
    // or black has no entry to add to.
    Points[Color] = (int)Points[Color] + Nr;
  }

  public virtual void Reset ()
  {
    Points["white"] = 0;
    Points["black"] = 0;
    ScoredRound = 0;
    // Show reads the island counts, so the labels are drawn only once the islands controller is
    // set.
    if (Game.IslandsController != null)
      Show();
  }

  public virtual void Show ()
  {
    foreach (string _color in new string[] { "white", "black" })
    {
      ((UILabel)transform.Find("Islands" + _color).GetComponent(typeof(UILabel))).text = Game.IslandsController.NrOfIslands(_color).ToString();
      ((UILabel)transform.Find("Points" + _color).GetComponent(typeof(UILabel))).text = Points[_color].ToString();
    }
  }

  public virtual void Deserialize (Hashtable Props)
  {
    // The values arrive as text from the saved line, so each one is parsed back to an int.
    Points["white"] = int.Parse((String)Props["white"]);
    Points["black"] = int.Parse((String)Props["black"]);
    ScoredRound = int.Parse((String)Props["ScoredRound"]);
    Show();
  }

  public virtual Hashtable Serialize ()
  {
    Hashtable _props = new Hashtable();
    _props["Name"] = name;
    _props["white"] = Points["white"];
    _props["black"] = Points["black"];
    _props["ScoredRound"] = ScoredRound;
    return _props;
  }
}
