using UnityEngine;

[System.Serializable]
public class DialogInGameOptionsAI : MonoBehaviour
{
  GameAI Game;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
  }

  /// <summary>
  /// Leaves the game for the title screen: a shown score goes away and a match stops running here.
  /// </summary>
  public virtual void Back ()
  {
    Game.DialogScore.Reset();
    Game.GameHub.MultiPlayerGameRunning = false;
    ((ShowHideAI)GetComponent(typeof(ShowHideAI))).Hide();
    Game.DialogTitle.Show();
    Game.PlaySound("Theme");
  }
}
