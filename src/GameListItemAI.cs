/*
 * Represents one match row in the games list. Awake finds the game and the list dialog. Show
 * enables the buttons and sets the select label from Status. SelectGame resets every player, hides
 * the list and asks the hub to open MatchID. DeleteMatch deletes the match through the hub and
 * removes the row. MatchID and Status must be set before these methods are used.
 */
using UnityEngine;

[System.Serializable]
public class GameListItemAI : MonoBehaviour
{	
	public GameObject LabelAdditionalInfo;
	public GameObject LabelIslandsblack;
	public GameObject LabelIslandswhite;
	public GameObject LabelPointsblack;
	public GameObject LabelPointswhite;
	public GameObject LabelRoundNumber;
	public GameObject LabelRoundStatus;
	public GameObject TextureBlackAvatar;
	public GameObject TextureWhiteAvatar;
	
	public GameAI Game;
	public DialogGamesListAI GamesList;
	public string MatchID;
	public string Status;
	public string RemotePlayerId;
	
	public UIButton ButtonClose;
	public UIButton ButtonSelect;
	public UILabel ButtonSelectLabel;
	
	public virtual void Awake ()
	{
		Game = (GameAI)FindObjectOfType(typeof(GameAI));
		GamesList = (DialogGamesListAI)GameObject.Find("DialogGamesList").GetComponent(typeof(DialogGamesListAI));
	}
	
	public virtual void DeleteMatch ()
	{
		// The hub deletes the match first, then the row's GameObject is destroyed, which Unity
		// completes at the end of the frame.
		Game.GameHub.DeleteMatch(MatchID);
		Destroy(gameObject);
	}
		
	public virtual void SelectGame ()
	{
		Game.Mode = GameAI.GameMode.MultiPlayer;
		Game.DetermineMe();
		// Every player is reset before the hub opens the match, so per-player state from an
		// earlier game is cleared before the new one loads.
		foreach(Transform t in Game.Players.transform)
		{
		 PlayerAI Player = (PlayerAI)t.GetComponent(typeof(PlayerAI));
		 Player.Reset();
		}
		GamesList.Hide();
		Game.GameHub.OpenMatch(MatchID);
	}
	
	public virtual void SetAvatarForColor (string Color, string PlayerId)
	{
		// Any Color other than "black" selects the white avatar. The texture comes from the hub's
		// PhotoTable, keyed by PlayerId.
		GameObject _avatar = Color == "black" ? TextureBlackAvatar : TextureWhiteAvatar;
		((UITexture)_avatar.GetComponent(typeof(UITexture))).mainTexture = (Texture2D)Game.GameHub.PhotoTable[PlayerId];
	}
	
	public virtual void Show ()
	{
		// The buttons are looked up again by child path on each call, which replaces any values
		// assigned in the inspector.
		ButtonClose = (UIButton)transform.Find("ButtonClose").GetComponent(typeof(UIButton));
		ButtonSelect = (UIButton)transform.Find("ButtonSelect").GetComponent(typeof(UIButton));
		ButtonSelectLabel = (UILabel)transform.Find("ButtonSelect/Label").GetComponent(typeof(UILabel));
		// Each status is checked on its own. A status that matches none of them leaves the buttons
		// as they were. Only "invited" enables both buttons and relabels select as "Accept".
		if(Status == "game over")
		{
		 ButtonClose.isEnabled = true;
		 ButtonSelect.isEnabled = false;	
		 ButtonSelectLabel.text = Game.Localize("Select");
		}
		if(Status == "it is your turn"	|| Status == "waiting for turn")
		{
		 ButtonClose.isEnabled = false;
		 ButtonSelect.isEnabled = true;
		 ButtonSelectLabel.text = Game.Localize("Select");
		}
		if(Status == "invited")
		{
		 ButtonClose.isEnabled = true;
		 ButtonSelect.isEnabled = true;
		 ButtonSelectLabel.text = Game.Localize("Accept");
		}
		if(Status == "matching")
		{
		 ButtonClose.isEnabled = false;
		 ButtonSelect.isEnabled = true;
		 ButtonSelectLabel.text = Game.Localize("Select");
		}
		if(Status == "open" 
			|| Status == "unknown"
			)
		{
		 ButtonClose.isEnabled = false;
		 ButtonSelect.isEnabled = true;
		 ButtonSelectLabel.text = Game.Localize("Select");
		}
	}
	
	public virtual void Main()
	{
	}	
}
