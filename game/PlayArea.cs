using UnityEngine;

public class PlayArea : MonoBehaviour
{
    float startingX;
    public float spacing = 1;
    public int side = 0;

    public GameObject outlineIndicator;

    void Update()
    {
        outlineIndicator.SetActive(side == TurnController.activeSide && CardController.heldCard != null && CardController.heldCard.cardState == CardState.Hand);

        // Cards are centred on the area. For spacing 1 and three cards, startingX is -1, giving
        // slots at -1, 0 and 1 from the area's position.
        startingX = -spacing * (transform.childCount / 2f) + spacing / 2;
        for (int i = 0; i < transform.childCount; i++)
        {
            var card = transform.GetChild(i).GetComponent<Card>();

            // Only field cards get a slot here; others keep their own target.
            if (card != null && card.cardState == CardState.Field)
            {
                var cardPos = transform.position + new Vector3(startingX + spacing * (i), 0);
                card.targetPos = cardPos;
            }
        }
    }
}
