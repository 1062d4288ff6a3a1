/*
 * Checks winning, losing, restarting, quitting, the settings menu, the flickering light, the drawn
 * hand and the editor load, end to end. Each test loads the scene through Board and drives it with
 * host commands, simulated mouse positions and frame steps. It then reads the game's fields,
 * PlayerPrefs and the post-processing profile.
 */
using System.Linq;
using UnityEditor.Analytics;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Reads whether the depth-of-field effect's enabled flag is overridden; the tests expect it on
    /// while an end screen or the settings menu shows.
    /// </summary>
    static bool DepthOfField() => Host.Effect<DepthOfField>().enabled.overrideState;

    [Fact]
    public void KillingTheBadSideWinsAndSavesTheBestTime()
    {
        Board.Load();
        // A chicken hit takes 3 health (20 to 17 in PlayTests), so at 1 health this one attack
        // ends the game.
        GameController.instance.badSide.currentHealth = 1;
        Board.Drag(Board.Put(CardName.Chicken, 0), GameController.instance.badSide);
        Host.Frames(0.1f);

        Assert.True(GameController.instance.gameWinScreen.activeSelf);
        Assert.Equal(GameState.GameOver, GameController.gameState);
        Assert.True(DepthOfField());
        var best = PlayerPrefs.GetFloat("Highscore");
        // Load and Put each step one second, and the drag and the last tenth add a little, so the
        // saved time must fall between 2 and 2.5.
        Assert.InRange(best, 2, 2.5f);
        Assert.Equal($"best: {best:F2} sec", GameController.instance.highscoreText.text);
        // After game over, a hand card dropped on the area must stay in the hand.
        var card = Board.InHand(0);
        Board.Drag(card, Board.Area(0));
        Assert.Equal(CardState.Hand, card.cardState);
    }

    [Fact]
    public void OnlyALowerTimeIsSavedAndTheDebugFieldsEndTheGame()
    {
        Board.Load();
        // 0.5 s is below any time a win after Load can take, so the debug win must not overwrite
        // it.
        PlayerPrefs.SetFloat("Highscore", 0.5f);
        Host.Run("debug win");
        Host.Frames(0.1f);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("Highscore"));
        Assert.Equal("best: 0.50 sec", GameController.instance.highscoreText.text);

        // Board.Load deletes all prefs first, so this second game starts with no best time.
        Board.Load();
        Host.Run("debug lose");
        Host.Frames(0.1f);
        Assert.True(GameController.instance.gameOverScreen.activeSelf);
        Assert.False(GameController.instance.gameWinScreen.activeSelf);
        Assert.True(DepthOfField());
    }

    [Fact]
    public void RestartDealsANewTutorialGame()
    {
        Board.Load();
        var old = Board.InHand(0);
        Board.Drag(old, Board.Area(0));
        // A card is played, the turn passes and the game is lost before the restart.
        Host.Run("debug switch");
        Host.Run("debug lose");
        Host.Frames(0.1f);
        Host.Run("restart");
        Host.Frames(0.5f);

        // == is used so any equality operator the card type defines takes part, which Assert.Null
        // would bypass.
        Assert.True(old == null);
        Assert.Equal(0, TurnController.activeSide);
        Assert.Equal(20, GameController.instance.goodSide.currentHealth);
        Assert.False(GameController.instance.gameOverScreen.activeSelf);
        Assert.False(DepthOfField());
        // The restart turns tutorial help on, which deals a single hand card out of 30 in all.
        Assert.True(CardController.help);
        Assert.NotNull(Board.InHand(0));
        Assert.Null(Board.InHand(1));
        Assert.Equal(30, GameObject.FindGameObjectsWithTag("Card").Length);
    }

    [Fact]
    public void QuitSavesHardModeForTheNextStart()
    {
        Board.Load();
        Host.Run("toggle hard");
        Assert.Equal("quit", Host.Run("quit"));
        Assert.True(Application.quitRequested);

        // Scene.Load without Board.Load keeps PlayerPrefs, so the hard-mode choice saved on quit
        // must come back.
        Scene.Load();
        Host.Frames(0.1f);
        Assert.True(SettingsMenu.instance.hardModeToggle.isOn);
        Assert.True(SettingsMenu.hardModeOn);
    }

    [Fact]
    public void TheSettingsMenuOpensClosesAndAppliesItsControls()
    {
        Board.Load();
        var animator = SettingsMenu.instance.GetComponent<Animator>();
        // The screen is 1920 by 1080: Escape opens the menu, the centre closes it, and the
        // top-right corner opens it again.
        Host.Hover(1700, 900, 0.1f);
        Host.Run("key Escape");
        Host.Frames(0.1f);
        Assert.True(animator.GetBool("isOpen"));
        Assert.True(DepthOfField());
        Host.Hover(960, 540, 0.1f);
        Assert.False(animator.GetBool("isOpen"));
        Assert.False(DepthOfField());
        Host.Hover(1900, 1070, 0.1f);
        Assert.True(animator.GetBool("isOpen"));

        Host.Run("toggle trade");
        Host.Run("volume 0.2");
        Assert.True(SettingsMenu.tradeAttacks);
        Assert.Equal(0.2f, SettingsMenu.instance.ambientSource.volume);
    }

    [Fact]
    public void TheLightFlickersAndTheDrawnHandFollowsTheMouse()
    {
        Board.Load();
        var light = Scene.flicker.GetComponent<Light>();
        // Samples the light's intensity over 60 single frames.
        var intensities = Enumerable.Range(0, 60).Select(i =>
        {
            Host.Frames(Host.FrameTime);
            return light.intensity;
        }).ToList();
        // The intensity stays within about 0.8 to 1.2, and more than 10 distinct values show it
        // keeps changing.
        Assert.InRange(intensities.Min(), 0.79f, 1);
        Assert.InRange(intensities.Max(), 1, 1.21f);
        Assert.True(intensities.Distinct().Count() > 10);

        Host.Hover(400, 300, 0.1f);
        var hand = Scene.handController;
        Assert.False(Cursor.visible);
        // The hand sits at the mouse's pixel position, and the system cursor is hidden.
        Assert.True(Vector3.Distance(hand.hand.position, new Vector3(400, 300)) < 0.01f);
        var corner = new Vector3(2420, -500);
        Assert.True(Vector3.Distance(hand.line.transform.position, (hand.wristPos.position + corner) / 2) < 0.01f);
        // The line sits midway between the wrist and the point (2420, -500), and its width equals
        // their distance to two decimal places.
        Assert.Equal(Vector3.Distance(hand.wristPos.position, corner), hand.line.rectTransform.sizeDelta.x, 2);
    }

    [Fact]
    public void TheEditorLoadTurnsTheServicesMenuDelegateOff()
    {
        Assert.Equal("analytics services-menu delegate: off", Host.RunInitializeOnLoad());
        Assert.False(AnalyticsEventTrackerEditor.serviceMenuDelegateOn);
    }
}
