using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the pause tasks that are held while the game runs in debug mode.
/// </summary>
[System.Serializable]
public class DialogDebugAI : MonoBehaviour
{
  GameAI Game;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
  }

  public virtual void Update ()
  {
    if (!Game.DebugModeOn)
      return;

    string _tasks = String.Empty;
    foreach (DictionaryEntry _task in Game.Tasks)
      _tasks += _task.Key + " x" + _task.Value + "\n";
    ((UILabel)GetComponent(typeof(UILabel))).text = _tasks;
  }
}
