/*
 * A card that moves between the draw pile, hand, field and discard pile, eases toward its slot,
 * and can be dragged onto another card, a side's character or a play area. Each Update it flips
 * and re-derives its stats for the active side while in hand, moves or follows the mouse, resolves
 * a mouse release, checks death and plays transition sounds. Per-card effects are chosen by
 * cardName in the hook methods, which attacks, placement, turn changes and damage call. It shares
 * static state with CardController.heldCard and with TurnController's active side and action
 * count, and CardController.DiscardCard resets its stats when it dies.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class Card : MonoBehaviour
{
    public CardName cardName;
    public string description;
    public int damage = 3;
    public int health = 3;
    public CardState cardState;
    CardState lastState;

    public bool canAttackFriendly;
    public AnimationCurve moveLerp;

    /// <summary>
    /// Side that owns the card; in hand it follows TurnController.activeSide, and on the field it
    /// stays fixed.
    /// </summary>
    public int activeSide;

    public GameObject secondaryHoverAnim;

    public TMP_Text[] nameText;
    public TMP_Text[] healthText;
    public TMP_Text[] damageText;

    /// <summary>
    /// Read by BasicGuy's retaliation; effect damage passes null here, so effects are never
    /// retaliated against.
    /// </summary>
    Card lastCardToAttackMe;

    /// <summary>
    /// Set while the other side is active, so OnTurnStart fires once when this card's side gets its
    /// turn back.
    /// </summary>
    bool playsNextTurn;
    bool lastKilledWasFriendly;
    /// <summary>
    /// Set by WalkingStick's first-attack effect and cleared after that attack, so only one hit is
    /// doubled.
    /// </summary>
    bool doubleDamageFirstTurn;

    Collider2D col;

    bool dragging;
    Transform lastParent;
    Vector3 lastPos;
    /// <summary>
    /// Captured in LateUpdate so Update compares the current mouse position with the previous
    /// frame's.
    /// </summary>
    Vector3 lastMousePos;

    public float rotationSpeed = 10;

    [Header("FX")]
    public GameObject takeDamageFx;

    [Header("Audio")]
    public AudioClip drawClip;
    public AudioClip discardClip;
    public AudioClip pickupClip;
    public AudioClip attack;

    /// <summary>
    /// Cleared after an attack, so OnFirstAttack runs only before the card's first attack.
    /// </summary>
    bool firstAttack = true;

    Animator animator;
    AudioSource source;

    /// <summary>
    /// Blocks picking up and hover highlight; Front shows a disabled overlay while it is set.
    /// </summary>
    public bool attackedThisTurn { get; set; }
    /// <summary>
    /// Set from the new parent on reparenting; PlayArea overwrites it every frame for field cards.
    /// </summary>
    public Vector2 targetPos { get; set; }
    public int currentDamage { get; set; }
    public int currentHealth { get; set; }

    void Start()
    {
        animator = GetComponent<Animator>();
        col = GetComponent<Collider2D>();
        source = GetComponent<AudioSource>();

        // Current values start at the base values; side changes and effects alter only the current
        // ones.
        currentDamage = damage;
        currentHealth = health;
    }

    void Update()
    {
        if(this.cardName == CardName.BreadWinner)
        {
            // BreadWinner can always target friendly cards, whatever the inspector value holds.
            this.canAttackFriendly = true;
        }

        // After game over, cards stop moving, reacting to release and dying.
        if (GameController.gameState == GameState.GameOver)
            return;

        HandleNextTurn();

        if (CardController.heldCard != this)
            transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector2.up);
        else
        {
            // The up vector points from the new mouse position back to the previous one, so a held
            // card tilts to trail its motion.
            var rot = Quaternion.LookRotation(Vector3.forward, lastMousePos - Input.mousePosition);
            transform.rotation = Quaternion.Lerp(transform.rotation, rot, Time.deltaTime * rotationSpeed);
        }

        // Hand cards follow the active side. On side 1, damage and health swap and are doubled in
        // hard mode: with damage 3 and health 5, currentDamage becomes 10 and currentHealth
        // becomes 6.
        if (activeSide != TurnController.activeSide && cardState == CardState.Hand)
        {
            activeSide = TurnController.activeSide;
            currentDamage = activeSide == 0 ? damage : SettingsMenu.hardModeOn ? health * 2 : health;
            currentHealth = activeSide == 0 ? health : SettingsMenu.hardModeOn ? damage * 2 : damage;
            animator.SetBool("showingFront", activeSide == 0);
            animator.SetTrigger("Flip");
        }

        HandleText();

        if (transform.parent != lastParent)
        {
            // The start position and the parent's position define the trip length used below.
            lastPos = transform.position;
            lastParent = transform.parent;

            targetPos = transform.parent.position;
        }

        // distance is the share of the trip still left, which selects a point on moveLerp. A card
        // that started 4 units from its slot and is now 1 unit from it gets 0.25. It stays 1 when
        // the start and the slot coincide.
        float distance = 1;
        if (Vector3.Distance(lastPos, transform.parent.position) != 0)
            distance = Vector3.Distance(transform.position, targetPos) / Vector3.Distance(lastPos, transform.parent.position);

        if (dragging)
            HandleDragging();
        else
            transform.position = Vector3.LerpUnclamped(transform.position, targetPos, moveLerp.Evaluate(distance) * Time.deltaTime);

        // Death is checked after the release, so damage dealt this frame discards the card in the
        // same frame.
        HandleReleasing();

        HandleDeath();

        HandleAudioStates();
    }

    private void LateUpdate()
    {
        lastMousePos = Input.mousePosition;
    }

    void HandleNextTurn()
    {
        // Turn start is detected by an edge: a card placed during its own turn triggers only after
        // the other side has had a turn.
        if (cardState == CardState.Field)
        {
            if (TurnController.activeSide != activeSide)
            {
                playsNextTurn = true;
            }

            if (playsNextTurn && activeSide == TurnController.activeSide)
            {
                OnTurnStart();
                playsNextTurn = false;
            }
        }
    }

    /// <summary>
    /// Draw sound only for DrawPile to Hand, discard sound only when leaving hand or field. lastState
    /// changes only when one of these sounds plays.
    /// </summary>
    void HandleAudioStates()
    {
        if (lastState == CardState.DrawPile && cardState == CardState.Hand)
        {
            source.clip = drawClip;
            source.Play();
            lastState = cardState;
        }
        else if (lastState == CardState.Hand || lastState == CardState.Field)
        {
            if(cardState == CardState.DiscardPile)
            {
                source.clip = discardClip;
                source.Play();
                lastState = cardState;
            }
        }
    }

    void HandleText()
    {
        // damageText is indexed with healthText's length, so it needs at least as many entries.
        for (int i = 0; i < healthText.Length; i++)
        {
            damageText[i].text = currentDamage.ToString();
            healthText[i].text = currentHealth.ToString();
        }

        for (int i = 0; i < nameText.Length; i++)
        {
            nameText[i].text = cardName.ToString();
        }
    }

    void HandleReleasing()
    {
        if (Input.GetMouseButtonUp(0))
        {
            if (dragging)
            {
                // Releasing during the other side's turn drops the card without acting.
                if (CardController.heldCard == this && TurnController.activeSide != activeSide)
                {
                    CardController.heldCard = null;
                    col.enabled = true;
                    dragging = false;
                    return;
                }

                if (CardController.heldCard == this)
                    CardController.heldCard = null;

                // The held card's collider was disabled in OnMouseDown, so the cast does not
                // return the card itself.
                var mouseHit = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

                foreach (var hit in mouseHit)
                {
                    if (hit.collider != null)
                    {
                        // The limit of two actions is shared by all cards in the turn; a third
                        // release does nothing.
                        if (TurnController.actionsTakenThisTurn < 2)
                        {
                            if (hit.transform.CompareTag("Card") && cardState == CardState.Field)
                            {
                                var card = hit.transform.GetComponent<Card>();

                                // An invalid target stops checking any further hits under the
                                // cursor.
                                if (card.cardState != CardState.Field)
                                    break;

                                if (card.activeSide == activeSide && !canAttackFriendly)
                                    break;

                                // The first-attack hook runs before dmg is computed, so
                                // WalkingStick's doubling applies to this hit: 3 damage becomes 6.
                                if (firstAttack)
                                    OnFirstAttack();

                                attackedThisTurn = true;

                                var dmg = doubleDamageFirstTurn ? currentDamage * 2 : currentDamage;

                                // The kill test uses the target's health before the hit, and
                                // OnKill runs before the damage, so BreadWinner's doubling leaves
                                // this hit's dmg unchanged.
                                if (dmg >= card.currentHealth)
                                {
                                    lastKilledWasFriendly = card.activeSide == activeSide;
                                    OnKill();
                                }

                                card.TakeDamage(this, dmg);

                                // The target strikes back with its currentDamage even if this hit
                                // took its health to zero, because its death is resolved later in
                                // its own HandleDeath.
                                if (SettingsMenu.tradeAttacks)
                                    TakeDamage(card, card.currentDamage);

                                TurnController.actionsTakenThisTurn++;

                                firstAttack = false;
                                doubleDamageFirstTurn = false;
                                source.clip = attack;
                                source.Play();
                            }
                            else if (hit.transform.CompareTag("Good Side") && cardState == CardState.Field)
                            {
                                if (firstAttack)
                                    OnFirstAttack();

                                var dmg = doubleDamageFirstTurn ? currentDamage * 2 : currentDamage;
                                GameController.instance.goodSide.TakeDamage(dmg);
                                attackedThisTurn = true;

                                PostControls.instance.SetChromeAberHigh();
                                TurnController.actionsTakenThisTurn++;

                                firstAttack = false;
                                doubleDamageFirstTurn = false;
                                source.clip = attack;
                                source.Play();
                            }
                            else if (hit.transform.CompareTag("Bad Side") && cardState == CardState.Field)
                            {
                                if (firstAttack)
                                    OnFirstAttack();

                                var dmg = doubleDamageFirstTurn ? currentDamage * 2 : currentDamage;
                                GameController.instance.badSide.TakeDamage(dmg);
                                attackedThisTurn = true;

                                // Attacking the bad side moves the help UI on, hiding the arrow
                                // and showing a speech bubble at that character's screen position.
                                CardController.instance.helpArrow.SetActive(false);
                                CardController.instance.speechbubble.SetActive(true);
                                var screenPos = Camera.main.WorldToScreenPoint(GameController.instance.badSide.transform.position);
                                CardController.instance.speechbubble.transform.position = screenPos;

                                PostControls.instance.SetChromeAberHigh();
                                TurnController.actionsTakenThisTurn++;

                                firstAttack = false;
                                doubleDamageFirstTurn = false;
                                source.clip = attack;
                                source.Play();
                            }
                            else if (hit.transform.CompareTag("Play Area") && cardState == CardState.Hand && hit.transform.childCount < 5)
                            {
                                // The placement effect runs before reparenting, so this card is
                                // not yet a child of the area its friendly-target search looks in.
                                OnFieldPlacement();

                                transform.parent = hit.transform;
                                cardState = CardState.Field;

                                TurnController.actionsTakenThisTurn++;

                                // The arrow is moved to the bad side to point at the next step.
                                CardController.instance.helpArrow.transform.position = GameController.instance.badSide.transform.position;

                                source.clip = pickupClip;
                                source.Play();
                            }
                        }
                    }
                }

                // If nothing valid was hit, the parent is unchanged and Update eases the card back
                // to its slot.
                col.enabled = true;
                dragging = false;
            }
        }
    }

    /// <summary>
    /// Runs the damage hook before subtracting, and health may drop below zero. HandleDeath removes
    /// the card on its next Update, and the effect object is destroyed after 5 seconds.
    /// </summary>
    public void TakeDamage(Card attackingCard, int damage)
    {
        lastCardToAttackMe = attackingCard;
        OnTakeDamage();
        currentHealth -= damage;
        Destroy(Instantiate(takeDamageFx, healthText[0].transform.position, Quaternion.identity), 5);
    }

    /// <summary>
    /// Healing has no cap, so health can pass its base value.
    /// </summary>
    public void Heal(int healthToHeal)
    {
        currentHealth += healthToHeal;
    }

    /// <summary>
    /// Only field cards die; DiscardCard then moves the card and resets its stats to base.
    /// </summary>
    public void HandleDeath()
    {
        if(currentHealth <= 0 && cardState == CardState.Field)
        {
            OnDeath();
            playsNextTurn = false;
            attackedThisTurn = false;
            CardController.instance.DiscardCard(this);
        }
    }

    void HandleDragging()
    {
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // The z that ScreenToWorldPoint gives is discarded so the card stays on the 2D plane.
        pos.z = 0;
        transform.position = pos; 
    }

    void OnMouseDown()
    {
        if (GameController.gameState != GameState.Playing)
            return;

        if (cardState == CardState.Hand || cardState == CardState.Field)
        {
            // Only the active side's cards that have not attacked this turn can be picked up.
            if (activeSide == TurnController.activeSide && !attackedThisTurn)
            {
                dragging = true;
                col.enabled = false;
                CardController.heldCard = this;

                source.clip = pickupClip;
                source.Play();
            }
        }
    }

    void OnMouseOver()
    {
        if (GameController.gameState != GameState.Playing)
            return;

        // Highlights this card as a target when an opposing card is held over it.
        if (CardController.heldCard != null && CardController.heldCard != this && CardController.heldCard.activeSide != activeSide)
        {
            secondaryHoverAnim.SetActive(true);
        }

        // Adds 2 per second while CardController removes 1, so the description shows after about
        // hoverTimeForDescription seconds: 1 second with the default.
        CardController.instance.hoverCounter += Time.deltaTime * 2;

        CardController.instance.cardDescriptionText.text = description;
        CardController.instance.cardDescriptionGO.transform.position = Input.mousePosition;

        if (attackedThisTurn)
            return;

        if (cardState == CardState.Hand || cardState == CardState.Field)
        {
            if (activeSide == TurnController.activeSide)
            {
                animator.SetBool("Hover", true);
            }
        }
    }

    void OnMouseExit()
    {
        // The hover pose is kept while the card is being dragged away.
        if(!dragging)
            animator.SetBool("Hover", false);

        if (secondaryHoverAnim.activeInHierarchy)
            secondaryHoverAnim.SetActive(false);
    }

    public void OnFieldPlacement()
    {
        switch (cardName)
        {
            case CardName.WelcomeMat:
                var target1 = GetRandomEnemyCard();
                if(target1)
                    target1.TakeDamage(null, 1);
                break;
            case CardName.Toaster:
                // Toaster's two picks are independent, so one card can take both points.
                var target2 = GetRandomEnemyCard();
                if(target2)
                    target2.TakeDamage(null, 1);

                var target3 = GetRandomEnemyCard();
                if(target3)
                    target3.TakeDamage(null, 1);
                break;
            case CardName.Lipstick:
                var target4 = GetRandomFriendlyCard();
                if (target4 == null)
                    break;

                // Lipstick restores a friendly card to its base health for its side, swapped and
                // doubled in hard mode on side 1 as in hand.
                target4.Heal((target4.activeSide == 0 ? target4.health : SettingsMenu.hardModeOn ? target4.damage * 2 : target4.damage) - target4.currentHealth);
                break;
            case CardName.WindChimes:

                var target5 = GetRandomFriendlyCard();
                if (target5 == null)
                    break;

                int tempHealth = target5.currentHealth;

                // WindChimes swaps the friend's current health and damage; 2/5 becomes 5/2.
                target5.currentHealth = target5.currentDamage;
                target5.currentDamage = tempHealth;
                break;
            default:
                break;
        }
    }

    public void OnTurnStart()
    {
        switch (cardName)
        {
            case CardName.LawnMower:
                // LawnMower loses 1 damage at each of its turn starts.
                currentDamage -= 1;
                break;
            case CardName.Can:
                var enemy1 = GetRandomEnemyCard();
                if (enemy1)
                    enemy1.TakeDamage(null, 1);
                break;
            case CardName.PileOfMoldyGrapes:
                var enemy2 = GetRandomEnemyCard();
                // Grapes heal only when an enemy was found.
                if (enemy2)
                {
                    enemy2.TakeDamage(null, 1);
                    Heal(1);
                }
                break;
            case CardName.Deer:
                // Deer loses 1 health per turn; HandleDeath discards it once health reaches 0.
                currentHealth -= 1;
                break;
            case CardName.AlphabetSoup:
                var friend = GetRandomFriendlyCard();
                if (friend)
                    friend.Heal(1);
                break;
            default:
                break;
        }
    }

    public void OnDeath()
    {
        switch (cardName)
        {
            case CardName.Bread:
                var target = GetRandomCard();
                if (target)
                    target.Heal(2);
                break;
            default:
                break;
        }
    }

    public void OnKill()
    {
        switch (cardName)
        {
            case CardName.BreadWinner:
                if (lastKilledWasFriendly)
                {
                    // BreadWinner doubles both stats only when its kill was a friendly card.
                    currentDamage *= 2;
                    currentHealth *= 2;
                }
                break;
            default:
                break;
        }
    }

    public void OnFirstAttack()
    {
        switch (cardName)
        {
            case CardName.WalkingStick:
                doubleDamageFirstTurn = true;
                break;
            default:
                break;
        }
    }

    public void OnTakeDamage()
    {
        switch (cardName)
        {
            case CardName.BasicGuy:
                // BasicGuy hits back with 70% odds. It passes itself as the attacker, so two
                // BasicGuys can keep reflecting damage at each other.
                float rand = Random.Range(0f, 1f);
                if (rand < 0.7f)
                {
                    if (lastCardToAttackMe)
                        lastCardToAttackMe.TakeDamage(this, currentDamage);
                }
                break;
            default:
                break;
        }
    }

    public Card GetRandomEnemyCard()
    {
        // The enemy area is the other side's; the result is null if that area is empty or the pick
        // is this card.
        var area = (activeSide == 0 ? TurnController.instance.playArea1 : TurnController.instance.playArea0).transform;

        if (area.childCount <= 0)
            return null;

        var card = area.GetChild(Random.Range(0, area.childCount)).GetComponent<Card>();
        if(card == this)
            return null;

        return card;
    }

    public Card GetRandomFriendlyCard()
    {
        var area = (activeSide == 0 ? TurnController.instance.playArea0 : TurnController.instance.playArea1).transform;

        // At least two cards are needed so that one can differ from this card. Up to 100 redraws
        // look for another card; if every draw hits this card, the card itself is returned.
        if (area.childCount <= 1)
            return null;

        var card = area.GetChild(Random.Range(0, area.childCount)).GetComponent<Card>();
        for (int i = 0; i < 100; i++)
        {
            card = area.GetChild(Random.Range(0, area.childCount)).GetComponent<Card>();
            if (card != this)
                break;
        }

        return card;
    }

    public Card GetRandomCard()
    {
        // Each side is chosen with odds of about one half. The card's own side needs two cards and
        // the other side needs one.
        int side = Random.Range(0f, 1f) > 0.5f ? 0 : 1;

        var area = (side == 1 ? TurnController.instance.playArea1 : TurnController.instance.playArea0).transform;

        if (side != activeSide && area.childCount <= 0)
            return null;
        if (side == activeSide && area.childCount <= 1)
            return null;

        var card = area.GetChild(Random.Range(0, area.childCount)).GetComponent<Card>();
        for (int i = 0; i < 100; i++)
        {
            card = area.GetChild(Random.Range(0, area.childCount)).GetComponent<Card>();
            if (card != this)
                break;
        }

        return card;
    }
}
