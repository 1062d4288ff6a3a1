/*
 * Runs the deck: it builds the draw pile from cardsInDeck, deals into five hand slots, discards
 * cards and recycles the discard pile into a reshuffled draw pile. It also points the help arrow
 * at the first hand card and shows the hover description panel. The static heldCard, drawPile,
 * discardPile and help values are shared with Card and GameController. ShuffleDeck must fill the
 * draw pile before DrawCards deals, as Start and RestartGame do.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class CardController : MonoBehaviour
{
    public static CardController instance;
    /// <summary>
    /// Set by Card.OnMouseDown and cleared on release; other scripts read it to show targets.
    /// </summary>
    public static Card heldCard;
    /// <summary>
    /// While true, each deal draws one card and the arrow guides the player; RestartGame sets it
    /// back to true.
    /// </summary>
    public static bool help = true;

    public float hoverTimeForDescription = 1;
    public float hoverCounter { get; set; }

    public GameObject helpArrow;
    public GameObject speechbubble;
    Vector3 helpArrowStartPos;

    public CardCount[] cardsInDeck;

    /// <summary>
    /// Slot i maps to handParent's child i.
    /// </summary>
    Card[] cardsInHand = new Card[5];
    public static List<Card> drawPile = new List<Card>();
    public static List<Card> discardPile = new List<Card>();

    public Transform drawPileParent;
    public Transform handParent;
    public Transform discardPileParent;

    public RectTransform cardDescriptionGO;
    public TMP_Text cardDescriptionText;

    [Header("Audio")]
    public AudioSource source;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        helpArrowStartPos = helpArrow.transform.position;
        speechbubble.SetActive(false);

        ShuffleDeck();

        StartCoroutine(DrawCards());
    }

    void Update()
    {
        if (!help)
        {
            speechbubble.SetActive(false);
        }

        if(help && cardsInHand[0])
        {
            // The arrow's up axis points from the card to the arrow, and the line's end at -dist
            // on local y reaches the card.
            helpArrow.transform.up = helpArrow.transform.position - cardsInHand[0].transform.position;
            var dist = (helpArrow.transform.position - cardsInHand[0].transform.position).magnitude;
            helpArrow.GetComponentInChildren<LineRenderer>().SetPosition(1, new Vector3(0, -dist, 0));
        }


        if (hoverCounter > 0)
        {
            hoverCounter -= Time.deltaTime;
        }

        // The clamp means the panel hides on the first frame of decay after hovering stops.
        if (hoverCounter > hoverTimeForDescription)
            hoverCounter = hoverTimeForDescription;

        cardDescriptionGO.gameObject.SetActive(hoverCounter >= hoverTimeForDescription);

        // The panel's height follows its first child's height.
        cardDescriptionGO.sizeDelta = new Vector2(cardDescriptionGO.sizeDelta.x, cardDescriptionGO.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.y);
    }

    /// <summary>
    /// Empties the hand slots first: cards already on the field are only forgotten, and the rest
    /// are discarded. It then deals from the end of drawPile, one card every 0.1 s, and removes the
    /// dealt cards afterward. With 12 cards and help off, it deals indices 11 down to 7 and removes
    /// 7 to 11.
    /// </summary>
    public IEnumerator DrawCards()
    {
        for (int i = 0; i < cardsInHand.Length; i++)
        {
            if(cardsInHand[i] != null)
            {
                if (cardsInHand[i].cardState == CardState.Field)
                    cardsInHand[i] = null;
                else
                    DiscardCard(cardsInHand[i]);
            }

            cardsInHand[i] = null;
        }

        // Reshuffling discards the hand and refills the pile from the discard pile, or from a
        // fresh deck if the discard pile is empty.
        if (drawPile.Count < 5)
            ShuffleDeck();

        for (int i = 0; i < (help ? 1 : 5); i++)
        {
            yield return new WaitForSeconds(0.1f);
            cardsInHand[i] = drawPile[drawPile.Count - 1 - i];
            cardsInHand[i].transform.parent = handParent.GetChild(i);
            cardsInHand[i].cardState = CardState.Hand;
        }

        int drawn = help ? 1 : 5;
        if (drawPile.Count - drawn <= 0)
            drawPile.Clear();
        else
            drawPile.RemoveRange(drawPile.Count - drawn, drawn);
    }

    public void ShuffleDeck()
    {
        for (int i = 0; i < cardsInHand.Length; i++)
        {
            if (cardsInHand[i])
            {
                DiscardCard(cardsInHand[i]);
            }
        }

        // An empty discard pile, as after ResetCards, means a new deck is instantiated from the
        // counts in cardsInDeck.
        if (discardPile.Count > 0)
        {
            for (int i = 0; i < discardPile.Count; i++)
            {
                drawPile.Add(discardPile[i]);
                discardPile[i].transform.parent = drawPileParent;
                discardPile[i].cardState = CardState.DrawPile;
            }

            discardPile.Clear();
        }
        else
        {

            for (int i = 0; i < cardsInDeck.Length; i++)
            {
                for (int j = 0; j < cardsInDeck[i].countInDeck; j++)
                {
                    GameObject card = Instantiate(cardsInDeck[i].card.gameObject, drawPileParent.transform.position, Quaternion.identity, drawPileParent);
                    drawPile.Add(card.GetComponent<Card>());
                }
            }
        }

        // Sorting by a random key per card gives a random order.
        drawPile = drawPile.OrderBy(x => Random.value).ToList();
    }

    public void DiscardCard(Card card)
    {
        discardPile.Add(card);
        card.transform.parent = discardPileParent;
        card.cardState = CardState.DiscardPile;

        // Stats go back to their side-0 base values.
        card.currentDamage = card.damage;
        card.currentHealth = card.health;
    }

    /// <summary>
    /// Destroys every object tagged Card and clears all piles, so the next ShuffleDeck builds a
    /// fresh deck.
    /// </summary>
    public void ResetCards()
    {
        var cards = GameObject.FindGameObjectsWithTag("Card");
        foreach (var card in cards)
        {
            Destroy(card);
        }

        for (int i = 0; i < cardsInHand.Length; i++)
        {
            cardsInHand[i] = null;
        }

        drawPile.Clear();
        discardPile.Clear();

        helpArrow.transform.position = helpArrowStartPos;
        helpArrow.SetActive(true);
    }

    [System.Serializable]
    public struct CardCount
    {
        public Card card;
        public int countInDeck;

        public CardCount(Card card, int countInDeck)
        {
            this.card = card;
            this.countInDeck = countInDeck;
        }
    }
}
