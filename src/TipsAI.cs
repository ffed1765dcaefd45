using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows each tip once, while the game's tips are on, until the next touch closes it.
/// </summary>
[System.Serializable]
public class TipsAI : MonoBehaviour
{
  public List<int> TipsShown = new List<int>();
  public int TipShowing = -1;
  GameAI Game;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
  }

  public virtual IEnumerator CheckTip (int Tip)
  {
    if (!Game.ShowTips || TipsShown.Contains(Tip))
      yield break;

    TipsShown.Add(Tip);
    TipShowing = Tip;
    ((UILabel)GetComponent(typeof(UILabel))).text = Game.Localize("Tip" + Tip);
  }

  public virtual void HighlightsOff ()
  {
    if (TipShowing < 0)
      return;

    TipShowing = -1;
    ((UILabel)GetComponent(typeof(UILabel))).text = String.Empty;
  }
}
