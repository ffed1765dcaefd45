/*
 * Tests of the title screen and settings: the start state, language chosen from the environment,
 * the escape-key order, the menus, and muted sound. Each test drives the scene through Host; the
 * language test changes LANG before the host starts.
 */
using System;
using UnityEngine;
using Xunit;

public class StartTests
{
  [Fact]
  public void StartCreatesPlayersShowsTitleAndPlaysTheme()
  {
    using (Host h = new Host())
    {
      Assert.Equal("YOU", h.Get<UILabel>("PlayerwhiteName").text);
      Assert.Equal("Fisherman", h.Get<UILabel>("PlayerblackName").text);
      Assert.Equal("Shown", h.Get<ShowHideAI>("DialogTitle").State);
      AudioSource _audio = h.Game.GetComponent<AudioSource>();
      Assert.Equal("Theme", _audio.clip.name);
      // The theme plays at volume 0.6 from the start.
      Assert.Equal(0.6f, _audio.volume);
      Assert.True(_audio.isPlaying);
      Assert.False(h.Game.Paused);
      Assert.True(h.Game.UIRoot.ButtonMenu.isEnabled);
    }
  }

  [Theory]
  [InlineData("de_DE.UTF-8", "Deutsch", "Du bist dran!", "zerstört Brücke A-B")]
  [InlineData("nl_NL.UTF-8", "Nederlands", "Jij bent aan de beurt!", "vernietigt brug A-B")]
  [InlineData("fr_FR.UTF-8", "Français", "À toi de jouer !", "détruit le pont A-B")]
  [InlineData("es_ES.UTF-8", "English", "Your turn!", "destroys bridge A-B")]
  public void LanguageFollowsTheMachine(string lang, string language, string yourTurn, string destroys)
  {
    string _lang = Environment.GetEnvironmentVariable("LANG");
    // The language is picked when Host starts the program, so LANG is set first and restored in
    // finally so that later tests keep their own language.
    Environment.SetEnvironmentVariable("LANG", lang);
    try
    {
      using (Host h = new Host())
      {
        Assert.Equal(language, Localization.language);
        Assert.Equal(yourTurn, h.Game.Localize("YourTurn"));
        h.Run("press DialogTitle/ButtonSinglePlayer");
        h.Build("white", "AB");
        // The computer destroys AB with A1 and B1, so the history line shows the localized verb.
        h.SetHand(h.Black(), "A1", "B1", "K1");
        Assert.Contains("HistoryText: Fisherman " + destroys, h.Run("press ButtonEndTurn"));
      }
    }
    finally
    {
      Environment.SetEnvironmentVariable("LANG", _lang);
    }
  }

  [Fact]
  public void EscapeOnTitleHidesTopmostDialogThenQuits()
  {
    using (Host h = new Host())
    {
      // Escape hides the most recently opened dialog, the tutorial, first.
      h.Run("press DialogTitle/ButtonAbout", "press DialogTitle/ButtonTutorial", "key escape");
      Assert.Equal("Hidden", h.Get<ShowHideAI>("DialogTutorial").State);
      Assert.Equal("Shown", h.Get<ShowHideAI>("DialogAbout").State);
      h.Run("key escape");
      Assert.Equal("Hidden", h.Get<ShowHideAI>("DialogAbout").State);
      Assert.False(Application.QuitRequested);
      h.Run("key escape");
      // A third escape on the bare title asks the application to quit.
      Assert.True(Application.QuitRequested);
    }
  }

  [Fact]
  public void TheMenusOpenAndCloseAndTipsSwitch()
  {
    using (Host h = Host.Started())
    {
      h.Run("press ButtonMenu");
      Assert.Equal("Shown", h.Get<ShowHideAI>("DialogInGameOptions").State);
      h.Run("press DialogInGameOptions/ButtonResume");
      Assert.Equal("Hidden", h.Get<ShowHideAI>("DialogInGameOptions").State);
      h.Run("press ButtonMenu", "press DialogInGameOptions/ButtonBack", "press DialogTitle/ButtonOptions", "press DialogGameOptions/ButtonTips");
      // The Tips button switches the setting each time it is pressed.
      Assert.False(h.Game.ShowTips);
      h.Run("press DialogGameOptions/ButtonTips");
      Assert.True(h.Game.ShowTips);
    }
  }

  [Fact]
  public void SoundSettingsMuteMusicAndEffects()
  {
    using (Host h = new Host())
    {
      // These settings are written after the constructor's DeleteAll, and Program.Start runs again
      // so they take effect.
      PlayerPrefs.SetInt("Music", 0);
      PlayerPrefs.SetInt("SoundFX", 0);
      // The buffer is cleared so that output from the first start is not counted.
      h.Output.GetStringBuilder().Clear();
      Program.Start();
      h.Run("press DialogTitle/ButtonSinglePlayer");
      h.Run("click " + h.White().transform.GetChild(0).name + "/Front");
      // Neither player has a bridge in round 2, so ending the turn ends the game.
      h.Game.CurrentRound = 2;
      h.Run("press ButtonEndTurn");
      Assert.Equal("Shown", h.Get<ShowHideAI>("DialogEndGame").State);
      Assert.Null(h.Game.ScoreSound);
      Assert.Null(h.Game.EndGameSound);
      Assert.Contains("sound paused: Theme", h.Output.ToString());
      Assert.Contains("sound paused: Beach", h.Output.ToString());
      // With both settings at 0, sounds are paused or left unset, and no "sound: " line is printed
      // at all.
      Assert.DoesNotContain("sound: ", h.Output.ToString());
    }
  }
}
