/*
 * A side's character, which can be seen and targeted only during the other side's turn while its
 * own play area is empty. Update refreshes its health text and sprites, enables its collider,
 * highlights it when a field card is held, and flags death. TakeDamage subtracts health, spawns an
 * effect and shakes the camera. GameController reads isDead to end the game.
 */
using TMPro;
using UnityEngine;

public class CharacterHealth : MonoBehaviour
{
    public int side;

    public int maxHealth = 20;
    public int currentHealth { get; set; }

    public TMP_Text healthText;
    public Vector2 textOffset;

    public GameObject takeDamageFx;

    public Transform playArea;

    public GameObject secondaryHoverAnim;

    public GameObject hidingSprite, showingSprite;

    public bool isDead { get; set; }
    public bool isHiding { get; set; }

    Collider2D col;

    void Start()
    {
        isDead = false;

        currentHealth = maxHealth;

        col = GetComponent<Collider2D>();
    }

    void Update()
    {
        healthText.text = currentHealth.ToString();
        healthText.transform.position = Camera.main.WorldToScreenPoint(transform.position) + (Vector3)textOffset;

        // Side 0's character shows only when side 1 is active and side 0 has no cards on the
        // field.
        bool isShowing = side != TurnController.activeSide && playArea.childCount <= 0;

        hidingSprite.SetActive(!isShowing);
        showingSprite.SetActive(isShowing);

        healthText.gameObject.SetActive(isShowing && GameController.gameState == GameState.Playing);
        // With the collider off, a card's release raycast cannot hit this character.
        col.enabled = isShowing;

        if(CardController.heldCard != null && isShowing && CardController.heldCard.cardState == CardState.Field)
        {
            secondaryHoverAnim.SetActive(true);
        }
        else if(secondaryHoverAnim.activeInHierarchy && isShowing)
        {
            secondaryHoverAnim.SetActive(false);
        }

        if (currentHealth <= 0)
        {
            // isDead stays set while health is at or below 0; RestartGame clears it.
            Die();
        }
    }

    public void TakeDamage(int damage)
    {
        currentHealth -= damage;

        Destroy(Instantiate(takeDamageFx, transform.position, Quaternion.identity), 5);
        // A shake of 8 lasts about half a second.
        CameraController.instance.ShakeCamera(8);
    }

    public void Die()
    {
        isDead = true;
    }

    private void OnMouseOver()
    {
    }

    private void OnMouseExit()
    {
    }
}
