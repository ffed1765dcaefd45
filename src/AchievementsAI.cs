using UnityEngine;

/// <summary>
/// Unlocks each achievement once for the local player: 1, the first bridge destroyed; 2, three
/// cards played in one turn; 22, a game won early because the opponent has no bridges left.
/// </summary>
[System.Serializable]
public class AchievementsAI : MonoBehaviour
{
  public int BridgesDestroyed;
  public int CardsPlayedInTurn;
  GameAI Game;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
  }

  public virtual void AddCardsPlayedInTurn (int Nr)
  {
    CardsPlayedInTurn += Nr;
  }

  public virtual void CheckAchievement (int Achievement)
  {
    bool _reached = false;
    if (Achievement == 1)
      _reached = BridgesDestroyed >= 1 && Game.CurrentPlayer == Game.Me;
    if (Achievement == 2)
      _reached = CardsPlayedInTurn >= 3 && Game.CurrentPlayer == Game.Me;
    if (Achievement == 22)
      _reached = Game.DialogScore.TotalDefeat && Game.Rules.GetOccupiedBridges(Game.Me.Color).Length > 0;

    if (!_reached || PlayerPrefs.HasKey("Achievement" + Achievement))
      return;

    PlayerPrefs.SetInt("Achievement" + Achievement, 1);
    Game.PlaySound("Achievement");
    Game.Message.Converse(Game.Localize("Achievement" + Achievement), 2.0f);
    if (Game.GameHub.isAuthenticated)
      Game.GameHub.ReportAchievement(Achievement);
  }

  public virtual void Reset ()
  {
    BridgesDestroyed = 0;
    CardsPlayedInTurn = 0;
  }

  public virtual void ResetTurn ()
  {
    CardsPlayedInTurn = 0;
  }

  public virtual void UpdateBridgesDestroyed (int Nr)
  {
    BridgesDestroyed += Nr;
  }
}
