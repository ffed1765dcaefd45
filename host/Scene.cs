// Host example: builds in code what the engine would load from the game's scene; art and sound are blank placeholders.
using System;
using UnityEngine;

public static class Scene
{
  /// <summary>
  /// Creates a named object under the parent, or at the root when the parent is null, and adds each
  /// component type in the order given.
  /// </summary>
  static GameObject Make(string name, Transform parent, params Type[] components)
  {
    GameObject _go = new GameObject(name);
    _go.transform.parent = parent;
    foreach (Type _type in components)
      _go.AddComponent(_type);
    return _go;
  }

  static GameObject Label(string name, Transform parent)
  {
    return Make(name, parent, typeof(UILabel));
  }

  /// <summary>
  /// Every dialog gets ShowHideAI first. Program finds dialogs by this component among the children
  /// of "UI Root (2D)", both to report show and hide changes and to refuse presses on hidden
  /// buttons.
  /// </summary>
  static GameObject Dialog(string name, Transform parent, params Type[] components)
  {
    GameObject _dialog = Make(name, parent, typeof(ShowHideAI));
    foreach (Type _type in components)
      _dialog.AddComponent(_type);
    return _dialog;
  }

  /// <summary>
  /// A button (the parent's child of that name, or a new one) with its messages: pairs of target (an
  /// object, its name, or null for the button's own object) and method, sent in order when pressed.
  /// </summary>
  static GameObject Button(string name, Transform parent, params object[] messages)
  {
    // An existing child is reused, so ButtonEndTurn and ButtonMenu keep the components they were
    // made with and only gain messages. A reused child gets no UIButton of its own here.
    Transform _found = parent.Find(name);
    GameObject _button = _found != null ? _found.gameObject : Make(name, parent, typeof(UIButton));
    for (int i = 0; i < messages.Length; i += 2)
    {
      ButtonMessage _message = (ButtonMessage)_button.AddComponent(typeof(ButtonMessage));
      // A target given as a string is resolved once, now, so that object must already exist when
      // Button runs. This is why every button is made after all the dialogs. A null target stays
      // null, and Program.Press then sends the message to the button itself.
      _message.Target = messages[i] is string ? GameObject.Find((string)messages[i]) : (GameObject)messages[i];
      _message.Method = (string)messages[i + 1];
    }
    return _button;
  }

