/*
 * Checks card play through simulated drags and direct effect calls. The tests cover placing hand
 * cards, the held-card outline, placement effects, attacks on cards and characters, and rules that
 * card types and the trade setting change. Board.Put lays named cards straight onto a side's
 * field. Drags move between screen points the main camera gives, so the game reads them as player
 * input. Health and damage are read from the cards afterwards, and
 * TurnController.actionsTakenThisTurn shows whether a move counted.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class PlayTests
{
    [Fact]
    public void DraggingAHandCardOntoTheAreaPlacesIt()
    {
        Board.Load();
        var card = Board.InHand(0);
        Board.Drag(card, Board.Area(0));
        Host.Frames(1);

        Assert.Equal(CardState.Field, card.cardState);
        Assert.Same(Board.Area(0), card.transform.parent);
        Assert.Equal(1, TurnController.actionsTakenThisTurn);
        Assert.True(Vector3.Distance(Board.Area(0).position, card.transform.position) < 0.01f);

        // After the area moves, the card must still sit on it within one second.
        Board.Area(0).position += new Vector3(1, 0);
        Host.Frames(1);
        Assert.True(Vector3.Distance(Board.Area(0).position, card.transform.position) < 0.01f);
    }

    [Fact]
    public void AHeldCardShowsTheOutlineAndIsRefusedByAFullAreaOrAMiss()
    {
        Board.Load();
        var card = Board.InHand(0);
        var start = Board.OnScreen(card);
        // One frame hovering with the button up, then one frame down, makes GetMouseButtonDown
        // fire over the card.
        Host.Hover(start.x, start.y, Host.FrameTime);
        Input.mouseButton = true;
        Host.Frames(Host.FrameTime);
        // While the card is held over the screen centre, only side 0's outline shows.
        Host.Hover(960, 540, 0.2f);
        Assert.True(Board.Area(0).GetComponent<PlayArea>().outlineIndicator.activeSelf);
        Assert.False(Board.Area(1).GetComponent<PlayArea>().outlineIndicator.activeSelf);
        Input.mouseButton = false;
        // Released over no area, the card stays in hand and returns to its slot.
        Host.Frames(1);
        Assert.Equal(CardState.Hand, card.cardState);
        Assert.True(Vector3.Distance(card.transform.position, card.transform.parent.position) < 0.01f);

        // With five cards on side 0's field, the area counts as full and the drop is refused
        // without using an action.
        foreach (var name in new[] { CardName.Chicken, CardName.Chicken, CardName.Bread, CardName.Bread, CardName.Deer })
            Board.Put(name, 0);
        Board.Drag(card, Board.Area(0));
        Assert.Equal(CardState.Hand, card.cardState);
        Assert.Equal(0, TurnController.actionsTakenThisTurn);
    }

    [Fact]
    public void PlacementEffectsHitEnemiesAndMendFriends()
    {
        Board.Load();
        var enemy = Board.Put(CardName.Deer, 1);
        // The deer starts at 3 health: Welcome Mat takes 1, then Toaster takes the last 2.
        Board.Take(CardName.WelcomeMat).OnFieldPlacement();
        Assert.Equal(2, enemy.currentHealth);
        Board.Take(CardName.Toaster).OnFieldPlacement();
        Assert.Equal(0, enemy.currentHealth);

        var friends = new[] { Board.Put(CardName.Chicken, 0), Board.Put(CardName.Chicken, 0) };
        foreach (var friend in friends)
            friend.currentHealth = 1;
        // Only one of the two chickens is mended, from 1 to 3.
        Board.Take(CardName.Lipstick).OnFieldPlacement();
        Assert.Equal(new[] { 1, 3 }, friends.Select(f => f.currentHealth).OrderBy(h => h));

        var badFriends = new[] { Board.Put(CardName.Bread, 1), Board.Put(CardName.Bread, 1) };
        foreach (var friend in badFriends)
            (friend.damage, friend.currentHealth) = (5, 2);
        var lipstick = Board.Take(CardName.Lipstick);
        // Played for side 1, Lipstick mends a side-1 card, here from 2 to 5.
        lipstick.activeSide = 1;
        lipstick.OnFieldPlacement();
        Assert.Equal(new[] { 2, 5 }, badFriends.Select(f => f.currentHealth).OrderBy(h => h));

        foreach (var friend in friends)
            friend.currentDamage = 5;
        Board.Take(CardName.WindChimes).OnFieldPlacement();
        // Wind Chimes must leave at least one friend with 5 health after its damage was raised to
        // 5.
        Assert.Contains(friends, f => f.currentHealth == 5);
    }

    [Fact]
    public void AFieldCardKillsAnEnemyCardAndIsSpentForTheTurn()
    {
        Board.Load();
        var attacker = Board.Put(CardName.Chicken, 0);
        var target = Board.Put(CardName.Johnathan, 1);
        target.currentDamage = 9;
        Board.Drag(attacker, target);
        Host.Frames(0.5f);

        Assert.Contains(target, CardController.discardPile);
        // The killed target goes to the discard pile, and its damage is back at 3 there rather
        // than the 9 it was given.
        Assert.Equal(3, target.currentDamage);
        Assert.Equal(1, TurnController.actionsTakenThisTurn);
        Assert.True(attacker.GetComponentInChildren<Front>().disabledSquare.activeSelf);
        var next = Board.Put(CardName.Deer, 1);
        // A spent attacker is refused: the deer keeps its 3 health and no action is added.
        Board.Drag(attacker, next);
        Assert.Equal(3, next.currentHealth);
        Assert.Equal(1, TurnController.actionsTakenThisTurn);
    }

    [Fact]
    public void AttackRulesFollowTheCardsAndTheSettings()
    {
        Board.Load();
        var chicken = Board.Put(CardName.Chicken, 0);
        var friend = Board.Put(CardName.Bread, 0);
        // A drag onto a card on its own side is refused: the chicken keeps 3 health and no action
        // counts.
        Board.Drag(friend, chicken);
        Assert.Equal(3, chicken.currentHealth);
        Assert.Equal(0, TurnController.actionsTakenThisTurn);

        Board.Load();
        var stick = Board.Put(CardName.WalkingStick, 0);
        var enemy = Board.Put(CardName.Deer, 1);
        enemy.currentHealth = 20;
        Board.Drag(stick, enemy);
        // The walking stick takes 8 from 20.
        Assert.Equal(12, enemy.currentHealth);

        Board.Load();
        var breadWinner = Board.Put(CardName.BreadWinner, 0);
        Board.Drag(breadWinner, Board.Put(CardName.Chicken, 0));
        // Dragged onto a friend, Bread Winner ends with 6 damage and 6 health.
        Assert.Equal(6, breadWinner.currentDamage);
        Assert.Equal(6, breadWinner.currentHealth);

        Board.Load();
        Host.Run("toggle trade");
        chicken = Board.Put(CardName.Chicken, 0);
        var bread = Board.Put(CardName.Bread, 1);
        var healed = new[] { Board.Put(CardName.Deer, 0), Board.Put(CardName.Johnathan, 1) };
        foreach (var card in healed)
            card.currentHealth = 1;
        // With trade attacks on, attacker and target are both discarded, and the two cards at 1
        // health gain 2 between them.
        Board.Drag(chicken, bread);
        Host.Frames(0.1f);
        Assert.Contains(chicken, CardController.discardPile);
        Assert.Contains(bread, CardController.discardPile);
        Assert.Equal(4, healed.Sum(c => c.currentHealth));

        var basicGuy = Board.Take(CardName.BasicGuy);
        var hitsBack = 0;
        for (int i = 0; i < 200; i++)
        {
            chicken.currentHealth = 3;
            basicGuy.TakeDamage(chicken, 0);
            hitsBack += chicken.currentHealth < 3 ? 1 : 0;
        }
        // Out of 200 hits the chicken must be struck back 115 to 165 times, so the return hit is
        // random but more likely than not.
        Assert.InRange(hitsBack, 115, 165);
    }

    [Fact]
    public void AFieldCardHitsTheExposedCharacter()
    {
        Board.Load();
        var card = Board.Put(CardName.Chicken, 0);
        var bad = GameController.instance.badSide;
        Board.Drag(card, bad);

        // 3 damage from 20, a speech bubble, a shake of 8 and full chromatic aberration; a second
        // later both effects are back at 0.
        Assert.Equal(17, bad.currentHealth);
        Assert.True(CardController.instance.speechbubble.activeSelf);
        Assert.Equal(8, Host.Shake());
        Assert.Equal(1, Host.Effect<ChromaticAberration>().intensity.value);
        Host.Frames(1);
        Assert.Equal(0, Host.Shake());
        Assert.Equal(0, Host.Effect<ChromaticAberration>().intensity.value);
    }

    [Fact]
    public void ACharacterBehindItsCardsCannotBeHit()
    {
        Board.Load();
        var card = Board.Put(CardName.Chicken, 0);
        var bad = GameController.instance.badSide;
        Board.Put(CardName.Deer, 1);
        Board.Drag(card, bad);
        // A card on side 1 shields its character: the hit is refused and the character's showing
        // sprite stays hidden.
        Assert.Equal(20, bad.currentHealth);
        Assert.False(bad.showingSprite.activeSelf);
    }
}
