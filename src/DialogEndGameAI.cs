/*
 * Fills and shows the end-of-game dialog. Show writes each player's points, picks the winner's
 * name and then reveals the dialog through its ShowHideAI. The helpers find children by names
 * built from a colour, such as "EndAvatarwhite" or "EndSpriteblack".
 */
using System;
using UnityEngine;

[System.Serializable]
public class DialogEndGameAI : MonoBehaviour
{
  GameAI Game;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
  }

  public virtual void SetAvatarPicture (Texture2D Picture, string Color)
  {
    ((UITexture)transform.Find("EndAvatar" + Color).GetComponent(typeof(UITexture))).mainTexture = Picture;
  }

  public virtual void SetAvatarPicture (string SpriteName, string Color)
  {
    ((UISprite)transform.Find("EndSprite" + Color).GetComponent(typeof(UISprite))).spriteName = SpriteName;
  }

  public virtual void SetLabel (string Label, string Text)
  {
    ((UILabel)transform.Find(Label).GetComponent(typeof(UILabel))).text = Text;
  }

  /// <summary>
  /// Shows the winner's colour and name (none on a draw) and both players' points.
  /// </summary>
  public virtual void Show (string Winner)
  {
    // The name starts as the localized "Draw" and changes only when a player's colour equals
    // Winner. A Winner that matches no colour therefore still shows a draw.
    string _name = Game.Localize("Draw");
    foreach (Transform _child in Game.Players.transform)
    {
      PlayerAI _player = (PlayerAI)_child.GetComponent(typeof(PlayerAI));
      // For example, a white player named "Ann" with 7 points puts "Ann: 7" into EndPointswhite.
      SetLabel("EndPoints" + _player.Color, _player.ProfileName + ": " + Game.ResultsController.Points[_player.Color]);
      if (_player.Color == Winner)
        _name = _player.ProfileName;
    }
    SetLabel("EndWinner", _name);
    Game.PlaySound("EndGame");
    ((ShowHideAI)GetComponent(typeof(ShowHideAI))).Show();
  }
}
