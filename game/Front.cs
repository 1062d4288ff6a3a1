/*
 * Shows a card face's disabled overlay while the card has attacked this turn, toggling it only
 * when that flag changes. The card is found two parents up.
 */
using UnityEngine;

public class Front : MonoBehaviour
{
    public Canvas canvas;
    Card card;
    public GameObject disabledSquare;
    bool lastSetDisabled;

    void Start()
    {
        card = transform.parent.parent.GetComponent<Card>();
        canvas.worldCamera = Camera.main;
        lastSetDisabled = card.attackedThisTurn;
    }

    void Update()
    {
        if(lastSetDisabled != card.attackedThisTurn)
        {
            disabledSquare.SetActive(card.attackedThisTurn);
            lastSetDisabled = card.attackedThisTurn;
        }
    }
}
