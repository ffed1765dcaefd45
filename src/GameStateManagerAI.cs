using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The saved state: one line per object, Game.Hash2String of its Serialize(), then a line with the
/// replay steps. The Game, both players, every card (grouped by parent, in child order), the
/// bridges, the islands and the results are saved.
/// </summary>
[System.Serializable]
public class GameStateManagerAI : MonoBehaviour
{
  public string BaseState;
  public string UndoState;
  GameAI Game;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
  }

  public virtual string GetState (string ReplaySteps)
  {
    List<string> _lines = new List<string>();
    _lines.Add(Game.Hash2String(Game.Serialize()));
    List<Transform> _parents = new List<Transform>();
    foreach (Transform _player in Game.Players.transform)
    {
      _lines.Add(Game.Hash2String(((PlayerAI)_player.GetComponent(typeof(PlayerAI))).Serialize()));
      _parents.Add(_player);
    }
    _parents.Add(Game.Deck.transform);
    _parents.Add(Game.OpenCards.transform);
    _parents.Add(Game.Discarded.transform);
    foreach (Transform _parent in _parents)
      foreach (Transform _card in _parent)
        _lines.Add(Game.Hash2String(((CardAI)_card.GetComponent(typeof(CardAI))).Serialize()));
    foreach (BridgeAI _bridge in Game.BridgesController.Bridges)
      _lines.Add(Game.Hash2String(_bridge.Serialize()));
    _lines.Add(Game.Hash2String(Game.IslandsController.Serialize()));
    _lines.Add(Game.Hash2String(Game.ResultsController.Serialize()));
    _lines.Add("ReplaySteps:" + ReplaySteps);
    return String.Join("\n", _lines.ToArray());
  }

  /// <summary>
  /// Splits a line on '|' and each entry on its first ':'.
  /// </summary>
  public virtual Hashtable String2Hash (string Line)
  {
    Hashtable _props = new Hashtable();
    foreach (string _entry in Line.Split(new char[] { '|' }))
      if (_entry.IndexOf(':') > 0)
        _props[_entry.Substring(0, _entry.IndexOf(':'))] = _entry.Substring(_entry.IndexOf(':') + 1);
    return _props;
  }

  /// <summary>
  /// Gives each line to the Deserialize of the object its "Name" entry names.
  /// </summary>
  public virtual void SetState (string State)
  {
    foreach (string _line in State.Split(new char[] { '\n' }))
    {
      Hashtable _props = String2Hash(_line);
      if (_props.ContainsKey("ReplaySteps"))
        Game.ReplaySteps = (String)_props["ReplaySteps"];
      GameObject _object = _props.ContainsKey("Name") ? GameObject.Find((String)_props["Name"]) : null;
      if (_object != null)
        ((SerializableGameObject)_object.GetComponent(typeof(SerializableGameObject))).Deserialize(_props);
    }
  }

  public virtual IEnumerator AddUndoState ()
  {
    UndoState = GetState(Game.ReplaySteps);
    yield break;
  }

  /// <summary>
  /// Single player only: once the game is not paused, the state goes to PlayerPrefs.
  /// </summary>
  public virtual IEnumerator AutoSave ()
  {
    if (Game.Mode != GameAI.GameMode.SinglePlayer)
      yield break;

    while (Game.Paused)
      yield return new WaitForSeconds(0.5f);

    PlayerPrefs.SetString("AutoSave", GetState(Game.ReplaySteps));
  }

  /// <summary>
  /// Restores a match's state and its replay steps, then replays them.
  /// </summary>
  public virtual IEnumerator LoadMatch (string Data)
  {
    Game.AddPauseTask("GameStateManagerAI: LoadMatch");
    SetState(Data);
    Game.ShowMultiPlayers(true);
    Game.CurrentPlayer.EnableCards();
    Game.OtherPlayer.DisableCards();
    Game.PostConditions(true);
    Game.RemovePauseTask("GameStateManagerAI: LoadMatch");
    yield return StartCoroutine(Game.Replay());
  }

  /// <summary>
  /// Without EndTurn the state, once no other task runs, becomes the base of the turn; with
  /// EndTurn the base and the turn's replay steps go to the other player.
  /// </summary>
  public virtual IEnumerator SaveMatch (bool EndTurn)
  {
    if (EndTurn)
    {
      ((GameHubEvents)Game.GameHub.GetComponent(typeof(GameHubEvents))).SaveMatch(BaseState + Game.ReplaySteps, true);
      yield break;
    }

    // A replay holds one task of its own while it saves.
    while (Game.NrPauseTasks > (Game.Replaying ? 1 : 0))
      yield return new WaitForSeconds(0.5f);

    BaseState = GetState(String.Empty);
  }
}