  /// <summary>
  /// The objects with the names the code looks up, their components and inspector values.
  /// </summary>
  public static void Build()
  {
    EngineLoop.Clear();
    Make("Main Camera", null, typeof(Camera));

    GameObject _game = Make("Game", null, typeof(GameAI), typeof(AudioSource));
    GameAI _gameAI = _game.GetComponent<GameAI>();
    string[] _sounds = { "Theme", "Beach", "WinningStone", "LosingBridge", "Bridge", "Select1", "Select2", "Sound7",
      "Score", "EndGame", "Card1", "Card2", "Sound12", "Draw", "Achievement" };
    _gameAI.Sounds = Array.ConvertAll(_sounds, s => new AudioClip(s, 1));
    _gameAI.Mode = GameAI.GameMode.None;

    GameObject _player = EngineLoop.MakePrefab(Make("PlayerPrefab", null, typeof(PlayerAI)));
    _player.GetComponent<PlayerAI>().AIReach = 2;
    _player.GetComponent<PlayerAI>().DefaultAvatar = new Texture2D(64, 64);
    _gameAI.PlayerPrefab = _player;
    Make("Players", null);

    // Islands A to L in three rows of four; a bridge between each pair of neighbours.
    Transform _islands = Make("Islands", null, typeof(IslandsControllerAI)).transform;
    Transform _bridges = Make("Bridges", null, typeof(BridgesControllerAI)).transform;
    string _letters = "ABCDEFGHIJKL";
    // Column i % 4 and row i / 4, two units apart. For example, i = 5 (island F) lands at x = 2, z
    // = 2.
    for (int i = 0; i < 12; i++)
      Make("Island" + _letters[i], _islands).transform.position = new Vector3(2 * (i % 4), 0, 2 * (i / 4));
    // The candidates are the right-hand neighbour and the one in the row below, with -1 when the
    // island is in the last column or the last row. For example, i = 3 (D) has no right neighbour
    // and gets only "DH". The loops make 9 horizontal and 8 vertical bridges, 17 in all.
    for (int i = 0; i < 12; i++)
      foreach (int _j in new int[] { i % 4 < 3 ? i + 1 : -1, i + 4 < 12 ? i + 4 : -1 })
        if (_j >= 0)
        {
          // The lower letter comes first, matching BridgeAI.Awake, which reads the letters at name
          // positions 6 and 7 and then looks up the child "Highlight" plus those two letters.
          string _pair = "" + _letters[i] + _letters[_j];
          GameObject _bridge = Make("Bridge" + _pair, _bridges, typeof(BridgeAI));
          Make("Stick", _bridge.transform).SetActive(false);
          // Highlights start inactive; BridgesControllerAI activates one only when it gives it a
          // state.
          GameObject _highlight = Make("Highlight" + _pair, _bridge.transform, typeof(HighlightAI), typeof(Collider));
          _highlight.tag = "Highlight";
          _highlight.SetActive(false);
        }

    // Two cards per island, in the deck.
    Transform _deck = Make("Deck", null, typeof(DeckAI)).transform;
    // This makes 24 cards, A1, A2, B1 and so on. CardName holds just the letter, and CardAI.Awake
    // needs the "Mask" child.
    foreach (char _letter in _letters)
      for (int n = 1; n <= 2; n++)
      {
        GameObject _card = Make("Card" + _letter + n, _deck, typeof(CardAI));
        _card.tag = "Card";
        _card.GetComponent<CardAI>().CardName = _letter.ToString();
        _card.GetComponent<CardAI>().CardStatus = "Deck";
        Make("Front", _card.transform, typeof(Collider)).tag = "Front";
        Make("Back", _card.transform, typeof(Collider)).tag = "Back";
        Make("Mask", _card.transform).SetActive(false);
      }
    Make("OpenCards", null, typeof(OpenCardsAI));
    GameObject _discarded = Make("Discarded", null, typeof(DiscardedAI), typeof(Collider));
    _discarded.tag = "Discarded";
    _discarded.transform.position = new Vector3(-4, 0, -6.15f);

    // The user interface.
    Transform _ui = Make("UI Root (2D)", null, typeof(UIRootAI)).transform;
    _gameAI.UIRoot = _ui.GetComponent<UIRootAI>();
    // ButtonEndTurnAI sits on the button's own object, which is where the null-target EndTurn
    // message below arrives.
    Make("ButtonEndTurn", _ui, typeof(UIButton), typeof(ButtonEndTurnAI));
    Make("ButtonMenu", _ui, typeof(UIButton));
    foreach (string _name in new string[] { "HistoryText", "RoundNumber", "PlayerwhiteName", "PlayerblackName" })
      Label(_name, _ui);
    Make("DialogMessage", _ui, typeof(MessageAI), typeof(UILabel));

    Transform _title = Dialog("DialogTitle", _ui, typeof(DialogTitleAI)).transform;

    Transform _score = Dialog("DialogScore", _ui, typeof(DialogScoreAI)).transform;
    Transform _endGame = Dialog("DialogEndGame", _ui, typeof(DialogEndGameAI)).transform;
    // DialogEndGameAI fills "EndWinner", and "EndPoints", "EndAvatar" and "EndSprite" plus each
    // colour; it looks these names up as direct children.
    Label("EndWinner", _endGame);
    foreach (string _color in new string[] { "white", "black" })
    {
      foreach (string _name in new string[] { "ScoreName", "ScoreIslands", "ScorePoints" })
        Label(_name + _color, _score);
      Make("ScoreAvatar" + _color, _score, typeof(UITexture));
      Make("ScoreSprite" + _color, _score, typeof(UISprite));
      Label("EndPoints" + _color, _endGame);
      Make("EndAvatar" + _color, _endGame, typeof(UITexture));
      Make("EndSprite" + _color, _endGame, typeof(UISprite));
    }

    Dialog("DialogInGameOptions", _ui, typeof(DialogInGameOptionsAI));
    GameObject _gamesList = Dialog("DialogGamesList", _ui, typeof(DialogGamesListAI));
    // DialogGamesListAI.Show puts its items under this "Items" child.
    Make("Items", _gamesList.transform);
    _gamesList.GetComponent<DialogGamesListAI>().ItemPrefab = GamesListItem();
    foreach (string _name in new string[] { "DialogGameOptions", "DialogAbout", "DialogTutorial", "DialogMultiplayer" })
      Dialog(_name, _ui);
    Make("PSpriteBlack", _ui, typeof(UISprite));
    Make("PTextureBlack", _ui, typeof(UITexture));
    Make("PTextureWhite", _ui, typeof(UITexture));
    Make("DialogDebugInfo", _ui, typeof(DialogDebugAI));

    Make("Effects", null, typeof(EffectsAI));
    Make("Rules", null, typeof(RulesAI));
    Transform _results = Make("Results", null, typeof(ResultsAI)).transform;
    foreach (string _name in new string[] { "Islandswhite", "Islandsblack", "Pointswhite", "Pointsblack" })
      Label(_name, _results);
    Make("Achievements", null, typeof(AchievementsAI));
    Make("Tips", null, typeof(TipsAI), typeof(UILabel));
    Make("GameStateManager", null, typeof(GameStateManagerAI));
    Make("GameHub", null, typeof(GameHubAI), typeof(GameHubEvents));

    // The buttons; those of a hidden dialog are off the screen. Score and two players wait for sign-in.
    Button("ButtonSinglePlayer", _title, "DialogTitle", "Hide", "Game", "StartSinglePlayer");
    Button("ButtonTwoPlayers", _title, "DialogMultiplayer", "Show").GetComponent<UIButton>().isEnabled = false;
    Button("ButtonScore", _title, "Game", "ShowLeaderboard").GetComponent<UIButton>().isEnabled = false;
    Button("ButtonAchievements", _title, "Game", "ShowAchievements");
    Button("ButtonTutorial", _title, "DialogTutorial", "Show");
    Button("ButtonAbout", _title, "DialogAbout", "Show");
    Button("ButtonOptions", _title, "DialogGameOptions", "Show");
    // Found by name, so DialogMultiplayer must already exist, as it does from the loop above.
    Button("ButtonGamesList", GameObject.Find("DialogMultiplayer").transform, "DialogGamesList", "Show");
    // Three buttons share the name ButtonBack, each under a different dialog. A command needs a
    // path such as "DialogGamesList/ButtonBack" to pick a specific one.
    Button("ButtonBack", _gamesList.transform, "DialogGamesList", "Hide");
    Button("ButtonTips", GameObject.Find("DialogGameOptions").transform, "Game", "ToggleTips");
    Button("ButtonEndTurn", _ui, null, "EndTurn");
    Button("ButtonMenu", _ui, "DialogInGameOptions", "Show");
    Button("ButtonResume", GameObject.Find("DialogInGameOptions").transform, "DialogInGameOptions", "Hide");
    Button("ButtonBack", GameObject.Find("DialogInGameOptions").transform, "DialogInGameOptions", "Back");
    Button("ButtonNewRound", _score, "Game", "StartNewRound");
    // The two messages go out in this order: the dialog hides first, then GameHub gets BackToMenu.
    Button("ButtonBack", _endGame, "DialogEndGame", "Hide", "GameHub", "BackToMenu");
  }

