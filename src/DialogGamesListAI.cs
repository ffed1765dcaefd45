/*
 * Rebuilds the signed-in player's list of matches each time it is shown. Show first destroys the
 * old items under "Items". It then makes one item from ItemPrefab for each match the hub returns,
 * naming it "Game" plus the match id. It also fills in the item's ids, status, labels and avatars.
 * ShowLabels reads the match's saved data line by line and picks out the lines for the game, the
 * results and the islands by their object names.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Lists the signed-in player's matches, one item made from the item prefab each, under "Items".
/// </summary>
[System.Serializable]
public class DialogGamesListAI : MonoBehaviour
{
  public GameObject ItemPrefab;
  GameAI Game;

  public virtual void Awake ()
  {
    Game = (GameAI)FindObjectOfType(typeof(GameAI));
  }

  public virtual void Hide ()
  {
    ((ShowHideAI)GetComponent(typeof(ShowHideAI))).Hide();
  }

  public virtual void Show ()
  {
    ((ShowHideAI)GetComponent(typeof(ShowHideAI))).Show();
    Transform _items = transform.Find("Items");
    // Old items are destroyed before new ones are made, so repeated Show calls don't pile up
    // entries.
    foreach (Transform _item in _items)
      Destroy(_item.gameObject);

    foreach (TurnBasedMatch _match in Game.GameHub.Matches())
    {
      GameObject _itemObject = (GameObject)Instantiate(ItemPrefab, new Vector3(0, 0, 0), Quaternion.identity);
      _itemObject.name = "Game" + _match.MatchId;
      _itemObject.transform.parent = _items;
      GameListItemAI _item = (GameListItemAI)_itemObject.GetComponent(typeof(GameListItemAI));
      _item.MatchID = _match.MatchId;
      // The remote player is whichever participant is not the local one. Participant 0 is shown as
      // white and participant 1 as black, as set below.
      _item.RemotePlayerId = _match.Participants[0] == Game.GameHub.LocalPlayerId ? _match.Participants[1] : _match.Participants[0];
      _item.Status = Game.GameHub.MatchStatus(_match);
      ShowLabels(_item, _match);
      _item.SetAvatarForColor("white", _match.Participants[0]);
      _item.SetAvatarForColor("black", _match.Participants[1]);
      _item.Show();
    }
  }

  /// <summary>
  /// The opponent, the status, and the round, islands and points of the match's saved state.
  /// </summary>
  public virtual void ShowLabels (GameListItemAI Item, TurnBasedMatch Match)
  {
    Hashtable _game = new Hashtable();
    Hashtable _results = new Hashtable();
    Hashtable _islands = new Hashtable();
    // Each line of the UTF-8 data becomes one Hashtable. A later line with the same Name replaces
    // an earlier one. Sections that are never found stay as empty tables, so the round label
    // becomes empty and the points fall back to "0".
    foreach (string _line in Encoding.UTF8.GetString(Match.Data).Split(new char[] { '\n' }))
    {
      Hashtable _props = Game.GameStateManager.String2Hash(_line);
      if ((String)_props["Name"] == Game.name) _game = _props;
      if ((String)_props["Name"] == Game.ResultsController.name) _results = _props;
      if ((String)_props["Name"] == Game.IslandsController.name) _islands = _props;
    }

    SetLabel(Item.LabelAdditionalInfo, (String)Game.GameHub.AliasTable[Item.RemotePlayerId]);
    SetLabel(Item.LabelRoundStatus, Item.Status);
    SetLabel(Item.LabelRoundNumber, _game.ContainsKey("CurrentRound") ? (String)_game["CurrentRound"] : String.Empty);
    foreach (string _color in new string[] { "white", "black" })
    {
      int _nr = 0;
      foreach (DictionaryEntry _island in _islands)
        if (_island.Value.ToString().StartsWith(_color + "/"))
          _nr++;
      SetLabel(_color == "white" ? Item.LabelIslandswhite : Item.LabelIslandsblack, _nr.ToString());
      SetLabel(_color == "white" ? Item.LabelPointswhite : Item.LabelPointsblack, _results.ContainsKey(_color) ? (String)_results[_color] : "0");
    }
  }

  public virtual void SetLabel (GameObject Label, string Text)
  {
    ((UILabel)Label.GetComponent(typeof(UILabel))).text = Text;
  }
}
