using System.Linq;
using UnityEngine;
using Xunit;

// The tests share one engine, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the scene and arranges the board through the game's own fields.</summary>
static class Board
{
    /// <summary>The scene after its first second; without the tutorial, five cards are in hand.</summary>
    public static void Load(bool tutorial = false)
    {
        Scene.Load();
        CardController.help = tutorial;
        Host.Frames(1);
    }

    /// <summary>Takes a card of that name from the draw pile and lays it on a side's field.</summary>
    public static Card Put(CardName name, int side)
    {
        var card = CardController.drawPile.First(c => c.cardName == name);
        CardController.drawPile.Remove(card);
        card.activeSide = side;
        card.transform.parent = (side == 0 ? TurnController.instance.playArea0 : TurnController.instance.playArea1).transform;
        card.cardState = CardState.Field;
        Host.Frames(1);
        return card;
    }

    public static Vector3 OnScreen(Component component) => Camera.main.WorldToScreenPoint(component.transform.position);

    public static void Drag(Component from, Component to)
    {
        var start = OnScreen(from);
        var end = OnScreen(to);
        Host.Drag(start.x, start.y, end.x, end.y);
    }

    public static Card InHand(int slot) => CardController.instance.handParent.GetChild(slot).GetComponentInChildren<Card>();
}
