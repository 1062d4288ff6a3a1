/*
 * Holds the global game state, counts play time as the score, and ends the game when a character's
 * isDead is set: a loss for the good side, a win for the bad side. A win stores the lowest time as
 * the high score in PlayerPrefs. RestartGame resets cards, turns, health and the UI, then deals
 * again.
 */
using TMPro;
using UnityEngine;

public class GameController : MonoBehaviour
{
    public static GameController instance;
    public static GameState gameState;

    public bool debugWin, debugLose;

    float currentScore;
    public TMP_Text highscoreText;
    public TMP_Text currentScoreText;

    public CharacterHealth goodSide;
    public CharacterHealth badSide;

    public GameObject gameOverScreen;
    public GameObject gameWinScreen;

    private void Awake()
    {
        instance = this;
    }

    void Update()
    {
        // The score is seconds played, so a lower score is better.
        if(gameState == GameState.Playing)
            currentScore += Time.deltaTime;

        HandleDebugWinningLosing();

        if (goodSide.isDead)
        {
            gameOverScreen.SetActive(true);
            gameState = GameState.GameOver;
            PostControls.instance.ToggleDepthOfField(true);
        }

        // These checks repeat every frame while isDead stays set, and the score no longer grows
        // because the state is GameOver.
        if (badSide.isDead)
        {
            gameWinScreen.SetActive(true);
            gameState = GameState.GameOver;
            CheckHighscore(currentScore);
            PostControls.instance.ToggleDepthOfField(true);
        }
    }

    void HandleDebugWinningLosing()
    {
        // The debug flags only zero health; CharacterHealth then sets isDead, which ends the game
        // here.
        if (debugLose)
        {
            goodSide.currentHealth = 0;
            debugLose = false;
        }

        if (debugWin)
        {
            badSide.currentHealth = 0;
            debugWin = false;
        }
    }

    public void CheckHighscore(float score)
    {
        // 100000000 is the default that means no score is stored. A stored 95.50 is replaced by a
        // run of 80.20, and the text then shows "best: 80.20 sec".
        if (currentScore < PlayerPrefs.GetFloat("Highscore", 100000000))
            PlayerPrefs.SetFloat("Highscore", currentScore);

        currentScoreText.text = currentScore.ToString("F2") + " sec";

        if (PlayerPrefs.GetFloat("Highscore", 100000000) == 100000000)
            highscoreText.text = "none";
        else
            highscoreText.text = "best: " + PlayerPrefs.GetFloat("Highscore", 100000000).ToString("F2") + " sec";
    }

    public void RestartGame()
    {
        // Cards are cleared before ShuffleDeck, so it finds an empty discard pile and builds a new
        // deck.
        CardController.instance.ResetCards();
        TurnController.instance.ResetTurns();

        goodSide.currentHealth = goodSide.maxHealth;
        badSide.currentHealth = badSide.maxHealth;

        goodSide.isDead = false;
        badSide.isDead = false;

        currentScore = 0;

        gameState = GameState.Playing;

        gameWinScreen.SetActive(false);
        gameOverScreen.SetActive(false);

        PostControls.instance.ToggleDepthOfField(false);

        // With help on, the first deal after a restart draws a single card.
        CardController.help = true;
        CardController.instance.ShuffleDeck();
        StartCoroutine(CardController.instance.DrawCards());
    }

    public void QUIT()
    {
        // The hard-mode setting is saved as 1 or 0.
        PlayerPrefs.SetFloat("Hard Mode On", SettingsMenu.hardModeOn ? 1 : 0);
        Application.Quit();
    }
}
