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
  /// Leaves the game for the title screen.
  /// </summary>
  public virtual void Back ()
  {
    ((ShowHideAI)GetComponent(typeof(ShowHideAI))).Hide();
    Game.DialogTitle.Show();
    Game.PlaySound("Theme");
  }
}