  /// <summary>
  /// The games list's item prefab, with the children its Show() finds.
  /// </summary>
  static GameObject GamesListItem()
  {
    GameObject _item = EngineLoop.MakePrefab(Make("GameListItem", null, typeof(GameListItemAI)));
    GameListItemAI _itemAI = _item.GetComponent<GameListItemAI>();
    // The target is the item object itself, so pressing ButtonClose sends DeleteMatch to the
    // item's GameListItemAI.
    Button("ButtonClose", _item.transform, _item, "DeleteMatch");
    // The "Label" child sits inside ButtonSelect, not directly under the item.
    Label("Label", Button("ButtonSelect", _item.transform, _item, "SelectGame").transform);
    // These fields are where DialogGamesListAI.ShowLabels writes a match's opponent, status,
    // round, islands and points.
    _itemAI.LabelAdditionalInfo = Label("LabelAdditionalInfo", _item.transform);
    _itemAI.LabelIslandsblack = Label("LabelIslandsblack", _item.transform);
    _itemAI.LabelIslandswhite = Label("LabelIslandswhite", _item.transform);
    _itemAI.LabelPointsblack = Label("LabelPointsblack", _item.transform);
    _itemAI.LabelPointswhite = Label("LabelPointswhite", _item.transform);
    _itemAI.LabelRoundNumber = Label("LabelRoundNumber", _item.transform);
    _itemAI.LabelRoundStatus = Label("LabelRoundStatus", _item.transform);
    _itemAI.TextureBlackAvatar = Make("TextureBlackAvatar", _item.transform, typeof(UITexture));
    _itemAI.TextureWhiteAvatar = Make("TextureWhiteAvatar", _item.transform, typeof(UITexture));
    return _item;
  }
}
