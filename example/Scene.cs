/*
 * Builds the whole playable scene in code. Load destroys every earlier object through
 * Engine.Reset, resets the scripts' static fields, then creates the camera, post-processing,
 * light, both sides' play areas and characters, the turn, card, game and settings controllers, and
 * the drawn hand, setting their fields as an inspector would. Each card type is built once, as an
 * inactive original under the Prefabs object, and listed in the card controller's deck with a
 * count of two. Make creates an object under its parent and only then adds its script components,
 * and AddComponent sends Awake at once to an active object. As a result, each active script's
 * Awake runs before the fields assigned after Make, and only Start, on the first frame, sees them.
 */
using System;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code and wired as a saved scene would be. World units are 108 pixels
/// and the board is centred on x 0; UI objects sit in screen pixels. Art and sound are blank.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Kept so Host.Show can read the light and the drawn hand after Load.
    /// </summary>
    public static Flicker flicker;
    public static HandController handController;

    /// <summary>
    /// Indexed by (int)CardName, so the order must follow the enum; an enum value at or past this
    /// array's length would throw in MakeCard. Entries 0 and 6 are empty strings.
    /// </summary>
    static readonly string[] descriptions =
    {
        "",
        "Loses 1 damage at the start of each of its turns.",
        "When placed, deals 1 damage to a random enemy card.",
        "At the start of each of its turns, deals 1 damage to a random enemy card.",
        "When it dies, heals a random card by 2.",
        "Its first attack deals double damage.",
        "",
        "When placed, deals 1 damage to a random enemy card, twice.",
        "When placed, restores a random friendly card to its base health.",
        "When placed, swaps the damage and health of a random friendly card.",
        "At the start of each of its turns, deals 1 damage to a random enemy card and heals itself by 1.",
        "Loses 1 health at the start of each of its turns.",
        "At the start of each of its turns, heals a random friendly card by 1.",
        "Can attack friendly cards, and doubles its damage and health when it kills one.",
        "When hit, hits its attacker back seven times in ten.",
    };

    /// <summary>Starts play mode afresh: every object goes, the scripts' statics are reset, and the scene is built.</summary>
    public static void Load()
    {
        // Every object from an earlier Load is marked destroyed, so old references now compare
        // equal to null.
        Engine.Reset();
        // Static fields survive Engine.Reset, so a restart would otherwise keep the held card,
        // piles, turn and settings of the last game.
        CardController.heldCard = null;
        CardController.help = true;
        CardController.drawPile.Clear();
        CardController.discardPile.Clear();
        GameController.gameState = GameState.Playing;
        SettingsMenu.hardModeOn = SettingsMenu.tradeAttacks = false;
        TurnController.actionsTakenThisTurn = TurnController.activeSide = 0;

        // Made inactive before anything goes under it. Objects below it are never active in the
        // hierarchy, so they get no Awake, Start or Update.
        var prefabs = Inactive(Make("Prefabs", null, 0, 0));
        // A single damage effect object, shared by both characters and every card.
        var damageEffect = Make("Damage Effect", prefabs.transform, 0, 0);
        var canvas = Make("Canvas", null, 0, 0, typeof(RectTransform), typeof(Canvas)).transform;

        var camera = Make("Main Camera", null, 0, 0, typeof(Camera));
        // Camera.main, which the mouse messages and Host.Show use, finds the camera by this tag.
        camera.tag = "MainCamera";
        // Sits 10 units in front of the board, which lies at z 0.
        camera.transform.position = new Vector3(0, 0, -10);
        var cameraController = Make<CameraController>("Virtual Camera", null, 0, 0, typeof(CinemachineVirtualCamera), typeof(CinemachineBasicMultiChannelPerlin));
        cameraController.cam = cameraController.GetComponent<CinemachineVirtualCamera>();

        var postControls = Make<PostControls>("Post Process Volume", null, 0, 0, typeof(PostProcessVolume));
        postControls.volume = postControls.GetComponent<PostProcessVolume>();
        // The three effects that Host.Effect reads.
        postControls.volume.profile = new PostProcessProfile { settings = { new Vignette(), new ChromaticAberration(), new DepthOfField() } };

        flicker = Make<Flicker>("Light", null, 0, 0, typeof(Light));
        // Keys at times 0, 0.25, 0.75 and 1 with values 0, 0.2, -0.2 and 0, so the curve starts
        // and ends at 0.
        flicker.intensity = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 0.2f), new Keyframe(0.75f, -0.2f), new Keyframe(1, 0));

        var goodRot = Make("Good Rotation", null, 0, 0).transform;
        var badRot = Make("Bad Rotation", null, 0, 0).transform;
        badRot.rotation = Quaternion.Euler(0, 0, 180);
        var arena = Make("Arena", null, 0, 0).transform;
        var playAreas = new PlayArea[2];
        var characters = new CharacterHealth[2];
        for (int side = 0; side < 2; side++)
        {
            // The good side (0) uses sign -1, so its play area sits at y -1.5 and its character at
            // -6.5,-1.5. The bad side sits at y 1.5 and its character at 6.5,1.5.
            var sign = side == 0 ? -1 : 1;
            var playArea = playAreas[side] = Make<PlayArea>(side == 0 ? "Good Play Area" : "Bad Play Area", arena, 0, sign * 1.5f, typeof(BoxCollider2D));
            playArea.gameObject.tag = "Play Area";
            // 10 by 2.2 world units, which is 1080 by about 238 pixels at 108 pixels per unit.
            playArea.GetComponent<BoxCollider2D>().size = new Vector2(10, 2.2f);
            playArea.spacing = 2;
            playArea.side = side;
            // A sibling, not a child: the scripts count an area's children as its cards.
            playArea.outlineIndicator = Make("Outline", arena, 0, sign * 1.5f);

            var character = characters[side] = Make<CharacterHealth>(side == 0 ? "Good Character" : "Bad Character", arena, sign * 6.5f, sign * 1.5f, typeof(BoxCollider2D));
            character.gameObject.tag = side == 0 ? "Good Side" : "Bad Side";
            character.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
            character.side = side;
            character.playArea = playArea.transform;
            character.hidingSprite = Make("Hiding", character.transform, 0, 0);
            character.showingSprite = Make("Showing", character.transform, 0, 0);
            character.secondaryHoverAnim = Inactive(Make("Hover", character.transform, 0, 0));
            // The health text is placed on the canvas, in pixels, not under the character.
            character.healthText = Make<TMP_Text>("Health", canvas, 0, 0);
            character.textOffset = new Vector2(0, 150);
            character.takeDamageFx = damageEffect;
        }

        var turnController = Make<TurnController>("Turn Controller", null, 0, 0);
        turnController.actionPoints = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            // The two action points sit at 80,1000 and 160,1000 on the canvas, each with a Point
            // child.
            turnController.actionPoints[i] = Make("Action Point", canvas, 80 + 80 * i, 1000).transform;
            Make("Point", turnController.actionPoints[i], 0, 0);
        }
        turnController.actionPointBurst = Make("Action Point Burst", prefabs.transform, 0, 0);
        // The turn controller gets the play areas' colliders, not their PlayArea components.
        turnController.playArea0 = playAreas[0].GetComponent<Collider2D>();
        turnController.playArea1 = playAreas[1].GetComponent<Collider2D>();
        turnController.arena = arena;
        turnController.goodRot = goodRot;
        turnController.badRot = badRot;

        var cardController = Make<CardController>("Card Controller", null, 0, 0, typeof(AudioSource));
        cardController.source = cardController.GetComponent<AudioSource>();
        cardController.helpArrow = Make("Help Arrow", null, -4, -1.5f);
        Make("Line", cardController.helpArrow.transform, 0, 0, typeof(LineRenderer));
        cardController.speechbubble = Make("Speech Bubble", canvas, 0, 0);
        cardController.handParent = Make("Hand", null, 0, -4).transform;
        // Five slots at local x -4, -2, 0, 2 and 4 under the hand at y -4. Host.Show reads each
        // slot's first child as its card.
        for (int i = 0; i < 5; i++)
            Make("Slot", cardController.handParent, i * 2 - 4, 0);
        cardController.drawPileParent = Make("Draw Pile", null, -7.5f, -4).transform;
        cardController.discardPileParent = Make("Discard Pile", null, 7.5f, -4).transform;
        // The RectTransform is made by the GameObject constructor, so GetComponent finds it for
        // the size below.
        cardController.cardDescriptionGO = Make("Card Description", canvas, 0, 0, typeof(RectTransform)).GetComponent<RectTransform>();
        cardController.cardDescriptionGO.sizeDelta = new Vector2(400, 0);
        cardController.cardDescriptionText = Make<TMP_Text>("Text", cardController.cardDescriptionGO, 0, 0, typeof(RectTransform));
        ((RectTransform)cardController.cardDescriptionText.transform).sizeDelta = new Vector2(400, 120);
        // Four clips shared by every card: draw, discard, pickup and attack, in the order MakeCard
        // assigns them.
        var clips = new[] { new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip() };
        // One original per CardName value, built under the inactive Prefabs, each with a count of
        // two.
        cardController.cardsInDeck = Enum.GetValues<CardName>()
            .Select(name => new CardController.CardCount(MakeCard(name, prefabs.transform, damageEffect, clips), 2)).ToArray();

        var gameController = Make<GameController>("Game Controller", null, 0, 0);
        gameController.goodSide = characters[0];
        gameController.badSide = characters[1];
        gameController.gameWinScreen = Make("Win Screen", canvas, 960, 540);
        gameController.currentScoreText = Make<TMP_Text>("Time", gameController.gameWinScreen.transform, 0, 40);
        gameController.highscoreText = Make<TMP_Text>("Best Time", gameController.gameWinScreen.transform, 0, -40);
        gameController.gameOverScreen = Make("Game Over Screen", canvas, 960, 540);
        // The screens are hidden only after their texts exist, so those texts are awoken now. Had
        // the screens been made inactive first, the texts would get Awake only when a screen is
        // shown.
        gameController.gameWinScreen.SetActive(false);
        gameController.gameOverScreen.SetActive(false);

        // Host.Show reads this Animator's "isOpen" bool to report whether the menu is open.
        var settingsMenu = Make<SettingsMenu>("Settings Menu", canvas, 1720, 830, typeof(RectTransform), typeof(Animator));
        settingsMenu.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 500);
        settingsMenu.hardModeToggle = Make<Toggle>("Hard Mode", settingsMenu.transform, 0, 100);
        settingsMenu.tradeAttacksToggle = Make<Toggle>("Trade Attacks", settingsMenu.transform, 0, 0);
        settingsMenu.ambientNoiseSlider = Make<Slider>("Ambient Volume", settingsMenu.transform, 0, -100);
        // The ambience source is a root object, outside the canvas and the menu.
        settingsMenu.ambientSource = Make<AudioSource>("Ambience", null, 0, 0);

        handController = Make<HandController>("Hand Controller", canvas, 0, 0);
        handController.hand = Make("Drawn Hand", canvas, 0, 0, typeof(RectTransform)).transform;
        // The wrist sits 60 pixels below the drawn hand's origin and moves with it.
        handController.wristPos = Make("Wrist", handController.hand, 0, -60).transform;
        handController.line = Make<Image>("Arm", canvas, 0, 0, typeof(RectTransform));
    }

    static Card MakeCard(CardName name, Transform prefabs, GameObject damageEffect, AudioClip[] clips)
    {
        // Made under the inactive Prefabs, so the card's scripts are not awoken here.
        var card = Make<Card>(name.ToString(), prefabs, 0, 0, typeof(Animator), typeof(BoxCollider2D), typeof(AudioSource));
        card.gameObject.tag = "Card";
        card.GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 2);
        card.cardName = name;
        card.description = descriptions[(int)name];
        // Only WalkingStick's damage is set here; every other card keeps its field's default.
        if (name == CardName.WalkingStick)
            card.damage = 4;
        // Each text array has one element, which Host.Show reads as [0].
        card.nameText = new[] { Make<TMP_Text>("Name", card.transform, 0, 0.7f) };
        card.damageText = new[] { Make<TMP_Text>("Damage", card.transform, -0.5f, -0.7f) };
        card.healthText = new[] { Make<TMP_Text>("Health", card.transform, 0.5f, -0.7f) };
        card.secondaryHoverAnim = Inactive(Make("Hover", card.transform, 0, 0));
        // Front lies under a Visual child, so Host.Show finds it with GetComponentInChildren.
        var front = Make<Front>("Front", Make("Visual", card.transform, 0, 0).transform, 0, 0, typeof(Canvas));
        front.canvas = front.GetComponent<Canvas>();
        // Starts inactive; Host.Show reports the card as attacked once this square is active.
        front.disabledSquare = Inactive(Make("Disabled Square", front.transform, 0, 0));
        card.takeDamageFx = damageEffect;
        card.drawClip = clips[0];
        card.discardClip = clips[1];
        card.pickupClip = clips[2];
        card.attack = clips[3];
        // The curve is a constant 10 from time 0 to time 1.
        card.moveLerp = new AnimationCurve(new Keyframe(0, 10), new Keyframe(1, 10));
        return card;
    }

    static GameObject Make(string name, Transform parent, float x, float y, params Type[] components)
    {
        // Only Transform types go to the constructor, so a RectTransform replaces the plain
        // Transform. The other components are added after the parent and position are set, which
        // means Awake runs when the object is already in place, and not at all under the inactive
        // Prefabs.
        var gameObject = new GameObject(name, components.Where(typeof(Transform).IsAssignableFrom).ToArray());
        // The parent setter keeps the world pose, so the position is set after it, as a local
        // position.
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = new Vector3(x, y);
        foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            gameObject.AddComponent(type);
        return gameObject;
    }

    static T Make<T>(string name, Transform parent, float x, float y, params Type[] components) where T : Component =>
        Make(name, parent, x, y, components.Append(typeof(T)).ToArray()).GetComponent<T>();

    static GameObject Inactive(GameObject gameObject)
    {
        // Returns the same object so the call can wrap Make.
        gameObject.SetActive(false);
        return gameObject;
    }
}
