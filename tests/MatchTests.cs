/*
 * Tests of two-player matches played through the hub, each with a fresh hub folder. Hosts for
 * alice, bob and others run one after another and share that folder through the environment
 * variable, so a match written in one session is read in the next. Hub commands go through
 * Host.Run, while TurnBasedService is called directly to act for the player who is not running a
 * scene.
 */
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class MatchTests
{
  public MatchTests() { Host.NewHubFolder(); }

  /// <summary>
  /// Alice starts a match against bob and occupies a bridge with her first card.
  /// </summary>
  static BridgeAI AlicePlays(Host h)
  {
    // Alice plays the first card in her hand and takes the first bridge offered for it, so which
    // bridge she gets depends on the seed-1 deal.
    h.Run("hub new bob");
    string _card = h.White().transform.GetChild(0).name;
    h.Run("click " + _card + "/Front");
    BridgeAI _bridge = h.Game.BridgesController.Bridges.First(b => b.Highlight.State == "occupy");
    h.Run("click " + _bridge.Highlight.name);
    return _bridge;
  }

  [Fact]
  public void SigningIn()
  {
    using (Host h = new Host(1, "alice"))
    {
      // A named player is signed in, so score and two-player buttons work and an avatar is loaded.
      Assert.True(h.Get<UIButton>("DialogTitle/ButtonScore").isEnabled);
      Assert.True(h.Get<UIButton>("DialogTitle/ButtonTwoPlayers").isEnabled);
      Assert.NotNull(h.Get<UITexture>("PTextureWhite").mainTexture);
      Assert.Contains("achievements of alice", h.Run("press DialogTitle/ButtonAchievements"));
    }

    // A null player leaves the hub unauthenticated, and neither the achievements nor the score
    // button prints anything of its own.
    using (Host h = new Host(1, null))
    {
      Assert.False(h.Game.GameHub.isAuthenticated);
      Assert.False(h.Get<UIButton>("DialogTitle/ButtonTwoPlayers").isEnabled);
      Assert.DoesNotContain("achievements", h.Run("press DialogTitle/ButtonAchievements", "press DialogTitle/ButtonScore"));
      Assert.DoesNotContain("leaderboard", h.Output.ToString());
    }
  }

  [Fact]
  public void StartingAMatch()
  {
    using (Host h = new Host(1, "alice"))
    {
      h.Run("press DialogTitle/ButtonTwoPlayers", "hub new bob");
      Assert.Equal("Hidden", h.Get<ShowHideAI>("DialogMultiplayer").State);
      Assert.Equal("Hidden", h.Get<ShowHideAI>("DialogTitle").State);
      Assert.Equal(GameAI.GameMode.MultiPlayer, h.Game.Mode);
      Assert.Same(h.White(), h.Game.CurrentPlayer);
      Assert.Equal("alice", h.White().PlayerID);
      Assert.Equal("bob", h.Black().PlayerID);
      // Starting the match records the game in BaseState.
      Assert.Contains("Name:Game", h.Game.GameStateManager.BaseState);
    }

    using (Host h = new Host(1, "bob"))
    {
      // Before alice ends her first turn, bob's list prints no round-status line, and opening the
      // match does not start a game for him.
      Assert.DoesNotContain("LabelRoundStatus", h.Run(Host.ToGamesList));
      h.Run("hub open alice-bob-1");
      Assert.Equal(GameAI.GameMode.None, h.Game.Mode);
    }
  }

  [Fact]
  public void TakingTurns()
  {
    string _pair;
    using (Host h = new Host(1, "alice"))
    {
      _pair = AlicePlays(h).name;
      h.Run("press ButtonEndTurn");
      // Ending alice's turn passes the stored match to bob.
      Assert.Equal("bob", TurnBasedService.LoadMatch("alice-bob-1").CurrentParticipant);
    }

    using (Host h = new Host(2, "bob"))
    {
      Assert.Contains("LabelRoundStatus: invited", h.Run(Host.ToGamesList));
      // Selecting the match replays alice's move, so her bridge shows as white on bob's board.
      string _out = h.Run("press DialogGamesList/Items/Gamealice-bob-1/ButtonSelect");
      Assert.Contains(h.Game.Localize("ReplayingOpponent"), _out);
      Assert.Equal("white", h.Get<BridgeAI>("Bridges/" + _pair).Owner);
      Assert.Same(h.Black(), h.Game.CurrentPlayer);
      Assert.Same(h.Black(), h.Game.Me);
    }

    using (Host h = new Host(3, "alice"))
    {
      // Opening the match while bob is to move shows a waiting message, disables End Turn and
      // ignores card clicks.
      string _out = h.Run("hub open alice-bob-1");
      Assert.Contains(h.Game.Localize("WaitingForOpponent"), _out);
      Assert.False(h.Game.UIRoot.ButtonEndTurn.isEnabled);
      Transform _card = h.White().transform.GetChild(0);
      h.Run("click " + _card.name + "/Front");
      Assert.False(_card.GetComponent<CardAI>().Selected);
    }
  }

  [Fact]
  public void TheInviterIsToldWhenTheOtherPlayerJoins()
  {
    using (Host h = new Host(1, "alice"))
    {
      h.Run("hub new bob");
      // Bob's acceptance is made outside alice's scene; the following "wait 1" lets her scene
      // notice it and say so.
      TurnBasedService.Accept(TurnBasedService.LoadMatch("alice-bob-1"));
      Assert.Contains("DialogMessage: Other player has joined", h.Run("wait 1"));
    }
  }

  [Fact]
  public void EndedAndDeclinedMatches()
  {
    using (Host h = new Host(1, "alice"))
    {
      h.Run("hub new bob");
      h.Game.CurrentRound = 3;
      // Bob quits during round 3, so opening the match shows RESIGNED, returns alice to the title
      // and changes her score.
      TurnBasedService.Quit(TurnBasedService.LoadMatch("alice-bob-1"), "bob");
      Assert.Contains(h.Game.Localize("RESIGNED"), h.Run("hub open alice-bob-1"));
      Assert.Equal("Shown", h.Get<ShowHideAI>("DialogTitle").State);
      Assert.Contains("alice 10", h.Run("press DialogTitle/ButtonScore"));

      // Quitting her own second match also takes alice back to the title with no game mode.
      h.Run("hub new bob", "hub quit alice-bob-2");
      Assert.Equal("Shown", h.Get<ShowHideAI>("DialogTitle").State);
      Assert.Equal(GameAI.GameMode.None, h.Game.Mode);

      h.Run("hub new bob");
      h.Game.CurrentRound = 3;
      h.Build("white", "AB", "AE");
      h.Game.Rules.CheckRules();
      h.Empty(h.Game.Deck, h.Game.Discarded);
      h.Empty(h.Game.OpenCards, h.Game.Discarded);
      // The third match is ended with alice's state after she wins A and both deck and open cards
      // are emptied.
      TurnBasedService.End(TurnBasedService.LoadMatch("alice-bob-3"), Encoding.UTF8.GetBytes(h.Game.GameStateManager.GetState("")));
      // The fourth match is declined for bob, and a match with carol is left after alice's turn.
      h.Run("hub new bob", "hub decline alice-bob-4", "hub new carol", "press ButtonEndTurn");
    }

    using (Host h = new Host(2, "alice"))
    {
      // Alice quit match 2 herself, so she sees no RESIGNED there, while bob does at the end of
      // this test.
      Assert.DoesNotContain(h.Game.Localize("RESIGNED"), h.Run("hub open alice-bob-2"));
      Assert.Contains("EndWinner: alice", h.Run("hub open alice-bob-3"));
      Assert.Equal(1, h.Game.ResultsController.Points["white"]);
      h.Run("press DialogEndGame/ButtonBack", "hub open alice-carol-1");
      Assert.Equal("Hidden", h.Get<ShowHideAI>("DialogTitle").State);
      // Opening the declined match shows its message and returns to the title.
      Assert.Contains(h.Game.Localize("Opponent has declined. Match will now end."), h.Run("hub open alice-bob-4"));
      Assert.Equal("Shown", h.Get<ShowHideAI>("DialogTitle").State);
    }

    using (Host h = new Host(3, "bob"))
      Assert.Contains(h.Game.Localize("RESIGNED"), h.Run("hub open alice-bob-2"));
  }
}
