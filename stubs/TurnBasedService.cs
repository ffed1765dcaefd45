// Stand-in for the platform's sign-in, turn-based match, achievement and leaderboard service: matches and scores are files in one folder.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A match between two participants; the first one started it. Status is "open", "invited",
/// "ended" or "declined"; Resigned names the participant who resigned.
/// </summary>
public class TurnBasedMatch
{
  public string MatchId;
  public string[] Participants;
  public string CurrentParticipant;
  public string Status;
  public byte[] Data = new byte[0];
  public string Resigned = "";
}

public static class TurnBasedService
{
  /// The folder named by GAMEHUB_DIR, else matches/ in the working folder.
  static string Folder
  {
    get
    {
      string _dir = Environment.GetEnvironmentVariable("GAMEHUB_DIR");
      _dir = string.IsNullOrEmpty(_dir) ? "matches" : _dir;
      Directory.CreateDirectory(_dir);
      return _dir;
    }
  }

  /// The local player named by GAMEHUB_PLAYER, or null when sign-in fails.
  public static string SignIn()
  {
    string _player = Environment.GetEnvironmentVariable("GAMEHUB_PLAYER");
    return string.IsNullOrEmpty(_player) ? null : _player;
  }

  public static string Alias(string playerId) { return playerId; }

  public static Texture2D LoadPhoto(string playerId) { return new Texture2D(64, 64) { name = playerId }; }

  public static TurnBasedMatch CreateMatch(string player, string opponent)
  {
    int _nr = 1;
    while (File.Exists(MatchFile(player + "-" + opponent + "-" + _nr))) _nr++;
    TurnBasedMatch _match = new TurnBasedMatch { MatchId = player + "-" + opponent + "-" + _nr, Participants = new string[] { player, opponent }, CurrentParticipant = player, Status = "invited" };
    Save(_match);
    return _match;
  }

  public static TurnBasedMatch LoadMatch(string matchId)
  {
    if (!File.Exists(MatchFile(matchId))) return null;
    Dictionary<string, string> _v = new Dictionary<string, string>();
    foreach (string _line in File.ReadAllLines(MatchFile(matchId)))
      _v[_line.Substring(0, _line.IndexOf('='))] = _line.Substring(_line.IndexOf('=') + 1);
    return new TurnBasedMatch { MatchId = matchId, Participants = _v["participants"].Split(','), CurrentParticipant = _v["current"], Status = _v["status"], Resigned = _v["resigned"], Data = Convert.FromBase64String(_v["data"]) };
  }

  /// The player's list: an invitation reaches the invited player with the first player's first
  /// turn, and a match the player removed is gone.
  public static List<TurnBasedMatch> Matches(string player)
  {
    List<TurnBasedMatch> _matches = new List<TurnBasedMatch>();
    string[] _removed = Read(player + ".removed");
    foreach (string _file in Directory.GetFiles(Folder, "*.match"))
    {
      TurnBasedMatch _match = LoadMatch(Path.GetFileNameWithoutExtension(_file));
      bool _handedOn = _match.Participants[0] == player || _match.Data.Length > 0;
      if (Array.IndexOf(_match.Participants, player) >= 0 && _handedOn && Array.IndexOf(_removed, _match.MatchId) < 0)
        _matches.Add(_match);
    }
    return _matches;
  }

  public static void TakeTurn(TurnBasedMatch match, byte[] data, string nextParticipant)
  {
    match.Data = data;
    match.CurrentParticipant = nextParticipant;
    Save(match);
  }

  public static void Accept(TurnBasedMatch match) { match.Status = "open"; Save(match); }

  public static void Decline(TurnBasedMatch match) { match.Status = "declined"; Save(match); }

  /// The player resigns: the match ends with "Quit" as its data.
  public static void Quit(TurnBasedMatch match, string player)
  {
    match.Resigned = player;
    End(match, System.Text.Encoding.UTF8.GetBytes("Quit"));
  }

  public static void End(TurnBasedMatch match, byte[] data) { match.Status = "ended"; match.Data = data; Save(match); }

  /// The match leaves the player's own list only.
  public static void Remove(TurnBasedMatch match, string player)
  {
    File.AppendAllLines(Path.Combine(Folder, player + ".removed"), new string[] { match.MatchId });
  }

  public static void ReportAchievement(string player, int achievement)
  {
    List<string> _unlocked = new List<string>(Read(player + ".achievements"));
    if (!_unlocked.Contains(achievement.ToString())) _unlocked.Add(achievement.ToString());
    File.WriteAllLines(Path.Combine(Folder, player + ".achievements"), _unlocked);
  }

  /// The service's own achievements screen.
  public static void ShowAchievements(string player)
  {
    Console.WriteLine("achievements of " + player + ": " + string.Join(", ", Read(player + ".achievements")));
  }

  /// The service's own leaderboard screen: every player's score, best first.
  public static void ShowLeaderboard(string player)
  {
    List<string> _players = new List<string>();
    foreach (string _file in Directory.GetFiles(Folder, "*.score")) _players.Add(Path.GetFileNameWithoutExtension(_file));
    _players.Sort((a, b) => Score(b).CompareTo(Score(a)));
    Console.WriteLine("leaderboard for " + player + ":");
    foreach (string _p in _players) Console.WriteLine("  " + _p + " " + Score(_p));
  }

  public static void IncreaseScore(string player, int points)
  {
    File.WriteAllText(Path.Combine(Folder, player + ".score"), (Score(player) + points).ToString());
  }

  static int Score(string player)
  {
    string[] _score = Read(player + ".score");
    return _score.Length == 0 ? 0 : int.Parse(_score[0]);
  }

  static string[] Read(string file)
  {
    string _path = Path.Combine(Folder, file);
    return File.Exists(_path) ? File.ReadAllLines(_path) : new string[0];
  }

  static string MatchFile(string matchId) { return Path.Combine(Folder, matchId + ".match"); }

  static void Save(TurnBasedMatch match)
  {
    File.WriteAllLines(MatchFile(match.MatchId), new string[] {
      "participants=" + string.Join(",", match.Participants), "current=" + match.CurrentParticipant,
      "status=" + match.Status, "resigned=" + match.Resigned, "data=" + Convert.ToBase64String(match.Data) });
  }
}
