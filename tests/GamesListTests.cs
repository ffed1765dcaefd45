/*
 * Tests of the multiplayer games list. The constructor gives each test a fresh hub folder, so
 * matches from other tests do not show up. ListForAlice creates the matches through separate Host
 * sessions for different players, which all share that folder, and returns alice's host already on
 * the list. The tests then read the GameListItemAI objects named "Game" plus the match id.
 */
using UnityEngine;
using Xunit;

public class GamesListTests
{
  public GamesListTests() { Host.NewHubFolder(); }

  static GameListItemAI Item(Host h, string matchId)
  {
    // Item names are the match id prefixed with "Game", as in Gamealice-bob-1.
    return h.Get<GameListItemAI>("DialogGamesList/Items/Game" + matchId);
  }

  /// <summary>
  /// Alice waits for bob, it is her turn against carol, and dave has invited alice.
  /// </summary>
  static Host ListForAlice()
  {
    // Alice ends her turn in her first match, alice-bob-1, but not in her second, alice-carol-1,
    // so that one is still her turn.
    using (Host h = new Host(1, "alice"))
      h.Run("hub new bob", "press ButtonEndTurn", "hub new carol");
    // Dave's new match is what puts the invitation dave-alice-1 into alice's list.
    using (Host h = new Host(1, "dave"))
      h.Run("hub new alice", "press ButtonEndTurn");
    // The caller's using block disposes this host.
    Host _alice = new Host(1, "alice");
    _alice.Run(Host.ToGamesList);
    return _alice;
  }

  [Fact]
  public void TheListShowsEachMatchWithItsButtons()
  {
    using (Host h = ListForAlice())
    {
      GameListItemAI _waiting = Item(h, "alice-bob-1");
      Assert.Equal("waiting for turn", _waiting.Status);
      Assert.Equal("bob", _waiting.RemotePlayerId);
      Assert.Equal("bob", _waiting.LabelAdditionalInfo.GetComponent<UILabel>().text);
      Assert.Equal("1", _waiting.LabelRoundNumber.GetComponent<UILabel>().text);
      // Close is disabled on a match still being played but enabled on an invitation, where the
      // Select button reads Accept instead.
      Assert.False(_waiting.ButtonClose.isEnabled);
      Assert.Equal(h.Game.Localize("Select"), _waiting.ButtonSelectLabel.text);
      Assert.NotNull(_waiting.TextureBlackAvatar.GetComponent<UITexture>().mainTexture);
      Assert.NotNull(_waiting.TextureWhiteAvatar.GetComponent<UITexture>().mainTexture);

      Assert.Equal("it is your turn", Item(h, "alice-carol-1").Status);
      GameListItemAI _invited = Item(h, "dave-alice-1");
      Assert.Equal("invited", _invited.Status);
      Assert.True(_invited.ButtonClose.isEnabled);
      Assert.Equal(h.Game.Localize("Accept"), _invited.ButtonSelectLabel.text);
    }
  }

  [Fact]
  public void SelectingAnItemLoadsItsMatch()
  {
    using (Host h = ListForAlice())
    {
      h.Run("press DialogGamesList/Items/Gamealice-carol-1/ButtonSelect");
      Assert.Equal(GameAI.GameMode.MultiPlayer, h.Game.Mode);
      Assert.Equal("alice-carol-1", h.Game.GameHub.match.MatchId);
      Assert.Same(h.Game.Me, h.Game.CurrentPlayer);
      Assert.Equal("Hidden", h.Get<ShowHideAI>("DialogGamesList").State);

      // Returning to the title goes through the in-game menu before the list is opened again.
      h.Run("press ButtonMenu", "press DialogInGameOptions/ButtonBack");
      h.Run(Host.ToGamesList);
      h.Run("press DialogGamesList/Items/Gamedave-alice-1/ButtonSelect");
      // Selecting an invitation accepts it, and the stored match then reports status open.
      Assert.Equal("open", TurnBasedService.LoadMatch("dave-alice-1").Status);
    }
  }

  [Fact]
  public void ClosingAFinishedMatchRemovesIt()
  {
    using (Host h = ListForAlice())
    {
      // After quitting, the list is reopened so the item shows the match as game over.
      h.Run("hub quit alice-bob-1", "press DialogGamesList/ButtonBack");
      h.Run(Host.ToGamesList);
      Assert.Equal("game over", Item(h, "alice-bob-1").Status);
      h.Run("press DialogGamesList/Items/Gamealice-bob-1/ButtonClose");
      Assert.Null(Program.Find("DialogGamesList/Items/Gamealice-bob-1"));
      Assert.DoesNotContain(TurnBasedService.Matches("alice"), m => m.MatchId == "alice-bob-1");
      // Closing removes the match only from alice's side; bob still has it.
      Assert.Contains(TurnBasedService.Matches("bob"), m => m.MatchId == "alice-bob-1");
    }
  }
}
