using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's side of the platform's sign-in and turn-based match service. Each static event is
/// raised when the service reports its happening.
/// </summary>
[System.Serializable]
public class GameHubAI : MonoBehaviour
{
  public static event Action OnAuthenticationComplete;
  public static event Action OnExistingMatchLoaded;
  public static event Action OnMatchDeclined;
  public static event Action OnMatchEnded;
  public static event Action OnNewMatchLoaded;
  public static event Action OnOtherPlayerJoined;
  public static event Action OnPicturesLoaded;
  public static event Action OnShowScore;

  public Hashtable AliasTable = new Hashtable();
  public bool isAuthenticated;
  public string LocalPlayerId;
  public TurnBasedMatch match;
  public bool MPGameEnded;
  public bool MultiPlayerGameRunning;
  public Hashtable PhotoTable = new Hashtable();
  public string RemotePlayerId;

  public virtual bool IsCurrentPlayersTurn
  {
    get { return match != null && match.CurrentParticipant == LocalPlayerId; }
  }

  public virtual void Start ()
  {
    StartCoroutine(Authenticate());
  }

  /// <summary>
  /// Sign-in answers in a later frame; without a player it fails and the player stays signed out.
  /// </summary>
  public virtual IEnumerator Authenticate ()
  {
    yield return null;
    string _player = TurnBasedService.SignIn();
    if (_player == null)
      yield break;

    isAuthenticated = true;
    LocalPlayerId = _player;
    LoadPlayer(_player);
    OnAuthenticationComplete();
    OnPicturesLoaded();
  }

  public virtual void LoadPlayer (string PlayerId)
  {
    AliasTable[PlayerId] = TurnBasedService.Alias(PlayerId);
    PhotoTable[PlayerId] = TurnBasedService.LoadPhoto(PlayerId);
  }

  public virtual string DetermineNextPlayer ()
  {
    return RemotePlayerId;
  }

  public virtual void TakeTurn (byte[] Data, string NextPlayer)
  {
    TurnBasedService.TakeTurn(match, Data, NextPlayer);
  }

  /// <summary>
  /// The game is over: the match ends, for this host too.
  /// </summary>
  public virtual void EndMatch (string Data)
  {
    if (match != null && match.Status != "ended")
      TurnBasedService.End(match, Encoding.UTF8.GetBytes(Data));
    MPGameEnded = true;
    MultiPlayerGameRunning = false;
  }

  public virtual void IncreaseScore (int Points)
  {
    TurnBasedService.IncreaseScore(LocalPlayerId, Points);
  }

  public virtual void ReportAchievement (int Achievement)
  {
    TurnBasedService.ReportAchievement(LocalPlayerId, Achievement);
  }

  public virtual void ShowAchievements ()
  {
    TurnBasedService.ShowAchievements(LocalPlayerId);
  }

  public virtual void ShowLeaderboard ()
  {
    TurnBasedService.ShowLeaderboard(LocalPlayerId);
  }

  public virtual void ShowScore ()
  {
    OnShowScore();
  }

  // THE SERVICE'S MATCH SCREENS

  /// <summary>
  /// Starts a match against the opponent; the local player is white and moves first.
  /// </summary>
  public virtual void NewMatch (string Opponent)
  {
    match = TurnBasedService.CreateMatch(LocalPlayerId, Opponent);
    RemotePlayerId = Opponent;
    LoadPlayer(Opponent);
    OnNewMatchLoaded();
  }

  /// <summary>
  /// Picks a match of the local player's list: an invitation is accepted, and the event tells
  /// whether it ended, was declined, is new or goes on. An ended or declined match reaches its
  /// handlers as a running match would; the player who resigned it only leaves it.
  /// </summary>
  public virtual void OpenMatch (string MatchId)
  {
    TurnBasedMatch _match = LocalMatch(MatchId);
    if (_match == null)
      return;

    match = _match;
    RemotePlayerId = match.Participants[0] == LocalPlayerId ? match.Participants[1] : match.Participants[0];
    LoadPlayer(RemotePlayerId);
    if (match.Resigned == LocalPlayerId)
      LeaveMatch();
    else if (match.Status == "ended" || match.Status == "declined")
    {
      MPGameEnded = false;
      MultiPlayerGameRunning = true;
      if (match.Status == "ended")
        OnMatchEnded();
      else
        OnMatchDeclined();
    }
    else
    {
      if (match.Status == "invited" && match.Participants[1] == LocalPlayerId)
        TurnBasedService.Accept(match);
      // A match in which no turn was taken has no state yet: its first player starts it anew.
      if (match.Data.Length == 0 && IsCurrentPlayersTurn)
        OnNewMatchLoaded();
      else
        OnExistingMatchLoaded();
    }
  }

  public virtual void QuitMatch (string MatchId)
  {
    TurnBasedMatch _match = LocalMatch(MatchId);
    if (_match == null)
      return;

    TurnBasedService.Quit(_match, LocalPlayerId);
    if (match != null && match.MatchId == MatchId)
      LeaveMatch();
  }

  /// <summary>
  /// The local player resigned: his match ends for him, with no message, and the title comes back.
  /// </summary>
  public virtual void LeaveMatch ()
  {
    match = null;
    MPGameEnded = true;
    MultiPlayerGameRunning = false;
    ((GameHubEvents)GetComponent(typeof(GameHubEvents))).BackToMenu();
  }

  public virtual void DeclineMatch (string MatchId)
  {
    TurnBasedMatch _match = LocalMatch(MatchId);
    if (_match != null)
      TurnBasedService.Decline(_match);
  }

  public virtual void DeleteMatch (string MatchId)
  {
    TurnBasedMatch _match = TurnBasedService.LoadMatch(MatchId);
    if (_match != null)
      TurnBasedService.Remove(_match, LocalPlayerId);
  }

  /// <summary>
  /// A match of the local player's list, or null.
  /// </summary>
  public virtual TurnBasedMatch LocalMatch (string MatchId)
  {
    return TurnBasedService.Matches(LocalPlayerId).Find(m => m.MatchId == MatchId);
  }

  public virtual List<TurnBasedMatch> Matches ()
  {
    List<TurnBasedMatch> _matches = TurnBasedService.Matches(LocalPlayerId);
    foreach (TurnBasedMatch _match in _matches)
      foreach (string _player in _match.Participants)
        LoadPlayer(_player);
    return _matches;
  }

  /// <summary>
  /// The games list's words for a match's status.
  /// </summary>
  public virtual string MatchStatus (TurnBasedMatch Match)
  {
    if (Match.Status == "ended" || Match.Status == "declined")
      return "game over";
    if (Match.Status == "invited" && Match.Participants[1] == LocalPlayerId)
      return "invited";
    return Match.CurrentParticipant == LocalPlayerId ? "it is your turn" : "waiting for turn";
  }

  /// <summary>
  /// While the local player's invitation is open, the service is asked whether it was accepted.
  /// </summary>
  public virtual void Update ()
  {
    if (match == null || match.Status != "invited" || match.Participants[0] != LocalPlayerId)
      return;

    TurnBasedMatch _match = TurnBasedService.LoadMatch(match.MatchId);
    if (_match == null || _match.Status == "invited")
      return;

    match.Status = _match.Status;
    if (match.Status == "open")
      OnOtherPlayerJoined();
  }
}
