/*
 * Shows and hides the title screen through its ShowHideAI; showing it also sets the game's mode to
 * None.
 */
using UnityEngine;

[System.Serializable]
public class DialogTitleAI : MonoBehaviour
{
  public GameObject ButtonScore;
  public GameObject ButtonTwoPlayers;
  GameAI Game;
  ShowHideAI ShowHide;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
    ShowHide = (ShowHideAI)GetComponent(typeof(ShowHideAI));
    // Both buttons are found as named children, so Awake overwrites whatever the inspector
    // assigned to these public fields.
    ButtonScore = transform.Find("ButtonScore").gameObject;
    ButtonTwoPlayers = transform.Find("ButtonTwoPlayers").gameObject;
  }

  /// <summary>
  /// The title screen is where no game mode is chosen.
  /// </summary>
  public virtual void Show ()
  {
    Game.Mode = GameAI.GameMode.None;
    ShowHide.Show();
  }

  public virtual void Hide ()
  {
    ShowHide.Hide();
  }
}
