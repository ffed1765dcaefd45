/*
 * Links the static match events raised by GameHubAI to the scene's game, dialogs and players.
 * Start finds its collaborators by type or by object name and subscribes the handlers, and
 * OnDestroy removes the same set. The match handlers start coroutines that pause the game, fade
 * the screen, load or save match state through the state manager, and switch the hub's
 * MultiPlayerGameRunning and MPGameEnded flags. The declining and ending paths return to the title
 * dialog and clear the hub's match. Start must have run before any event fires, because every
 * handler goes through Game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

[System.Serializable]
public class GameHubEvents : MonoBehaviour
{
	private GameAI Game;
	private GameStateManagerAI GameStateManager;
	public ShowHideAI DialogMultiPlayerShowHide;
	
	private DialogEndGameAI DialogEndGame;
	
	public virtual void Start ()
	{
		Game = (GameAI)FindObjectOfType(typeof(GameAI));
		GameStateManager = (GameStateManagerAI)FindObjectOfType(typeof(GameStateManagerAI));
		// GameObject.Find looks the dialogs up by name, so a scene without objects named
		// "DialogMultiplayer" or "DialogEndGame" makes this line or the next throw.
		DialogMultiPlayerShowHide = (ShowHideAI)GameObject.Find("DialogMultiplayer").GetComponent(typeof(ShowHideAI));
		DialogEndGame = (DialogEndGameAI)GameObject.Find("DialogEndGame").GetComponent(typeof(DialogEndGameAI));
		// The static events keep these subscriptions until OnDestroy removes them.
		GameHubAI.OnNewMatchLoaded += OnNewMatchLoaded;
		GameHubAI.OnExistingMatchLoaded += OnExistingMatchLoaded;
		GameHubAI.OnAuthenticationComplete += OnAuthenticationComplete;
		GameHubAI.OnPicturesLoaded += OnPicturesLoaded;
		GameHubAI.OnMatchEnded += OnMatchEnded;
		GameHubAI.OnShowScore+=OnShowScore;
		GameHubAI.OnMatchDeclined+=OnMatchDeclined;
		GameHubAI.OnOtherPlayerJoined += OnOtherPlayerJoined;
	}
	
	public virtual void OnDestroy ()
	{
		GameHubAI.OnNewMatchLoaded -= OnNewMatchLoaded;
		GameHubAI.OnExistingMatchLoaded -= OnExistingMatchLoaded;
		GameHubAI.OnAuthenticationComplete -= OnAuthenticationComplete;
		GameHubAI.OnPicturesLoaded -= OnPicturesLoaded;
		GameHubAI.OnMatchEnded -= OnMatchEnded;
		GameHubAI.OnShowScore-=OnShowScore;
		GameHubAI.OnMatchDeclined-=OnMatchDeclined;
		GameHubAI.OnOtherPlayerJoined -= OnOtherPlayerJoined;
	}
	
	public virtual void OnShowScore ()
	{
		Game.DialogScore.ShowScore();	
	}
	
	public virtual void OnOtherPlayerJoined ()
	{
		Game.Message.Converse("Other player has joined", 2f);	
	}
	
	public virtual void OnAuthenticationComplete ()
	{
		Game.OnAuthenticationComplete();
	}
	
	public virtual void OnMatchDeclined ()
	{
		StartCoroutine(DeclineMatch());
	}
	
	public virtual IEnumerator DeclineMatch ()
	{
	  // The guard makes the handler do nothing unless a multiplayer game is running and not yet
	  // ended, so a decline that arrives after the match has ended is ignored.
	  if(!Game.GameHub.MPGameEnded && Game.GameHub.MultiPlayerGameRunning)
	  {
		Game.Message.Converse(Game.Localize("Opponent has declined. Match will now end."),3);
		yield return new WaitForSeconds(3F);
		BackToMenu();
		// Clearing the match and setting both flags after the wait turns later calls to
		// DeclineMatch or EndMatch into no-ops.
		Game.GameHub.match = null;
		Game.GameHub.MPGameEnded = true;
		Game.GameHub.MultiPlayerGameRunning = false;
	  }
	}
	
	public virtual void OnExistingMatchLoaded ()
	{
		StartCoroutine(SetupExistingMatch());
	}
	
	public virtual void OnNewMatchLoaded ()
	{
		StartCoroutine(SetupNewMatch());	
	}
	
	public virtual void OnMatchEnded ()
	{
	  StartCoroutine(EndMatch());
	}
	
	public virtual void OnPicturesLoaded ()
	{
		SetupProfilePictures();
	}
	
	public virtual void BackToMenu ()
	{
		Game.DialogTitle.Show();
		Game.PlaySound("Theme");
	}
	
	public virtual IEnumerator EndMatch ()
	{
	  if(!Game.GameHub.MPGameEnded && Game.GameHub.MultiPlayerGameRunning)
	  {
	    // The match payload is either one of the two marker strings checked below or serialized
	    // turn state that is handed to LoadMatch.
	    string _data = Encoding.UTF8.GetString(Game.GameHub.match.Data);
		if(_data == "Quit" || _data == "TotalDefeat")
		{
		  if(_data=="Quit") 
		  {
		  Game.Message.Converse(Game.Localize("RESIGNED"),6);
		  // A resignation scores five points per completed round: at CurrentRound 4 the score
		  // grows by (4 - 1) * 5 = 15, and in round 1 it grows by nothing.
		  Game.GameHub.IncreaseScore((Game.CurrentRound - 1)*5);
		  }
		  if(_data=="TotalDefeat")  Game.Message.Converse(Game.Localize("PrematureEnding"),3);
		  // Both markers wait six seconds, even though the "PrematureEnding" message is shown for
		  // only three.
		  yield return new WaitForSeconds(6F);
		  BackToMenu();
		  Game.GameHub.match = null;
		  Game.GameHub.MPGameEnded = true;
	      Game.GameHub.MultiPlayerGameRunning = false;
		}
		else
		{
		  // Any other payload counts as the final match state. ShowScore runs as soon as LoadMatch
		  // first yields, without waiting for the load coroutine to finish.
		  StartCoroutine(Game.GameStateManager.LoadMatch(_data));
		  Game.DialogScore.ShowScore();
		}
	  }
	}
	
	/// <summary>
	/// The turn string is sent as UTF-8 bytes together with the next player's id, and only when
	/// EndTurn is true.
	/// </summary>
	public virtual void SaveMatch (string TurnData, bool EndTurn)
	{
		byte[] Data = Encoding.UTF8.GetBytes(TurnData);
		string NextPlayer = Game.GameHub.DetermineNextPlayer();
		
		if(EndTurn)
			Game.GameHub.TakeTurn(Data, NextPlayer);	
	}
	
	public virtual IEnumerator SetupExistingMatch ()
	{
		Game.Mode = GameAI.GameMode.MultiPlayer;
		// The same label must reach RemovePauseTask at the end, or the pause task stays
		// registered.
		Game.AddPauseTask("GameHubEvents: SetupExistingMatch");
	  // The fade and dialog hiding happen only on the first load. If a game is already running,
	  // the code goes straight to reloading the state.
	  if(!Game.GameHub.MultiPlayerGameRunning)
		    {
			Fader.Instance.
				SetColor(new Color(0.12f,0.42f,0.63f)).
				FadeIn(0.5f).
				Pause(1f).
				FadeOut(0.5f);
			// The multiplayer dialog is hidden one second into the fade sequence started above.
			yield return new WaitForSeconds(1f);
			DialogMultiPlayerShowHide.Hide();
			Game.GameHub.MPGameEnded = false;
		    }
		    StartCoroutine(Game.GameStateManager.LoadMatch(Encoding.UTF8.GetString(Game.GameHub.match.Data)));
			SetupProfilePictures();
		    // The flag is still false only on the first load. Setting it here makes later loads
		    // skip both the fade and the title hiding.
		    if(!Game.GameHub.MultiPlayerGameRunning)
			{
		    Game.GameHub.MultiPlayerGameRunning = true;
		    yield return new WaitForSeconds(.4f);
			Game.DialogTitle.Hide();
			}
		Game.RemovePauseTask("GameHubEvents: SetupExistingMatch");
	}
	
	public virtual IEnumerator SetupNewMatch ()
	{
		Game.Mode = GameAI.GameMode.MultiPlayer;
		Game.AddPauseTask("GameHubEvents: SetupNewMatch");
		Fader.Instance.
			SetColor(new Color(0.12f,0.42f,0.63f)).
			FadeIn(0.5f).
			Pause(1f).
			FadeOut(0.5f);
		yield return new WaitForSeconds(1f);
		DialogMultiPlayerShowHide.Hide();
		Game.GameHub.MPGameEnded = false;
		Game.GameHub.MultiPlayerGameRunning = true;
		Game.StartMultiPlayer();
		StartCoroutine(Game.GameStateManager.SaveMatch(false));
		SetupProfilePictures();
		Game.DialogTitle.Hide();
		Game.RemovePauseTask("GameHubEvents: SetupNewMatch");
	}
	
	public virtual void SetupProfilePictures ()
	{
		// Every child of Game.Players must carry a PlayerAI. A child without one gives a null
		// Player and the call below throws.
		foreach(Transform t in Game.Players.transform)
		{
			PlayerAI Player = (PlayerAI)t.GetComponent(typeof(PlayerAI));
			Player.SetAvatarPicture();
		}
	}
	
	public virtual void Main()
	{
	}
}
