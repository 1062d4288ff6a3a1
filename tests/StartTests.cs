/*
 * Loads the scene, runs half a second of frames, and checks that the opening hand holds only one
 * card, with 29 left to draw.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void TutorialDrawsOneCardAndTheArrowPointsAtIt()
    {
        Scene.Load();
        Host.Frames(0.5f);

        var card = Board.InHand(0);
        Assert.NotNull(card);
        Assert.Equal(CardState.Hand, card.cardState);
        Assert.Equal(29, CardController.drawPile.Count);
        for (int slot = 1; slot < 5; slot++)
            Assert.Null(Board.InHand(slot));
        var arrow = CardController.instance.helpArrow.transform;
        // The arrow's up axis must match the direction from the card to the arrow, within 0.01.
        Assert.True(Vector3.Distance(arrow.up, (arrow.position - card.transform.position).normalized) < 0.01f);
    }
}
