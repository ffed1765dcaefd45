/*
 * Runs a two-player card-and-bridge game as a central Unity component. Start looks up the other
 * scene controllers, and Update turns taps and clicks into card, bridge-highlight or discard-pile
 * actions. A turn passes through ChangeTurn, PreTurnConditions, PerformTurn and PostConditions. A
 * table of named, counted pause tasks drives Paused and the enabled state of the end-turn and menu
 * buttons, and the AI loop and several coroutines wait on Paused before they go on. Player actions
 * are recorded as a comma-separated step string that Replay plays back in multiplayer games, and
 * Serialize and Deserialize save and restore the turn, round, mode and match id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Holds the scene-wide game state that the other controllers reach through their references to
/// this component, and implements the save interface through Serialize and Deserialize.
/// </summary>
[System.Serializable]
public class GameAI : MonoBehaviour, SerializableGameObject
{
  /// <summary>
  /// SinglePlayer lets the computer play black. MultiPlayer blocks input while the current player's
  /// id is not the local id, unless a replay is running. None is treated like SinglePlayer when
  /// picking Me, and it sends Escape to the title dialogs.
  /// </summary>
  public enum GameMode
  {
    SinglePlayer = 1,
    MultiPlayer  = 2,
    None         = 3
  }

  public AchievementsAI       Achievements;
  public BridgesControllerAI  BridgesController;
  public ButtonEndTurnAI      ButtonEndTurn;
  /// <summary>
  /// The player whose turn it is; PerformTurn swaps it with OtherPlayer at each turn change.
  /// </summary>
  public PlayerAI             CurrentPlayer;
  /// <summary>
  /// Set to 1 by Start and Reset and raised by StartNewRound; in round 3, with no open or deck
  /// cards left, PerformTurn goes to final scoring.
  /// </summary>
  public int                  CurrentRound;
  public bool                 DebugModeOn;
  public DialogDebugAI        DialogDebug;
  public DialogGamesListAI    DialogGamesList;
  public DialogScoreAI        DialogScore;
  public DialogTitleAI        DialogTitle;
  public DeckAI               Deck;
  public Texture2D            DefaultProfileTexture;
  public GameObject           DeckPrefab;
  public DiscardedAI          Discarded;
  public EffectsAI            Effects;
  public GameObject           EmptyCard;
  public bool                 FirstTurnPlayed;
  public GameStateManagerAI   GameStateManager;
  public UILabel              HistoryText;
  public DialogInGameOptionsAI InGameOptions;
  public IslandsControllerAI  IslandsController;
  public String               KahunaVersion = "V1.3";
  public String               MatchID;
  /// <summary>
  /// The local player, chosen by DetermineMe; Update ignores taps while CurrentPlayer differs from
  /// it.
  /// </summary>
  public PlayerAI             Me;
  public MessageAI            Message;
  public GameMode             Mode;
  public bool                 MusicEnabled;
  /// <summary>
  /// Stays true until a replay step is recorded or PostConditions runs; MakeAIMove does nothing
  /// while it is set, and PostConditions skips saving.
  /// </summary>
  public bool                 NewGame = true;
  /// <summary>
  /// Mirrors Tasks.Count, so it counts distinct task names, not nesting: adding "A" twice gives
  /// Tasks["A"] = 2 but NrPauseTasks = 1.
  /// </summary>
  public int                  NrPauseTasks;
  public OpenCardsAI          OpenCards;
  public GameObject           OpenCardsPrefab;
  public PlayerAI             OtherPlayer;
  public bool                 Paused;
  public GameObject           PlayerPrefab;
  public GameObject           Players;
  public bool                 Replayed;
  /// <summary>
  /// While true, new steps are not recorded, remote-turn actions pass the local-player checks, and
  /// Update ignores taps.
  /// </summary>
  public bool                 Replaying;
  /// <summary>
  /// Each step is a one-letter action with an optional object name: "C" card, "H" bridge highlight,
  /// "D" discard pile, "E" end turn. Drawing a card named X and then discarding gives "CX,D".
  /// </summary>
  public String               ReplaySteps;
  public String               ReplayLastName;
  /// <summary>
  /// The step string as it was before the most recent AddReplayStep call.
  /// </summary>
  public String               ReplayLastState;
  public ResultsAI            ResultsController;
  public RulesAI              Rules;
  /// <summary>
  /// PlaySound indexes this array directly: 0 theme, 1 beach, 2 winning stone, 3 losing bridge, 4
  /// bridge, 5–6 select, 8 score, 9 end game, 10–11 card, 13 draw, 14 achievement.
  /// </summary>
  public AudioClip[]          Sounds;
  public bool                 SoundsEnabled = true;
  public bool                 ShowTips = true;
  public TipsAI               Tips;
  public UIRootAI             UIRoot;
  public ShowHideAI           DialogGameOptionsShowHide;
  public ShowHideAI           DialogAboutShowHide;
  public ShowHideAI           DialogTutorialShowHide;
  /// <summary>
  /// Maps each pause-task name to an int count of how many times it is currently held.
  /// </summary>
  public Hashtable            Tasks;
  public GameHubAI            GameHub;
  public int                  Quality = 1;
  /// <summary>
  /// Copied from Replaying by PreTurnConditions, so PostConditions can skip the multiplayer save
  /// for a turn that a replay started.
  /// </summary>
  public bool                 TriggeredByReplay;
  /// <summary>
  /// Kept as handles so the score and end-game sounds can mute each other, and so Theme and
  /// StopSound can mute both.
  /// </summary>
  public AudioSource ScoreSound;
  public AudioSource EndGameSound;
  /// <summary>
  /// The LeanTween id of the pulsing end-turn button, kept so a new pulse can cancel the old one
  /// first.
  /// </summary>
  public object endTurnAnimationId;

  public virtual void Awake ()
  {
    // Must exist before Start calls AddPauseTask; Unity runs Awake before Start.
    Tasks = new Hashtable();
    Tips = FindObjectOfType(typeof(TipsAI)) as TipsAI;

    // Maps the system language name to a localization language name, and falls back to English for
    // any other language.
    if (Application.systemLanguage.ToString() == "Dutch")
      Localization.language = "Nederlands";
    else if (Application.systemLanguage.ToString() == "German")
      Localization.language = "Deutsch";
    else if (Application.systemLanguage.ToString() == "French")
      Localization.language = "Français";
    else
      Localization.language = SystemLanguage.English.ToString();
  }

  // TASKS
  public virtual void ShowTasks ()
  {
  }

  public virtual void ResetTasks ()
  {
	  // Drops every count at once, however many times each task was added.
	  Tasks.Clear();
    Paused = false;
    // Re-enables both buttons without the computer-turn check that RemovePauseTask makes.
    UIRoot.ButtonEndTurn.isEnabled = true;
    UIRoot.ButtonMenu.isEnabled = true;
  }

  public virtual void AddPauseTask (string Task)
  {
    // The Hashtable holds boxed ints, so the count is read back through its string form and
    // incremented.
    if (Tasks.Contains(Task))
      Tasks[Task] = int.Parse(Tasks[Task].ToString()) + 1;
    else
      Tasks[Task] = 1;

    NrPauseTasks = Tasks.Count;
    // Tasks always holds at least the task just added, so this branch always pauses and disables
    // both buttons.
    if (Tasks.Count > 0)
    {
      Paused = true;
      UIRoot.ButtonEndTurn.isEnabled = false;
      UIRoot.ButtonMenu.isEnabled = false;
    }
  }

  // ACTIONS

  public virtual void AddReplayStep (string Action, GameObject Obj)
  {
    // Steps that come from a replayed remote turn are not recorded a second time.
    if (Replaying)
      return;

    if (Obj != null)
    {
        string ObjectName = Obj.name;

        // Saves the string as it was before this step is appended.
        ReplayLastState = ReplaySteps;
        if (ReplaySteps != String.Empty)
          ReplaySteps = ReplaySteps + ",";
        ReplaySteps += Action + ObjectName;
      ReplayLastName = ObjectName;
    }
    else
    {
        ReplayLastState = ReplaySteps;
        if (ReplaySteps != String.Empty)
          ReplaySteps = ReplaySteps + ",";
        ReplaySteps += Action;
    }

    // Collapses doubled commas, which can be left behind where a removed step sat between two
    // others.
    ReplaySteps = ReplaySteps.Replace(",,", ",");

    // Any recorded action marks the game as under way.
    NewGame = false;
  }

  /// <summary>
  /// Removes every "C" entry for the named card. For example "CA,CB,D" without B becomes "CA,,D"
  /// and then "CA,D"; "CB,D" becomes ",D" and then "D".
  /// </summary>
  public virtual void RemoveReplayStep (string CardName)
  {
    if (ReplaySteps.IndexOf("C" + CardName) != -1)
    {
      ReplaySteps = ReplaySteps.Replace("C" + CardName, String.Empty);
      ReplaySteps = ReplaySteps.Replace(",,", ",");
      if (ReplaySteps.Length > 1 && ReplaySteps.Substring(0, 1) == ",")
        ReplaySteps = ReplaySteps.Substring(1);
    }
  }

  /// <summary>
  /// Plays the stored steps back one by one with short delays. In multiplayer this shows the
  /// opponent's recorded turn before play continues.
  /// </summary>
  public virtual IEnumerator Replay ()
  {
      String _action = null;

      if (ReplaySteps == String.Empty)
          yield break;

      // Single-player games return here without replaying, and the steps stay stored.
      if (Mode == GameMode.SinglePlayer)
      {
          yield break;
      }

      Replaying = true;

      // The message depends on whose turn it is on this device, and the two-second wait lets it
      // show before the moves start.
      if (GameHub.IsCurrentPlayersTurn)
          Message.Converse(Localize("ReplayingOpponent"), 2.0f);
      else
          Message.Converse(Localize("ReplayingYour"), 2.0f);

      yield return new WaitForSeconds(2.0f);

      String[] _steps = ReplaySteps.Split(new char[] { ',' });
      // Holding a pause task for the whole replay blocks player input and disables the buttons
      // until the replay ends.
      AddPauseTask("GameAI: Replay");
      foreach (var _step in _steps)
      {
          if (_step == String.Empty || _step == ",")
          {
              continue;
          }

          // The first character is the action; for "C" and "H" the rest is looked up with
          // GameObject.Find, and a name that is not found is skipped.
          _action = _step.Substring(0, 1);
          GameObject _obj = null;

          if (_action == "C" || _action == "H")
          {
              _obj = GameObject.Find(_step.Substring(1));
              if (_obj != null)
              {
                  if (_action == "C")
                  {
                      // NeedParent is false because the recorded name belongs to the card object
                      // itself, not to its tapped child collider.
                      CardTouched(_obj, false);
                      yield return new WaitForSeconds(0.7f);
                  }

                  if (_action == "H")
                  {
                      // WaitWhenPaused is false because the replay's own pause task keeps Paused
                      // set.
                      HighlightTouched(_obj, false);
                      yield return new WaitForSeconds(0.7f);
                  }
              }
          }
          else if (_action == "D")
          {
              DiscardPileTouched();
          }
          else if (_action == "E")
          {
              ButtonEndTurn.EndTurn();
          }

          // Waits up to five seconds for tasks other than the replay's own; the threshold is 1
          // because the replay holds one task itself.
          int _maxWait = 0;
          while (NrPauseTasks > 1 && _maxWait < 5)
          {
              yield return new WaitForSeconds(1);
              _maxWait ++;
          }
      }

      // Saves the match once all steps have been applied, then waits without a limit until only
      // the replay task is left.
      StartCoroutine(GameStateManager.SaveMatch(false));

      while (NrPauseTasks > 1)
      {
          yield return new WaitForSeconds(1.0f);
      }

      // Clears the replay state so the next recorded turn starts from an empty step string.
      Replaying = false;
      ReplayLastName = String.Empty;
      ReplayLastState = String.Empty;
      ReplaySteps = String.Empty;

      // If the last step was an end turn, the message says the turn ended; otherwise it tells the
      // local player it is their turn.
      if (GameHub.IsCurrentPlayersTurn && !GameHub.MPGameEnded)
          if (_action != "E")
              Message.Converse(Localize("YourTurn"), 2.0f);
          else
              Message.Converse(Localize("EndedTurn"), 2.0f);

      RemovePauseTask("GameAI: Replay");

      yield return new WaitForSeconds(5);
  }

  /// <summary>
  /// Taps hit a child collider tagged Front or Back, so the card object is that collider's parent.
  /// </summary>
  public virtual void CardTouched(GameObject Card)
  {
    CardTouched(Card, true);
  }

  public virtual void CardTouched(GameObject Card, bool NeedParent)
  {
    GameObject _card = null;

    if (NeedParent)
      _card = Card.transform.parent.gameObject;
    else
      _card = Card;

    CardAI _cardAI = (CardAI)_card.GetComponent(typeof(CardAI));

    // In multiplayer, taps during the remote player's turn are ignored, unless a replay is
    // applying that player's moves.
    if (Mode == GameMode.MultiPlayer && CurrentPlayer.PlayerID != GameHub.LocalPlayerId && !Replaying)
        return;

    // This is the current player's own hand card. The branches below manage which of their cards
    // are selected, at most two at a time.
    if (_cardAI.CardStatus == "PlayerCard" && ((PlayerAI)_cardAI.transform.parent.GetComponent(typeof(PlayerAI))).Color == CurrentPlayer.Color)
    {
      PlaySound("Card");

      if (_cardAI.Selected)
      {
        CurrentPlayer.DeselectCard(_card);
      }
      else if (CurrentPlayer.NrSelectedCards == 0)
      {
        CurrentPlayer.SelectCard(_card);
      }
      // "if 1 card is selected", two situations: with bridges, with discard pile
      else if (CurrentPlayer.NrSelectedCards == 1)
      {
        // Marks this card as selected only while CanDestroy checks the pair; if the pair can
        // destroy a bridge both stay selected, otherwise this card replaces the earlier one.
        _cardAI.Selected = true;
        if (BridgesController.CanDestroy())
        {
          _cardAI.Selected = false;
          CurrentPlayer.SelectCard(_card);
        }
        else
        {
          _cardAI.Selected = false;
          CurrentPlayer.DeselectCards();
          CurrentPlayer.SelectCard(_card);
        }
      }
      else if (CurrentPlayer.NrSelectedCards == 2)
      {
        // A third tap starts a new selection with just this card.
        CurrentPlayer.DeselectCards ();
        CurrentPlayer.SelectCard(_card);
      }

      // Refreshes the bridge and discard highlights to match the new selection.
      BridgesController.HighlightBridges();
      Discarded.Highlight();
    }
    else if (_cardAI.CardStatus == "OpenCard" )
    {
      // Records the step and saves an undo state before the draw changes the board.
      AddReplayStep("C", _cardAI.gameObject);

      PlaySound("Draw");
      StartCoroutine(GameStateManager.AddUndoState());

      // Remembers the slot of the drawn card so the open row knows where the drawn card came from.
      OpenCards.PreviousSlot = _cardAI.transform.position;
      StartCoroutine(CurrentPlayer.DrawCard(_cardAI.gameObject));
      BridgesController.HighlightNone ();
      Discarded.Highlight();

      // When no open or deck cards are left before round 3, the round ends and the score is shown.
      if (!OpenCards.CardsLeft() && !Deck.CardsLeft() && CurrentRound < 3)
        DialogScore.ShowScore();
    } else if (_cardAI.CardStatus == "Deck" )
    {
        PlaySound("Draw");
        // The step is recorded with the name of the card actually drawn from the deck, not the
        // tapped deck card.
        GameObject _drawnCard = Deck.DrawCard();
        StartCoroutine(CurrentPlayer.DrawCard(_drawnCard));
        AddReplayStep("C", _drawnCard);
        BridgesController.HighlightNone ();
        Discarded.Highlight();
    }
  }

  public virtual bool ComputerIsPlaying ()
  {
    // True only for the black player in single-player mode.
    bool _is = CurrentPlayer.Color == "black";

    if (_is)
    {
      _is = Mode == GameMode.SinglePlayer;
    }

    return _is;
  }

  public virtual void ChangeTurn()
  {
    // Uses the same key as PerformTurn, so the count rises above 1 while both hold it and the
    // pause lasts until both have released it.
    AddPauseTask("GAME:CHANGETURN");
    FirstTurnPlayed = true;
    StartCoroutine(PreTurnConditions());
    RemovePauseTask("GAME:CHANGETURN");
  }

  public virtual void CreateDeck ()
  {
      // Only finds an existing scene object named Deck; nothing is created here.
      if (Deck == null)
      {
          GameObject _deck = GameObject.Find("Deck");
          if (_deck != null)
          {
              _deck.name = "Deck";
              Deck = (DeckAI)_deck.GetComponent(typeof(DeckAI));
          }
      }
  }

  public virtual void CreateOpenCards()
  {
    if (OpenCards == null)
    {
        GameObject _openCards = GameObject.Find("OpenCards");
        if (_openCards != null)
            OpenCards = (OpenCardsAI)_openCards.GetComponent(typeof(OpenCardsAI));
    }
  }

  public virtual void CreatePlayer(string PlayerName, string NewColor, string ProfileName, int Side)
  {
    GameObject _parent = GameObject.Find("Players");
    // Creates the player from the prefab at the origin under the Players object; Side is 1 for
    // white and -1 for black as CreatePlayers passes it.
    GameObject _playerObject = (GameObject)Instantiate(PlayerPrefab, new Vector3(0, 0, 0), Quaternion.identity);

    if (_playerObject != null)
    {
      _playerObject.name = PlayerName;
      _playerObject.transform.parent = _parent.transform;
      PlayerAI _player = (PlayerAI)_playerObject.GetComponent(typeof(PlayerAI));
      _player.Color = NewColor;
      _player.Side = Side;
      _player.ProfileName = ProfileName;
      _player.ShowName();
    }
  }

  public virtual void CreatePlayers()
  {
    if (!Players)
      return;

    // Builds the two default players only when the container is empty. Child 0 is white and starts
    // as CurrentPlayer, and both children must exist for the lookups below.
    if (Players.transform.childCount == 0)
    {
      CreatePlayer("1White", "white", "YOU", 1);
      CreatePlayer("2Black", "black", "Fisherman", -1);
    }

    CurrentPlayer = (PlayerAI)Players.transform.GetChild (0).GetComponent (typeof(PlayerAI));
    OtherPlayer =   (PlayerAI)Players.transform.GetChild (1).GetComponent (typeof(PlayerAI));
    OtherPlayer.DisableCards ();
  }

  /// <summary>
  /// Restores the state saved by Serialize. The values are expected as strings, for example
  /// CurrentRound "2", Mode "MultiPlayer" and NewGame "True". Any exception is caught and logged,
  /// and fields already assigned keep their new values.
  /// </summary>
  public virtual void Deserialize(Hashtable Props)
  {
    try
    {
      if (PropertySetComplete(new string[] { "CurrentPlayer", "CurrentRound", "Mode", "NewGame", "MatchID", "Mode" }, Props))
      {
        GameObject _currentPlayer = GameObject.Find((String)Props["CurrentPlayer"]);
        GameObject _otherPlayer = GameObject.Find((String)Props["OtherPlayer"]);
        int _currentRound = int.Parse((String)Props["CurrentRound"]);

        CurrentPlayer = (PlayerAI)_currentPlayer.GetComponent(typeof(PlayerAI));
        OtherPlayer = (PlayerAI)_otherPlayer.GetComponent(typeof(PlayerAI));
        CurrentRound = _currentRound;
          // Enum.Parse accepts either the member name or its number as text, such as "MultiPlayer"
          // or "2".
          Mode = (GameMode)Enum.Parse( typeof(GameMode), (String)Props["Mode"]);
        NewGame = Props["NewGame"].ToString() == "True";
        MatchID = (String)Props["MatchID"];

          ShowRound();

        ResultsController.Show();
      }
      else
          Log("Could not deserialize the properties of a Game object", "All");
    }
    catch (Exception)
    {
        Log("Error during deserialization of Game object", "All");
    }
  }

  public virtual void DetermineMe()
  {
    PlayerAI _player = null;

    // Outside multiplayer, the white player is Me and is given the local id.
    if (Mode == GameMode.SinglePlayer || Mode == GameMode.None)
    {
      foreach (Transform _child in Players.transform)
      {
        _player = (PlayerAI)_child.gameObject.GetComponent(typeof(PlayerAI));
        if (_player.Color == "white")
        {
          Me = _player;
          Me.PlayerID = GameHub.LocalPlayerId;
        }
      }
    }

    // In multiplayer, Me is the player whose id matches the local id; if none matches, Me keeps
    // its previous value.
    if (Mode == GameMode.MultiPlayer)
    {
      foreach (Transform _child in Players.transform)
      {
        _player = (PlayerAI)_child.gameObject.GetComponent(typeof(PlayerAI));
        if (_player.PlayerID == GameHub.LocalPlayerId)
          Me = _player;
      }
    }
  }

  public virtual void DetermineMusicVolume ()
  {
    AudioSource _audio = (AudioSource)GetComponent(typeof(AudioSource));

    // Music is muted only when the stored preference is 0 and the theme or beach clip is loaded; a
    // missing key counts as enabled.
    if (PlayerPrefs.HasKey("Music") && PlayerPrefs.GetInt("Music") == 0)
    {
      if (_audio.clip == Sounds[0] || _audio.clip == Sounds[1])
      {
        _audio.volume = 0;
        MusicEnabled = false;
        _audio.Pause();
        return;
      }
    }

    MusicEnabled = true;
    // The theme plays at 0.6 volume and any other clip at 0.3.
    if (_audio.clip == Sounds[0])
      _audio.volume = 0.6f;
    else
      _audio.volume = 0.3f;

    _audio.Play();
  }

  public virtual void DetermineSoundVolume ()
  {
      // Sets the global UI sound volume and SoundsEnabled, which PlaySound checks before each
      // effect.
      if (PlayerPrefs.HasKey("SoundFX") && PlayerPrefs.GetInt("SoundFX") == 0)
    {
      NGUITools.soundVolume = 0;
      SoundsEnabled = false;
    }
    else
    {
      NGUITools.soundVolume = 1;
      SoundsEnabled = true;
    }
  }

  public virtual void DiscardPileTouched ()
  {
    if (Mode == GameMode.MultiPlayer && CurrentPlayer.PlayerID != GameHub.LocalPlayerId && !Replaying)
        return;

    // Needs at least one selected card, and a discard is refused once a card has been played in
    // this turn.
    if (CurrentPlayer.NrSelectedCards > 0)
      if (CurrentPlayer.CardPlayedInTurn)
        StartCoroutine(Message.Converse("> You cannot discard after playing a card! <", 2.0f, "NoDiscard"));
      else
      {
        // The step is recorded before the discard coroutine starts.
        AddReplayStep("D", null);
          StartCoroutine(CurrentPlayer.DiscardSelectedCards(true));
      }
  }

  /// <summary>
  /// Flattens a table to "key:value|key:value", so {a:1, b:2} becomes "a:1|b:2" in Hashtable
  /// enumeration order; an empty table gives an empty string, and TrimEnd strips every trailing
  /// bar.
  /// </summary>
  public virtual string Hash2String (Hashtable Hash)
  {
    string _string = string.Empty;

    foreach (DictionaryEntry _entry in Hash)
    {
      _string += _entry.Key.ToString() + ":";
      _string += _entry.Value.ToString() + "|";
    }

    if (_string.EndsWith("|"))
      _string = _string.TrimEnd (new Char[] { '|' } );

    return _string;
  }

  public virtual void HighlightTouched (GameObject Highlight)
  {
    HighlightTouched (Highlight, true);
  }

  public virtual void HighlightTouched (GameObject Highlight, bool WaitWhenPaused)
  {
      // Taps are dropped while paused, but Replay passes false so its moves go through during its
      // own pause.
      if (Paused)
      {
          if (WaitWhenPaused)
              return;
      }

      if (Mode == GameMode.MultiPlayer && CurrentPlayer.PlayerID != GameHub.LocalPlayerId && !Replaying)
          return;

      // A discard earlier in the turn blocks playing onto bridges.
      if (CurrentPlayer.CardDiscardedInTurn)
          StartCoroutine(Message.Converse("You have already discarded a card... | ...draw a card or pass turn!", 2.0f, "AlreadyDiscarded"));
      else
      {
          // An undo state is queued, and the turn is marked as having played a card, before the
          // highlight state is checked.
          StartCoroutine(GameStateManager.AddUndoState());
          HighlightAI _highlight = (HighlightAI)Highlight.GetComponent(typeof(HighlightAI));
          CurrentPlayer.CardPlayedInTurn = true;
          BridgeAI _bridge = (BridgeAI)_highlight.transform.parent.GetComponent(typeof(BridgeAI));

          // "occupy" places the current player's stick on the parent bridge and spends the
          // selected cards; the achievement counter adds one card.
          if (_highlight.State == "occupy")
          {
              AddReplayStep("H", Highlight);
              _bridge.ShowStick(CurrentPlayer.Color, true);
              CurrentPlayer.DiscardSelectedCards();

              CurrentPlayer.ShowCards();
              BridgesController.HighlightBridges();
              Discarded.Highlight();
              Rules.CheckRules();
              Achievements.AddCardsPlayedInTurn(1);
              Achievements.CheckAchievement(2);
          }
          // "destroy" removes the stick from the bridge, counts a destroyed bridge, and adds two
          // cards to the turn's count, matching the pair that CanDestroy checked.
          if (_highlight.State == "destroy")
          {
              AddReplayStep("H", Highlight);
              _bridge.HideStick(true);
              StartCoroutine(Tips.CheckTip(6));
              Achievements.UpdateBridgesDestroyed(1);
              Achievements.CheckAchievement(1);
              PlaySound("LosingBridge");

              CurrentPlayer.DiscardSelectedCards();

              CurrentPlayer.ShowCards();
              BridgesController.HighlightBridges();
              Discarded.Highlight();
              Rules.CheckRules();
              Achievements.AddCardsPlayedInTurn(2);
              Achievements.CheckAchievement(2);
          }
      }
  }

  public virtual string Localize(string Key)
  {
      // An empty key returns an empty string without a lookup.
      if (Key == String.Empty) {
          return String.Empty;
    }
      return Localization.Get(Key);
  }

    public virtual void Log (String Msg)
  {
    Log (Msg, "All");
  }

  public virtual void Log (String Msg, String Developer)
    {
    }

  /// <summary>
  /// Runs the computer's turn for black in single player. It makes up to AIReach attempts through
  /// Rules.MakeAIMove, then draws an open card. If no action has been done, it falls back to
  /// playing one card, then two, then discarding and drawing, and finally passes. Between steps it
  /// waits while Paused.
  /// </summary>
  public virtual IEnumerator MakeAIMove ()
  {
    HistoryText.text = String.Empty;
    // Cleared here so the fallback chain can tell whether any rule acted during this turn.
    Rules.ActionDone = false;

    while (Paused)
    {
      yield return new WaitForSeconds(1);
    }

    if (CurrentPlayer.Color == "black" && !NewGame)
    {
      // With AIReach 3, Rules.MakeAIMove is started up to three times; the loop stops early once
      // ComputerIsPlaying turns false, as it does after a turn change.
      int _reach = CurrentPlayer.AIReach;
      while (_reach > 0 && ComputerIsPlaying())
      {
          StartCoroutine(Rules.MakeAIMove());
          while (Paused)
          {
              yield return new WaitForSeconds(1.0f);
          }

          _reach--;
      }

      while (Paused)
      {
          yield return new WaitForSeconds(1.0f);
      }

      if (ComputerIsPlaying())
        Rules.ActionRuleDrawOpenCard();

      while (Paused)
      {
          yield return new WaitForSeconds(1.0f);
      }

      if (!Rules.ActionDone && ComputerIsPlaying())
      {
        Log  ("No selected actions could not be completed, trying fallback scenarios", "Developer");

          while (Paused)
          {
              yield return new WaitForSeconds(1.0f);
          }

          // Each fallback starts as a coroutine, and ActionDone is read straight afterwards, so it
          // shows only what that coroutine did before its first yield.
          StartCoroutine(Rules.ActionRulePlayOneCard());
        if (!Rules.ActionDone)
        {
            while (Paused)
            {
                yield return new WaitForSeconds(1.0f);
            }

            StartCoroutine(Rules.ActionRulePlayTwoCards());
          if (!Rules.ActionDone)
          {
              while (Paused)
              {
                  yield return new WaitForSeconds(1.0f);
              }

              StartCoroutine(Rules.ActionRuleDiscardCard());
            if (!Rules.ActionDone)
            {
                while (Paused)
                {
                    yield return new WaitForSeconds(1.0f);
                }

                Rules.ActionRulePassTurn();
            }
            else
            {
                while (Paused)
                {
                    yield return new WaitForSeconds(1.0f);
                }

                Rules.ActionRuleDrawOpenCard();
            }
          }
        }
      }

      while (Paused)
      {
          yield return new WaitForSeconds(1.0f);
      }

      // Hands the turn over only if it is still the computer's turn after all the steps above.
      if (ComputerIsPlaying())
      {
        ChangeTurn();
      }
    }
  }

  public virtual IEnumerator PerformTurn()
  {
    // Pairs with the same key in ChangeTurn; see its count.
    AddPauseTask ("GAME:CHANGETURN");

    CurrentPlayer.DisableCards();

    // The first child that is not the current player becomes current, and the old current player
    // becomes OtherPlayer.
    foreach (Transform _child in Players.transform)
    {
      PlayerAI _player = (PlayerAI)_child.gameObject.GetComponent(typeof(PlayerAI));
      if (_player != CurrentPlayer)
      {
        OtherPlayer = CurrentPlayer;
        CurrentPlayer = _player;
        break;
      }
    }

    CurrentPlayer.EnableCards();

    CurrentPlayer.ShowCards();
    DialogScore.Reset ();
    OtherPlayer.ShowCards();
    Achievements.ResetTurn ();

    DialogScore.TotalDefeat = false;
    // Clears the per-turn flags that DiscardPileTouched and HighlightTouched check.
    CurrentPlayer.CardPlayedInTurn = false;
    CurrentPlayer.CardDiscardedInTurn = false;
    // Adds a new open card at the start of each turn.
    OpenCards.DrawCard();
    ButtonEndTurn.TurnsPassed ++;

    // Autosaves at the start of each human turn in single player.
    if (Mode == GameMode.SinglePlayer && CurrentPlayer.Color == "white")
        StartCoroutine(GameStateManager.AutoSave());

    // In round 3 with no cards left, scoring waits until both players have made their final move;
    // until then, outside multiplayer, a last-move prompt is shown.
    if (CurrentRound == 3 && !OpenCards.CardsLeft() && !Deck.CardsLeft())
        if (CurrentPlayer.MadeFinalMove && OtherPlayer.MadeFinalMove)
            DialogScore.ShowScore();
        else
            if (Mode != GameMode.MultiPlayer)
                StartCoroutine(Message.Converse("> Make your last move! <", 2.0f, "LastMove"));


    if (ComputerIsPlaying ())
      StartCoroutine(MakeAIMove());
    else
    {
      HistoryText.text = String.Empty;
      Rules.ResetRelevancy ();
    }

    RemovePauseTask("GAME:CHANGETURN");
    int _maxWait = 0;
    // Waits at most 11 half-second steps, about 5.5 seconds, for other pause tasks before running
    // PostConditions.
    while (Paused && _maxWait <= 10)
    {
        yield return new WaitForSeconds(0.5f);
        _maxWait ++;
    }
    PostConditions(false);
  }

  public virtual void PlaySound (string Sound)
  {
    AudioSource _audio = (AudioSource)GetComponent(typeof(AudioSource));

      // Theme and Beach swap the looping background clip only when it is not already loaded, so
      // repeated calls do not restart the music.
      if (Sound == "Theme" && _audio.clip != Sounds[0])
    {
      _audio.clip = Sounds[0];
      _audio.loop = true;
      _audio.Play();

      // Switching to the theme mutes any score or end-game sound still playing.
      if (ScoreSound != null)
        ScoreSound.volume = 0;

      if (EndGameSound != null)
        EndGameSound.volume = 0;

      DetermineMusicVolume();
    }

    if (Sound == "Beach" && _audio.clip != Sounds[1])
    {
      _audio.clip = Sounds[1];
      _audio.loop = true;
      _audio.Play();
      DetermineMusicVolume();
    }

    if (Sound == "WinningStone" && SoundsEnabled)
      AudioSource.PlayClipAtPoint(Sounds[2], Camera.main.transform.position);

    if (Sound == "LosingBridge" && SoundsEnabled)
      AudioSource.PlayClipAtPoint(Sounds[3], Camera.main.transform.position, 0.7f);

    if (Sound == "Bridge" && SoundsEnabled)
      AudioSource.PlayClipAtPoint(Sounds[4], Camera.main.transform.position);

    // Random.Range with int bounds excludes the upper value, so this picks clip 5 or 6; the card
    // sound below picks 10 or 11.
    if (Sound == "Select" && SoundsEnabled)
      AudioSource.PlayClipAtPoint(Sounds[UnityEngine.Random.Range(5, 7)], Camera.main.transform.position);

    if (Sound == "Score" && SoundsEnabled)
    {
        if (EndGameSound != null)
            EndGameSound.volume = 0;

        // The score sound is played through PlayClipAt so it keeps a handle that the end-game
        // sound, Theme and StopSound can mute.
        ScoreSound = PlayClipAt(Sounds[8], Camera.main.transform.position);
    }

    if (Sound == "EndGame" && SoundsEnabled)
    {
        if (ScoreSound != null)
            ScoreSound.volume = 0;

        EndGameSound = PlayClipAt(Sounds[9], Camera.main.transform.position);
    }

    if (Sound == "Card" && SoundsEnabled)
      AudioSource.PlayClipAtPoint(Sounds[UnityEngine.Random.Range(10, 12)], Camera.main.transform.position, 0.8f);

    if (Sound == "Draw" && SoundsEnabled)
      AudioSource.PlayClipAtPoint(Sounds[13], Camera.main.transform.position, 0.6f);

    if (Sound == "Achievement" && SoundsEnabled)
      AudioSource.PlayClipAtPoint(Sounds[14], Camera.main.transform.position, 1.0f);
  }

  public virtual void PostConditions(bool AfterLoad)
  {
    // In multiplayer the match is saved once the turn has passed away from Me, but not for a new
    // game, right after loading, or when a replay started the turn, so a replayed remote turn is
    // not saved again.
    if (!NewGame && !AfterLoad && Mode == GameMode.MultiPlayer && CurrentPlayer != Me && !TriggeredByReplay)
    {
        Debug.Log("---------- GAMEAI: PostConditions: SaveMatch");
        StartCoroutine(GameStateManager.SaveMatch(true));
    }

    // While the remote player has the turn, a waiting message is shown and the end-turn button is
    // disabled.
    if (Mode == GameMode.MultiPlayer && CurrentPlayer.PlayerID != GameHub.LocalPlayerId)
    {
        HistoryText.text = String.Empty;
        ShowShortMessage(Localize("WaitingForOpponent"));
        UIRoot.ButtonEndTurn.isEnabled = false;
    }
    else
    {
        HistoryText.text = String.Empty;
    }

    NewGame = false;
  }
    public virtual IEnumerator PreTurnConditions()
    {
        // Recorded here because PostConditions runs later, after Replay may have cleared
        // Replaying.
        if (Replaying)
            TriggeredByReplay = true;
        else
            TriggeredByReplay = false;

        // premature ending -> a player has no connections
        if (CurrentRound > 1 && (Rules.GetOccupiedBridges("black").Length == 0 || Rules.GetOccupiedBridges("white").Length == 0))
        {
            // A premature ending holds a pause during the roughly seven seconds of waiting and
            // messages before the score shows.
            AddPauseTask("GAMEAI: Preturnconditions");
            DialogScore.TotalDefeat = true;
            Achievements.CheckAchievement(22);
            yield return new WaitForSeconds(4);

            StartCoroutine(Message.Converse("Premature Ending", 2.0f, "PrematureEnding"));
            yield return new WaitForSeconds(3);
            DialogScore.ShowScore();
            RemovePauseTask("GAMEAI: Preturnconditions");
        }

        // PerformTurn is skipped once TotalDefeat is set, so no new turn starts after a premature
        // ending.
        if (!DialogScore.TotalDefeat)
            StartCoroutine(PerformTurn());
    }

  public virtual void StopSound ()
  {
    // Mutes the two sounds instead of stopping them; PlayClipAt destroys their objects when the
    // clips end.
    if (EndGameSound != null)
      EndGameSound.volume = 0;

    if (ScoreSound != null)
      ScoreSound.volume = 0;
  }

  public virtual AudioSource PlayClipAt(AudioClip clip, Vector3 pos)
  {
    GameObject tempGO = new GameObject("TempAudio"); // create the temp object
    tempGO.transform.position = pos;
    AudioSource aSource = (AudioSource)tempGO.AddComponent(typeof(AudioSource));
    aSource.clip = clip; // define the clip

    aSource.Play (); // start the sound
    Destroy(tempGO, clip.length); // destroy object after clip duration
    return aSource;// return the AudioSource reference
  }

  /// <summary>
  /// Returns false at the first missing key; an empty key array gives true.
  /// </summary>
  public virtual bool PropertySetComplete (string[] Keys, Hashtable Props)
  {
    bool _result = true;
    for (int i = 0; i < Keys.Length; i ++)
      if (!Props.ContainsKey(Keys[i]))
      {
        _result = false;
        break;
      }

    return _result;
  }

  public virtual void RemovePauseTask(string Task)
  {
    // Each call undoes one AddPauseTask for that name, and the name is removed when its count
    // reaches 0; an unknown name changes nothing but still refreshes NrPauseTasks.
    if (Tasks.Contains(Task))
    {
      int _nr = int.Parse(Tasks[Task].ToString()) - 1;
      if (_nr <= 0)
        Tasks.Remove (Task);
      else
        Tasks[Task] = _nr;
    }

    NrPauseTasks = Tasks.Count;
    // Unpauses only when no task of any name is left.
    if (NrPauseTasks <= 0 && Tasks.Count == 0)
    {
        NrPauseTasks = 0;
        Paused = false;
      // Buttons stay disabled during the computer's turn. The end-turn button is enabled only for
      // a single-player human or the local multiplayer player, and it pulses when no open cards
      // are left and the current player holds no cards.
      if (!ComputerIsPlaying())
      {
          if (Mode == GameMode.SinglePlayer || (Mode == GameMode.MultiPlayer && CurrentPlayer.PlayerID == GameHub.LocalPlayerId))
          {
              UIRoot.ButtonEndTurn.isEnabled = true;
              if (!OpenCards.CardsLeft() && CurrentPlayer.NrOfCards () == 0)
                  HighlightEndTurnButton();
          }
          UIRoot.ButtonMenu.isEnabled = true;
      }
    }
  }

  public virtual void HighlightEndTurnButton()
  {
      GameObject go = UIRoot.ButtonEndTurn.gameObject;

      // Cancels a running pulse so the scale starts again from 1.
      if (endTurnAnimationId != null)
          LeanTween.cancel(go, (int)endTurnAnimationId);

      go.transform.localScale = new Vector3(1, 1, 1);
      // Scales from 1 to 1.3 over 0.38 seconds and back, repeating six times.
      endTurnAnimationId = LeanTween.scale(go, new Vector3(1.3f, 1.3f, 1.3f), 0.38f, new object[] { "useEstimatedTime", false, "ease", LeanTweenType.easeInQuad, "repeat", 6, "loopType", LeanTweenType.pingPong });
  }

  public virtual void Reset(string Msg)
  {
    // Starts a full reset that also reshuffles the deck.
    StartCoroutine(Reset(Msg, true));
  }

  public virtual IEnumerator Reset(string Msg, bool StartGame)
  {
      // Returns the game to round 1 and clears the replay steps and history.
      CurrentRound = 1;
      ShowRound();
    HistoryText.text = String.Empty;
    NewGame = true;
    Deck.ShowCardsInDeck(true);
    ReplaySteps = String.Empty;
      StartCoroutine(Message.Converse(Msg, 1.5f, "Ready"));

    // Every object tagged Card goes back under the deck with status "Deck", whatever its previous
    // owner.
    GameObject[] _cards = GameObject.FindGameObjectsWithTag("Card");
    foreach (var _card in _cards)
    {
      CardAI _cardAI = (CardAI)_card.GetComponent(typeof(CardAI));
      _cardAI.CardStatus = "Deck";
      _card.transform.parent = Deck.transform;
    }

    // In single player, white, as child 0, opens the game; in other modes the current and other
    // players set earlier stay as they are.
    if (Mode == GameMode.SinglePlayer)
    {
      CurrentPlayer = (PlayerAI)Players.transform.GetChild (0).GetComponent (typeof(PlayerAI));
      OtherPlayer =   (PlayerAI)Players.transform.GetChild (1).GetComponent (typeof(PlayerAI));
    }

    DetermineMe();
    OtherPlayer.DisableCards();

    CurrentPlayer.Reset();
    OtherPlayer.Reset();
    DialogScore.Reset ();
    IslandsController.Reset ();
    BridgesController.Reset ();
    ResultsController.Reset ();
    Achievements.Reset ();

    // A reshuffle deals a new game only when StartGame is true; the coroutine then waits while
    // paused.
    if (StartGame)
        StartCoroutine(Deck.Reshuffle(false));

          while (Paused) yield return new WaitForSeconds(1.0f);
  }
    
    /// <summary>
    /// Resets the board like Reset, but leaves NewGame unchanged, shows no message and does not
    /// reshuffle; it animates the deck cards instead.
    /// </summary>
    public virtual void MPReset()
    {
        CurrentRound = 1;
        ShowRound();
        HistoryText.text = String.Empty;
        Deck.ShowCardsInDeck(true);
        ReplaySteps = String.Empty;
 
        GameObject[] _cards = GameObject.FindGameObjectsWithTag("Card");
        foreach (var _card in _cards)
        {
            CardAI _cardAI = (CardAI)_card.GetComponent(typeof(CardAI));
            _cardAI.CardStatus = "Deck";
            _card.transform.parent = Deck.transform;
        }

        // ---------------------------------------------------------------------

        Deck.CorrectPosition();
        
        // Each deck card flips 180 degrees about Y in 0.3 seconds and moves to x -2, z -6.15 over
        // one second, and its mask is hidden.
        foreach (Transform _card in Deck.transform)
        {
            LeanTween.rotate(_card.gameObject, new Vector3(0, 180, 0), 0.3f,
                      new object[] { "useEstimatedTime", false, "ease", LeanTweenType.easeInQuad });
            LeanTween.move(_card.gameObject, new Vector3(-2, _card.transform.position.y, -6.15f), 1.0f,
                      new object[] { "useEstimatedTime", false, "ease", LeanTweenType.easeInQuad, "delay", 0 });
            ((CardAI)_card.GetComponent(typeof(CardAI))).Mask.SetActive(false);
            
        }
        

        // ---------------------------------------------------------------------

        CurrentPlayer = (PlayerAI)Players.transform.GetChild(0).GetComponent(typeof(PlayerAI));
        // Child 0 always opens here, in any mode.
        OtherPlayer = (PlayerAI)Players.transform.GetChild(1).GetComponent(typeof(PlayerAI));

        DetermineMe();
        OtherPlayer.DisableCards();

        CurrentPlayer.Reset();
        OtherPlayer.Reset();
        DialogScore.Reset();
        IslandsController.Reset();
        BridgesController.Reset();
        ResultsController.Reset();
        Achievements.Reset();
    }

    public virtual Hashtable Serialize ()
  {
    try
    {
        // The values are stored as they are (int, enum, bool); Deserialize casts them to strings,
        // so they must pass through a string form in between, such as Mode as "MultiPlayer" and
        // NewGame as "True". Any exception gives null.
        Hashtable _dictionary = new Hashtable();

        _dictionary["Name"]          = this.name;
        _dictionary["CurrentPlayer"] = CurrentPlayer.gameObject.name;
        _dictionary["OtherPlayer"]   = OtherPlayer.gameObject.name;
        _dictionary["CurrentRound"]  = CurrentRound;
        _dictionary["Mode"]          = Mode;
        _dictionary["NewGame"]       = NewGame;
        _dictionary["MatchID"]       = MatchID;

        return _dictionary;
    }
    catch (Exception e)
    {
        Log ("Error during serialization of Game object: " + e, "All");
        return null;
    }
  }

  public virtual void ShowAchievements ()
  {
    if (GameHub.isAuthenticated)
      GameHub.ShowAchievements();
  }

  public virtual void ShowLeaderboard ()
  {
    if (GameHub.isAuthenticated)
      GameHub.ShowLeaderboard();
  }

  public virtual void ShowRound ()
  {
      // Looks the label up by name each time and writes the round with a leading space, such as "
      // 2".
      UILabel _label = (UILabel)GameObject.Find("RoundNumber").GetComponent(typeof(UILabel));
      _label.text = " " + CurrentRound.ToString();
  }

  public virtual void ShowMultiPlayers ()
  {
    ShowMultiPlayers (false);
  }

  /// <summary>
  /// For a new match, white takes the local id and becomes current, and the other player takes the
  /// remote id or an empty string. Profile names come from the alias table and fall back to "Me" or
  /// "Opponent". When resuming, ids are kept and only names are refreshed before Show.
  /// </summary>
  public virtual void ShowMultiPlayers (bool ResumingMatch)
  {
    foreach (Transform _child in Players.transform)
    {
      PlayerAI _player = (PlayerAI)_child.GetComponent(typeof(PlayerAI));
 
      if (!ResumingMatch)
      {
        if (_player.Color == "white")
        {
          _player.PlayerID = GameHub.LocalPlayerId;
          CurrentPlayer = _player;
        }
        else
        {
            _player.PlayerID = GameHub.RemotePlayerId != null ? GameHub.RemotePlayerId : String.Empty;
            OtherPlayer = _player;
        }

        if (_player.PlayerID != null && GameHub.AliasTable.Contains(_player.PlayerID))
          _player.ProfileName = (String)GameHub.AliasTable[_player.PlayerID];
        else
          if (_player.Color == "white")
            _player.ProfileName = "Me";
          else
          _player.ProfileName = "Opponent";
      }

      // Runs in both cases, so names stay current even when ids come from a resumed match.
      if (_player.PlayerID != null && GameHub.AliasTable.Contains(_player.PlayerID))
        _player.ProfileName = (String)GameHub.AliasTable[_player.PlayerID];
      else
        if (_player.Color == "white")
          _player.ProfileName = "Me";
        else
          _player.ProfileName = "Opponent";

      if (ResumingMatch)
          _player.Show(ResumingMatch);
      else
          _player.ShowName();
    }
  }

  public virtual void ShowShortMessage (String Msg)
  {
    // Appends one line per message; callers clear the text by setting it to empty.
    HistoryText.text += Msg + "\n";
  }

  public virtual IEnumerator StartSinglePlayer()
  {
      Mode = GameMode.SinglePlayer;
    PlayerAI _whitePlayer = (PlayerAI)GameObject.Find("1White").GetComponent(typeof(PlayerAI));
    // Signed-in players get the local id, alias and avatar on the white player.
    if (GameHub.isAuthenticated)
    {
        _whitePlayer.PlayerID = GameHub.LocalPlayerId;
        _whitePlayer.ProfileName = (String)GameHub.AliasTable[_whitePlayer.PlayerID];
        _whitePlayer.SetAvatarPicture();
        _whitePlayer.ShowName();
    }

    // A zero rating is loaded from "HR" plus the player id, then from plain "HR"; for an empty id
    // both keys are the same.
    if (_whitePlayer.Rating == 0)
    {
      if (PlayerPrefs.HasKey ("HR" + _whitePlayer.PlayerID))
        _whitePlayer.Rating = PlayerPrefs.GetInt ("HR" + _whitePlayer.PlayerID);
      else if (PlayerPrefs.HasKey ("HR"))
        _whitePlayer.Rating = PlayerPrefs.GetInt ("HR");
    }

    PlaySound("Beach");
    Reset("> READY FOR ROUND 1! <|> SHUFFLING CARDS <|> GOOD LUCK! <");

      // Waits six seconds for the reset and shuffle before the first autosave and the opening tip.
      yield return new WaitForSeconds(6);
      StartCoroutine(GameStateManager.AutoSave());
      StartCoroutine(Tips.CheckTip(0));
  }

    public virtual void StartMultiPlayer()
    {
        FirstTurnPlayed = false;
        Mode = GameMode.MultiPlayer;

        DialogScore.TotalDefeat = false;

        ReplaySteps = String.Empty;
        // ShowMultiPlayers runs before Reset so that CurrentPlayer, OtherPlayer and the ids are
        // set when Reset calls DetermineMe.
        ShowMultiPlayers ();
        PlaySound("Beach");
        Reset("> READY FOR ROUND 1! <|> SHUFFLING CARDS <|> GOOD LUCK! <");
    }

  public virtual void Start()
  {
      // Players must be found before CreatePlayers, which returns early without it.
      Players = GameObject.Find("Players");
      CurrentRound = 1;
      NrPauseTasks = 0;

      // Holds a pause during setup. Removing it later calls ComputerIsPlaying and touches UIRoot
      // and OpenCards, so its removal comes after all the lookups.
      AddPauseTask ("GAMEAI:Start");

      CreatePlayers();
      CreateOpenCards();
      CreateDeck();

      BridgesController       = (BridgesControllerAI) FindObjectOfType (typeof (BridgesControllerAI));
      IslandsController       = (IslandsControllerAI)GameObject.Find("Islands").GetComponent(typeof(IslandsControllerAI));
      Effects                 = (EffectsAI)GameObject.Find ("Effects").GetComponent(typeof(EffectsAI));
      Rules                   = (RulesAI)GameObject.Find("Rules").GetComponent(typeof(RulesAI));
      ResultsController       = (ResultsAI)GameObject.Find("Results").GetComponent(typeof(ResultsAI));
      Message                 = (MessageAI)GameObject.Find("DialogMessage").GetComponent(typeof(MessageAI));
      Discarded               = (DiscardedAI)GameObject.Find("Discarded").GetComponent(typeof(DiscardedAI));
      DialogDebug             = (DialogDebugAI)GameObject.Find("DialogDebugInfo").GetComponent(typeof(DialogDebugAI));
      DialogTitle             = (DialogTitleAI)GameObject.Find("DialogTitle").GetComponent(typeof(DialogTitleAI));
      UIRoot                  = (UIRootAI)GameObject.Find("UI Root (2D)").GetComponent(typeof(UIRootAI));
      HistoryText             = (UILabel)GameObject.Find ("HistoryText").GetComponent(typeof(UILabel));
      DialogScore             = (DialogScoreAI)GameObject.Find("DialogScore").GetComponent(typeof(DialogScoreAI));
      Achievements            = (AchievementsAI)GameObject.Find("Achievements").GetComponent(typeof(AchievementsAI));
      InGameOptions           = (DialogInGameOptionsAI) FindObjectOfType (typeof (DialogInGameOptionsAI));
      DialogGamesList         = (DialogGamesListAI)GameObject.Find("DialogGamesList").GetComponent(typeof(DialogGamesListAI));
      GameHub                 = (GameHubAI)GameObject.Find("GameHub").GetComponent(typeof(GameHubAI));
      DialogGameOptionsShowHide = (ShowHideAI)GameObject.Find ("DialogGameOptions").GetComponent (typeof(ShowHideAI));
      DialogAboutShowHide     = (ShowHideAI)GameObject.Find ("DialogAbout").GetComponent (typeof(ShowHideAI));
      DialogTutorialShowHide  = (ShowHideAI)GameObject.Find ("DialogTutorial").GetComponent (typeof(ShowHideAI));
      DialogDebug.gameObject.SetActive (false);
      ResultsController.Show ();

      GameStateManager = (GameStateManagerAI) FindObjectOfType (typeof (GameStateManagerAI));
      ButtonEndTurn = (ButtonEndTurnAI) FindObjectOfType (typeof (ButtonEndTurnAI));

      RemovePauseTask("GAMEAI:Start");

      DialogTitle.Show ();
      // Clears any stored game mode, so each launch begins at the title dialog.
      PlayerPrefs.DeleteKey ("GameMode");

      PlaySound("Theme");
      DetermineSoundVolume ();
  }

  public virtual void ToggleTips ()
  {
    ShowTips = !ShowTips;
  }

  public virtual void StartNewRound()
  {
    // Both final-move flags are cleared on every device before the multiplayer check below.
    CurrentPlayer.MadeFinalMove = false;
    OtherPlayer.MadeFinalMove = false;

    DialogScore.Reset ();

    // only done by multiplayer "master"
    if (Mode == GameMode.MultiPlayer && CurrentPlayer != Me)
      return;

    // Only continues when CurrentPlayer is Me, so in multiplayer one device advances the round and
    // reshuffles.
    AddPauseTask("GAME:STARTNEWROUND");
      StartCoroutine(Message.Converse("> READY FOR NEW ROUND <|> SHUFFLING CARDS <|> GOOD LUCK! <", 2.0f, "Ready"));
    CurrentRound ++;
      ShowRound();
      StartCoroutine(Deck.Reshuffle (true));
      RemovePauseTask("GAME:STARTNEWROUND");
  }

  public virtual Vector3 String2Vector3 (string rString)
  {
    // Parses the "(x, y, z)" form of Vector3.ToString: the outer brackets are dropped and the
    // parts are split on commas, with the invariant culture so "." is the decimal sign. "(1.0,
    // 2.5, -3.0)" gives (1, 2.5, -3).
    string[] _parts = rString.Substring(1, rString.Length-2).Split(',');
    float x = float.Parse(_parts[0], CultureInfo.InvariantCulture);
    float y = float.Parse(_parts[1], CultureInfo.InvariantCulture);
    float z = float.Parse(_parts[2], CultureInfo.InvariantCulture);
    return new Vector3(x, y, z);
  }

  public virtual void Update ()
  {
    // During a game, Escape hides the in-game options if they are shown, and otherwise goes back.
    // On the title screen it closes the tutorial, about or options dialog in that order, or quits
    // if none is open.
    if (Input.GetKeyDown(KeyCode.Escape))
    {
        if (Mode != GameMode.None)
        {
            ShowHideAI _showHide = (ShowHideAI)InGameOptions.transform.GetComponent(typeof(ShowHideAI));
            if (_showHide.State == "Shown")
                _showHide.Hide();
            else if (_showHide.State == "Hidden")
                InGameOptions.Back();
        }
        else
        {
              if (DialogTutorialShowHide.State == "Shown")
                  DialogTutorialShowHide.Hide();
              else if (DialogAboutShowHide.State == "Shown")
                  DialogAboutShowHide.Hide();
              else if (DialogGameOptionsShowHide.State == "Shown")
                  DialogGameOptionsShowHide.Hide();
              else
                  Application.Quit();
        }
    }

    // Acts on the first touch's begin or a left click. It is ignored while paused, while
    // replaying, or when it is not Me's turn; that last check applies only once both players are
    // known.
    if ((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) || Input.GetMouseButtonDown(0))
    {
      if (Paused || (CurrentPlayer != null && Me != null && CurrentPlayer != Me) || Replaying)
        return;

      Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
      RaycastHit hit;
      // A ray up to 100 units long picks the target, and the tag decides the handler; any tip
      // highlights are turned off first.
      if (Physics.Raycast(ray, out hit, 100))
        if (hit.collider.gameObject.tag == "Discarded")
        {
          if (Tips)
            Tips.HighlightsOff ();

          DiscardPileTouched ();
        }
        else if (hit.collider.gameObject.tag == "Front" || hit.collider.gameObject.tag == "Back")
        {
          if (Tips)
            Tips.HighlightsOff ();

          CardTouched (hit.collider.gameObject);
        }
        else if (hit.collider.gameObject.tag == "Highlight")
        {
          if (Tips)
            Tips.HighlightsOff ();

          HighlightTouched (hit.collider.gameObject);
        }
    }
  }

  public virtual void OnAuthenticationComplete()
  {
    Debug.Log("GameAI: OnAuthenticationComplete");
    // Once signed in, the local player can be matched by id, and the score and two-player buttons
    // become usable.
    DetermineMe();

    ((UIButton)DialogTitle.ButtonScore.GetComponent(typeof(UIButton))).isEnabled = true;
    ((UIButton)DialogTitle.ButtonTwoPlayers.GetComponent(typeof(UIButton))).isEnabled = true;
  }
}
