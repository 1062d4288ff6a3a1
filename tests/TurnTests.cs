/*
 * Drives the board through drags, hovers and console commands, then reads turn, card and hand
 * state to check how the turn passes. Each test starts from Board.Load, and Host.Frames or
 * Host.Hover advance time so delayed effects settle before the asserts. The tests expect two
 * actions to hand the turn to the other side, and they read the static active side and piles
 * directly.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class TurnTests
{
    /// <summary>
    /// Counts the filled slots among hand indices 0 to 4.
    /// </summary>
    static int CardsInHand() => Enumerable.Range(0, 5).Count(i => Board.InHand(i) != null);

    [Fact]
    public void TwoActionsHandTheTurnToTheOtherSideAndDropAHeldCard()
    {
        Board.Load();
        Board.Drag(Board.InHand(0), Board.Area(0));
        Host.Frames(0.1f);
        var points = TurnController.instance.actionPoints;
        // After one action, the first action-point marker is off and the second is still on.
        Assert.False(points[0].GetChild(0).gameObject.activeSelf);
        Assert.True(points[1].GetChild(0).gameObject.activeSelf);
        var held = Board.InHand(1);
        Board.Drag(held, Board.Area(0));
        var card = Board.InHand(2);
        // Damage 2 and health 5 are set so the later check can see them as 5 and 2 after the turn
        // passes.
        card.damage = 2;
        card.health = 5;
        var position = Board.OnScreen(held);
        // The button goes down over the card just placed, so it is held while the turn passes.
        Host.Hover(position.x, position.y, Host.FrameTime);
        Input.mouseButton = true;
        Host.Frames(1);
        Input.mouseButton = false;
        Host.Hover(960, 900, 0.2f);

        Assert.Equal(1, TurnController.activeSide);
        Assert.True(points[1].GetChild(0).gameObject.activeSelf);
        Assert.True(Vector3.Distance(TurnController.instance.arena.up, new Vector3(0, -1)) < 0.01f);
        Assert.Equal(1, card.activeSide);
        Assert.False(card.GetComponent<Animator>().GetBool("showingFront"));
        Assert.Equal((5, 2), (card.currentDamage, card.currentHealth));
        Assert.True(Host.Effect<Vignette>().intensity.value > 0.3f);
        // The held card must end up released, with its collider on and its screen y below 800.
        Assert.True(held.GetComponent<Collider2D>().enabled);
        Assert.True(Board.OnScreen(held).y < 800);
    }

    [Fact]
    public void TheTurnWaitsLongerInTheTutorialAndHardModeDoublesTheFlip()
    {
        Board.Load(tutorial: true);
        // Hard mode is on before play, and after the pass the first hand card is expected at 6
        // damage and 6 health.
        Host.Run("toggle hard");
        var card = Board.InHand(0);
        Board.Drag(card, Board.Area(0));
        Board.Drag(card, GameController.instance.badSide);
        // The turn has not passed after 2.5 seconds but has after 4, so the tutorial wait falls
        // between them.
        Host.Frames(2.5f);
        Assert.Equal(0, TurnController.activeSide);
        Host.Frames(1.5f);
        Assert.Equal(1, TurnController.activeSide);
        Assert.False(CardController.instance.speechbubble.activeSelf);
        Assert.Equal(5, CardsInHand());
        Assert.Equal((6, 6), (Board.InHand(0).currentDamage, Board.InHand(0).currentHealth));

        Board.Drag(Board.InHand(0), Board.Area(1));
        var enemyCard = Board.InHand(1);
        // Side 1 plays two cards into area 1, which returns the turn to side 0.
        Board.Drag(enemyCard, Board.Area(1));
        Host.Frames(1);
        Assert.Equal(0, TurnController.activeSide);
        // Dragging an enemy card during side 0's turn must leave it in area 1 and count no action.
        Board.Drag(enemyCard, Board.Area(0));
        Assert.Same(Board.Area(1), enemyCard.transform.parent);
        Assert.Equal(0, TurnController.actionsTakenThisTurn);
    }

    [Fact]
    public void FiveCardsAreDrawnAfterTheBadSideAndTheDiscardRefillsALowPile()
    {
        Board.Load();
        // Only four cards are left to draw, fewer than the five-card refill, so the refill must
        // use the discard pile.
        CardController.drawPile.RemoveRange(0, CardController.drawPile.Count - 4);
        for (int turn = 0; turn < 2; turn++)
        {
            // On turn 0, slots 0 and 1 go into area 0; on turn 1, slots 2 and 3 go into area 1.
            Board.Drag(Board.InHand(turn * 2), Board.Area(turn));
            Board.Drag(Board.InHand(turn * 2 + 1), Board.Area(turn));
            Host.Frames(1);
        }

        Assert.Equal(0, TurnController.activeSide);
        Assert.Equal(5, CardsInHand());
        Assert.Empty(CardController.drawPile);
        Assert.Empty(CardController.discardPile);
    }

    [Fact]
    public void TurnStartEffectsRunWhenTheTurnComesBack()
    {
        Board.Load();
        var friends = new[] { CardName.LawnMower, CardName.Can, CardName.PileOfMoldyGrapes, CardName.Deer, CardName.AlphabetSoup }
            .Select(name => Board.Put(name, 0)).ToArray();
        var enemies = new[] { Board.Put(CardName.Chicken, 1), Board.Put(CardName.Chicken, 1) };
        // Two switches hand the turn away and back, so side 0's turn-start effects run once.
        for (int i = 0; i < 2; i++)
            Host.Run("debug switch");

        Assert.Equal(2, friends[0].currentDamage);
        Assert.Equal(16, friends.Sum(c => c.currentHealth));
        Assert.Equal(4, enemies.Sum(c => c.currentHealth));
    }

    [Fact]
    public void HoveringACardShowsItsDescription()
    {
        Board.Load();
        var card = Board.InHand(0);
        var position = Board.OnScreen(card);
        var description = CardController.instance.cardDescriptionGO.gameObject;
        // A 0.8-second hover is not enough, but 1.2 seconds in total shows the description.
        Host.Hover(position.x, position.y, 0.8f);
        Assert.False(description.activeSelf);
        Host.Hover(position.x, position.y, 0.4f);
        Assert.True(description.activeSelf);
        Assert.Equal(card.description, CardController.instance.cardDescriptionText.text);
        // Moving the pointer off the card hides the description within 0.1 seconds.
        Host.Hover(960, 540, 0.1f);
        Assert.False(description.activeSelf);
    }
}
