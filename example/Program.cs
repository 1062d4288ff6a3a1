/*
 * Drives the game from a console. It runs the static constructors of [InitializeOnLoad] classes,
 * builds the scene, then plays one command per line until Application.quitRequested is set or
 * input ends. Input commands set Input's mouse position, button or key and advance the engine in
 * fixed frames. Settings and debug commands write straight into the controllers' fields and then
 * advance one frame so the scripts see the change. Show reads the singletons and scene objects
 * back as text. All game time passes through Frames, so nothing moves between commands.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Cinemachine;
using UnityEditor;
using UnityEditor.Analytics;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads the scene, runs frames of 1/60 s and plays typed commands as mouse and
/// keyboard input. The input helpers are public, so the tests drive the game the same way.
/// </summary>
public static class Host
{
    /// <summary>
    /// Each Engine.Frame advances Time.time by exactly this, so "wait 1" plays 60 frames.
    /// </summary>
    public const float FrameTime = 1f / 60;

    public static void Main()
    {
        Console.WriteLine(RunInitializeOnLoad());
        Scene.Load();
        Console.WriteLine("commands: show, drag x1 y1 x2 y2, hover x y seconds, wait seconds, key Escape, toggle hard|trade, volume v, restart, quit, debug win|lose|switch");
        string line;
        // quitRequested is tested before each read, so a quit ends the loop without waiting for
        // another line. A null line means input has ended.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            var output = Run(line);
            // Commands that succeed return an empty string and print nothing.
            if (output != "")
                Console.WriteLine(output);
        }
    }

    /// <summary>As the editor does when it loads scripts: runs each [InitializeOnLoad] class's static constructor.</summary>
    public static string RunInitializeOnLoad()
    {
        // Only the attribute declared on the type itself counts (inherit is false).
        // RunClassConstructor does not rerun a type initializer that has already run, so a second
        // call changes nothing.
        foreach (var type in typeof(Card).Assembly.GetTypes().Where(t => t.IsDefined(typeof(InitializeOnLoadAttribute), false)))
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
        // Reports the flag as those static constructors left it.
        return "analytics services-menu delegate: " + (AnalyticsEventTrackerEditor.serviceMenuDelegateOn ? "on" : "off");
    }

    public static void Frames(float seconds)
    {
        // Rounds the time to whole frames and plays at least one. For example, 0.5 s gives 30
        // frames, while 0, 0.001 or a negative time each still give one frame.
        for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / FrameTime)); i++)
            Engine.Frame(FrameTime);
    }

    public static void Hover(float x, float y, float seconds)
    {
        // A screen position in pixels; z stays 0.
        Input.mousePosition = new Vector3(x, y);
        Frames(seconds);
    }

    /// <summary>Press over the first point, move to the second in ten frames, release there.</summary>
    public static void Drag(float x1, float y1, float x2, float y2)
    {
        Hover(x1, y1, FrameTime);
        // The button goes down only after one frame at the start point. The press frame then has
        // the button down while the last frame had it up, so it counts as a new press over what
        // lies there.
        Input.mouseButton = true;
        Frames(FrameTime);
        // Moves in tenths of the way and ends exactly on the end point. For example, dragging from
        // 0,0 to 100,50 makes the first step 10,5. The whole drag takes 13 frames.
        for (int i = 1; i <= 10; i++)
            Hover(x1 + (x2 - x1) * i / 10, y1 + (y2 - y1) * i / 10, FrameTime);
        // Releases at the end point and plays one more frame, so the release is seen there.
        Input.mouseButton = false;
        Frames(FrameTime);
    }

    public static void Key(KeyCode key)
    {
        // The key counts as pressed for this one frame only, because Engine.Frame clears keysDown
        // at its end.
        Input.PressKey(key);
        Frames(FrameTime);
    }

    /// <summary>Plays one command line and returns what it prints.</summary>
    public static string Run(string line)
    {
        // Repeated spaces produce no empty words. A blank line gives no words, so its key is "0"
        // and it reaches the default case.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            // Matches on the command word plus the word count. For example, "drag 10 20 30 40"
            // becomes "drag 5". A wrong number of arguments, or a command in another letter case,
            // falls to the default.
            switch (string.Join(" ", words.Take(1).Append(words.Length.ToString())))
            {
                case "show 1":
                    return Show();
                case "drag 5":
                    Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4]));
                    return "";
                case "hover 4":
                    Hover(Number(words[1]), Number(words[2]), Number(words[3]));
                    return "";
                case "wait 2":
                    Frames(Number(words[1]));
                    return "";
                // If the guard fails, the unknown name goes to the default case. Enum.TryParse
                // also accepts a number, such as "key 27".
                case "key 2" when Enum.TryParse(words[1], out KeyCode key):
                    Key(key);
                    return "";
                case "toggle 2" when words[1] == "hard" || words[1] == "trade":
                    var toggle = words[1] == "hard" ? SettingsMenu.instance.hardModeToggle : SettingsMenu.instance.tradeAttacksToggle;
                    // The commands from here on break out of the switch instead of returning, so
                    // they share the single frame after the try block.
                    toggle.isOn = !toggle.isOn;
                    break;
                case "volume 2":
                    // Sets the slider value as given; this method does no clamping.
                    SettingsMenu.instance.ambientNoiseSlider.value = Number(words[1]);
                    break;
                case "restart 1":
                    GameController.instance.RestartGame();
                    break;
                case "quit 1":
                    GameController.instance.QUIT();
                    // Returns before the shared frame, so no frame runs after a quit.
                    return "quit";
                case "debug 2" when words[1] == "win" || words[1] == "lose" || words[1] == "switch":
                    // Exactly one of the three debug flags ends up true and the other two are
                    // cleared. So "debug win" followed by "debug lose" leaves only lose set.
                    GameController.instance.debugWin = words[1] == "win";
                    GameController.instance.debugLose = words[1] == "lose";
                    TurnController.instance.debugSwitchSide = words[1] == "switch";
                    break;
                default:
                    return "unknown command: " + line;
            }
        }
        catch (FormatException)
        {
            // Only a FormatException from Number becomes a message. Any other exception leaves
            // Run.
            return "bad number in: " + line;
        }
        Frames(FrameTime);
        return "";
    }

    /// <summary>
    /// Uses the invariant culture, so "0.5" parses the same on every locale; an exponent is also
    /// accepted.
    /// </summary>
    static float Number(string word) => float.Parse(word, NumberStyles.Float, CultureInfo.InvariantCulture);

    /// <summary>What the screen shows, as text.</summary>
    public static string Show()
    {
        var text = new StringBuilder();
        // Side 0 is the good side and side 1 the bad side, matching the order of the characters
        // and play areas below.
        text.AppendLine($"turn: {(TurnController.activeSide == 0 ? "good" : "bad")} (side {TurnController.activeSide}), actions taken {TurnController.actionsTakenThisTurn}");
        var characters = new[] { GameController.instance.goodSide, GameController.instance.badSide };
        // Each side's cards are the children of its play-area object, listed in child order.
        var playAreas = new[] { TurnController.instance.playArea0.transform, TurnController.instance.playArea1.transform };
        for (int side = 0; side < 2; side++)
        {
            var sideName = side == 0 ? "good" : "bad";
            text.AppendLine($"{sideName} character: health {characters[side].currentHealth}, {(characters[side].showingSprite.activeSelf ? "showing" : "hidden")}");
            text.AppendLine(sideName + " field:");
            for (int i = 0; i < playAreas[side].childCount; i++)
                AppendCard(text, "  ", playAreas[side].GetChild(i).GetComponent<Card>());
        }
        text.AppendLine("hand:");
        var hand = CardController.instance.handParent;
        for (int i = 0; i < hand.childCount; i++)
        {
            // Empty slots are skipped, but i keeps counting, so a gap in the hand shows up as a
            // missing slot number.
            if (hand.GetChild(i).childCount > 0)
                AppendCard(text, $"  slot {i}: ", hand.GetChild(i).GetChild(0).GetComponent<Card>());
        }
        text.AppendLine($"piles: draw {CardController.drawPile.Count}, discard {CardController.discardPile.Count}");
        if (CardController.instance.helpArrow.activeSelf || CardController.instance.speechbubble.activeSelf)
            text.AppendLine($"help: arrow {Shown(CardController.instance.helpArrow)}, speech bubble {Shown(CardController.instance.speechbubble)}");
        if (CardController.instance.cardDescriptionGO.gameObject.activeSelf)
            text.AppendLine($"description at {Pixels(CardController.instance.cardDescriptionGO.position)}: {CardController.instance.cardDescriptionText.text}");
        var menu = SettingsMenu.instance;
        text.AppendLine($"menu: {(menu.GetComponent<Animator>().GetBool("isOpen") ? "open" : "closed")}, hard mode {OnOff(menu.hardModeToggle)}, trade attacks {OnOff(menu.tradeAttacksToggle)}, volume {menu.ambientSource.volume:F2}");
        // Each Effect call returns null if the profile lacks that effect. Scene.Load adds all
        // three, so these reads find them.
        text.AppendLine($"screen: vignette {Effect<Vignette>().intensity.value:F2}, aberration {Effect<ChromaticAberration>().intensity.value:F2}, shake {Shake():F2}, depth of field {(Effect<DepthOfField>().enabled.overrideState ? "on" : "off")}");
        var hands = Scene.handController;
        text.AppendLine($"ambience: light {Scene.flicker.GetComponent<Light>().intensity:F2}, cursor {(Cursor.visible ? "shown" : "hidden")}, hand at {Pixels(hands.hand.position)}, arm {hands.line.rectTransform.sizeDelta.x:F0} px");
        if (GameController.instance.gameWinScreen.activeSelf)
            text.AppendLine($"win screen: {GameController.instance.currentScoreText.text}, {GameController.instance.highscoreText.text}");
        if (GameController.instance.gameOverScreen.activeSelf)
            text.AppendLine("game over screen");
        // TrimEnd drops the newline after the last line.
        return text.ToString().TrimEnd();
    }

    public static T Effect<T>() where T : PostProcessEffectSettings
    {
        // When the profile has no settings of type T, TryGetSettings leaves the out value null,
        // and that null is what Effect returns.
        PostControls.instance.volume.profile.TryGetSettings(out T settings);
        return settings;
    }

    /// <summary>
    /// The screen shake reported is the noise component's amplitude gain on the virtual camera.
    /// </summary>
    public static float Shake() => CameraController.instance.cam.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain;

    static void AppendCard(StringBuilder text, string prefix, Card card)
    {
        // Uses UnityEngine.Object equality, so a child without a Card component, or a destroyed
        // card, is skipped.
        if (card == null)
            return;
        // A card is marked "attacked" while the disabled square on its Front is active.
        var attacked = card.GetComponentInChildren<Front>().disabledSquare.activeSelf ? " attacked" : "";
        // Converts the card's world position to screen pixels, the same units the drag and hover
        // commands take.
        var position = Pixels(Camera.main.WorldToScreenPoint(card.transform.position));
        text.AppendLine($"{prefix}{card.nameText[0].text} {card.damageText[0].text}/{card.healthText[0].text}{attacked} at {position}");
    }

    /// <summary>
    /// Rounds to whole pixels, for example 539.6 becomes 540.
    /// </summary>
    static string Pixels(Vector3 position) => $"{position.x:F0},{position.y:F0}";
    static string Shown(GameObject gameObject) => gameObject.activeSelf ? "shown" : "hidden";
    static string OnOff(Toggle toggle) => toggle.isOn ? "on" : "off";
}
