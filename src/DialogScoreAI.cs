using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The score between rounds. A round's points are given once, when the deck and the open cards
/// are empty: 1 after round 1, 2 after round 2 and the difference in islands after round 3, to the
/// player with more islands. Round 3, or a player left without bridges (TotalDefeat), ends the game.
/// </summary>
[System.Serializable]
public class DialogScoreAI : MonoBehaviour
{
  public bool TotalDefeat;
  GameAI Game;
  ShowHideAI ShowHide;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
    ShowHide = (ShowHideAI)GetComponent(typeof(ShowHideAI));
  }

  /// <summary>
  /// Hides the dialog and clears its figures and a total defeat; a shown dialog lets the game go on.
  /// </summary>
  public virtual void Reset ()
  {
    TotalDefeat = false;
    foreach (string _color in new string[] { "white", "black" })
    {
      SetLabel("ScoreIslands" + _color, String.Empty);
      SetLabel("ScorePoints" + _color, String.Empty);
    }
    if (ShowHide.State != "Shown")
      return;

    ShowHide.Hide();
    Game.RemovePauseTask("DialogScoreAI: ShowScore");
  }

  public virtual void SetAvatarPicture (Texture2D Picture, string Color)
  {
    ((UITexture)transform.Find("ScoreAvatar" + Color).GetComponent(typeof(UITexture))).mainTexture = Picture;
  }

  public virtual void SetAvatarPicture (string SpriteName, string Color)
  {
    ((UISprite)transform.Find("ScoreSprite" + Color).GetComponent(typeof(UISprite))).spriteName = SpriteName;
  }

  public virtual void SetLabel (string Label, string Text)
  {
    ((UILabel)transform.Find(Label).GetComponent(typeof(UILabel))).text = Text;
  }

  public virtual void ShowScore ()
  {
    StartCoroutine(Score());
  }

  /// <summary>
  /// Waits for the last move to settle, then scores. The dialog keeps the game paused until the
  /// next round resets it.
  /// </summary>
  public virtual IEnumerator Score ()
  {
    Game.AddPauseTask("DialogScoreAI: ShowScore");
    yield return new WaitForSeconds(2);

    bool _roundOver = !Game.OpenCards.CardsLeft() && !Game.Deck.CardsLeft();
    int _white = Game.IslandsController.NrOfIslands("white");
    int _black = Game.IslandsController.NrOfIslands("black");
    if (_roundOver && Game.ResultsController.ScoredRound < Game.CurrentRound)
    {
      int _points = Game.CurrentRound >= 3 ? Math.Abs(_white - _black) : Game.CurrentRound;
      if (_white != _black)
        Game.ResultsController.AddPoints(_white > _black ? "white" : "black", _points);
      Game.ResultsController.ScoredRound = Game.CurrentRound;
      Game.ResultsController.Show();
    }

    if (TotalDefeat || (_roundOver && Game.CurrentRound >= 3))
    {
      EndGame();
      Game.RemovePauseTask("DialogScoreAI: ShowScore");
      yield break;
    }

    Game.PlaySound("Score");
    foreach (Transform _child in Game.Players.transform)
    {
      PlayerAI _player = (PlayerAI)_child.GetComponent(typeof(PlayerAI));
      SetLabel("ScoreName" + _player.Color, _player.ProfileName);
    }
    SetLabel("ScoreIslandswhite", _white.ToString());
    SetLabel("ScoreIslandsblack", _black.ToString());
    SetLabel("ScorePointswhite", Game.ResultsController.Points["white"].ToString());
    SetLabel("ScorePointsblack", Game.ResultsController.Points["black"].ToString());
    // The next round is only for a round that is over.
    ((UIButton)transform.Find("ButtonNewRound").GetComponent(typeof(UIButton))).isEnabled = _roundOver;
    ShowHide.Show();

    if (!_roundOver)
      Game.RemovePauseTask("DialogScoreAI: ShowScore");
  }

  /// <summary>
  /// The winner has the most points, or, with TotalDefeat, is the player who still has bridges.
  /// A match is ended at the service with the final state, or with "TotalDefeat".
  /// </summary>
  public virtual void EndGame ()
  {
    int _white = (int)Game.ResultsController.Points["white"];
    int _black = (int)Game.ResultsController.Points["black"];
    string _winner = _white > _black ? "white" : _black > _white ? "black" : String.Empty;
    if (TotalDefeat)
      _winner = Game.Rules.GetOccupiedBridges("white").Length > 0 ? "white" : "black";

    if (Game.Mode == GameAI.GameMode.MultiPlayer)
      Game.GameHub.EndMatch(TotalDefeat ? "TotalDefeat" : Game.GameStateManager.GetState(String.Empty));

    ((DialogEndGameAI)GameObject.Find("DialogEndGame").GetComponent(typeof(DialogEndGameAI))).Show(_winner);
    Game.Mode = GameAI.GameMode.None;
  }
}
