using System.Linq;
using UnityEngine;
using Xunit;

// The tests share one engine, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the scene and arranges the board through the game's own fields.</summary>
static class Board
{
    /// <summary>The scene after its first second, with no saved prefs; without the tutorial, five cards are in hand.</summary>
    public static void Load(bool tutorial = false)
    {
        PlayerPrefs.DeleteAll();
        Scene.Load();
        Random.InitState(1);
        CardController.help = tutorial;
        Host.Frames(1);
    }

    /// <summary>A card of that name off the field, from the draw pile where one is left there.</summary>
    public static Card Take(CardName name)
    {
        var card = GameObject.FindGameObjectsWithTag("Card").Select(g => g.GetComponent<Card>())
            .OrderBy(c => c.cardState != CardState.DrawPile).First(c => c.cardName == name && c.cardState != CardState.Field);
        CardController.drawPile.Remove(card);
        return card;
    }

    /// <summary>Lays a card of that name on a side's field.</summary>
    public static Card Put(CardName name, int side)
    {
        var card = Take(name);
        card.activeSide = side;
        card.transform.parent = Area(side);
        card.cardState = CardState.Field;
        Host.Frames(1);
        return card;
    }

    public static Transform Area(int side) => (side == 0 ? TurnController.instance.playArea0 : TurnController.instance.playArea1).transform;

    public static Vector3 OnScreen(Component component) => Camera.main.WorldToScreenPoint(component.transform.position);

    public static void Drag(Component from, Component to)
    {
        var start = OnScreen(from);
        var end = OnScreen(to);
        Host.Drag(start.x, start.y, end.x, end.y);
    }

    public static Card InHand(int slot) => CardController.instance.handParent.GetChild(slot).GetComponentInChildren<Card>();
}
