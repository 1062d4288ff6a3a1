/*
 * Runs the turn cycle between side 0 and side 1. Other scripts raise the static action count, and
 * after two actions a timer runs until ChangePlayer hands the turn over. The handover clears every
 * play-area card's attack flag and draws cards when side 1's turn ends. Each frame it also hides
 * used action-point markers, enables only the active side's play area, and rotates the arena
 * toward that side.
 */
using UnityEngine;

public class TurnController : MonoBehaviour
{
    public static TurnController instance;
    int lastActionsTaken;
    public static int actionsTakenThisTurn; //increments every time an action is taken, resets to zero
    public static int activeSide; //which side is active. 0 is good. 1 is bad
    public bool debugSwitchSide;
    float timeToRotateTimer;
    public float timeToRotate = 0.2f;
    float changePlayerTimer;
    public GameObject actionPointBurst;
    public Transform[] actionPoints;
    public Transform arena;
    public Transform goodRot;
    public Transform badRot;

    public Collider2D playArea0;
    public Collider2D playArea1;
    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        lastActionsTaken = actionsTakenThisTurn;
    }

    // Update is called once per frame
    void Update()
    {
        if (debugSwitchSide)
        {
            timeToRotateTimer = 0;
            // Flips the side without ChangePlayer, so the action count and attack flags are left
            // untouched.
            activeSide = activeSide == 1 ? 0 : 1;
            debugSwitchSide = false;
        }
        if (actionsTakenThisTurn >= 2)
        {
            changePlayerTimer += Time.deltaTime;
        }
        // The wait is 3 seconds while help is on, and 0.5 seconds otherwise; the timer only resets
        // inside ChangePlayer.
        if(changePlayerTimer > (CardController.help ? 3 : 0.5f))
        {
            ChangePlayer();
        }
        // Runs once per change in the action count, so each action spawns one burst and the reset
        // none; the first uses point 0, the second point 1, each destroyed after 5 seconds.
        if (lastActionsTaken != actionsTakenThisTurn)
        {
            lastActionsTaken = actionsTakenThisTurn;
            //burst animations
            if (actionsTakenThisTurn == 1)
            {
                Destroy(Instantiate(actionPointBurst, actionPoints[0].position, Quaternion.identity), 5);
            }
            else if (actionsTakenThisTurn > 1) Destroy(Instantiate(actionPointBurst, actionPoints[1].position, Quaternion.identity), 5);
        }

        for(int i = 0; i < actionPoints.Length; i++)
        {
            // Marker i shows while i is at least the action count: after one action, marker 0
            // hides and marker 1 stays.
            actionPoints[i].transform.GetChild(0).gameObject.SetActive(i >= actionsTakenThisTurn);
        }
        playArea0.enabled = activeSide == 0;
        playArea1.enabled = activeSide == 1;

        timeToRotateTimer += Time.deltaTime;
        Quaternion rotDestination = activeSide == 0 ? goodRot.rotation : badRot.rotation;
        // The fraction restarts at 0 on each side change and reaches 1 after timeToRotate (0.2 s
        // by default), snapping the arena onto the target.
        arena.rotation = Quaternion.Lerp(arena.rotation, rotDestination, timeToRotateTimer/timeToRotate);
    }

    public void ChangePlayer()
    {
        // While help is set, the first handover clears it, hides the bubble and draws cards.
        if (CardController.help)
        {
            CardController.help = false;
            CardController.instance.speechbubble.SetActive(false);
            StartCoroutine(CardController.instance.DrawCards());
        }
        changePlayerTimer = 0;
        // Cards are drawn when side 1's turn ends, before side 0 plays.
        if(activeSide == 1) StartCoroutine(CardController.instance.DrawCards());
        for(int i = 0; i < playArea0.transform.childCount; i++)
        {
            Card card = playArea0.transform.GetChild(i).GetComponent<Card>();
            if(card != null)
            {
                card.attackedThisTurn = false;
            }
        }
        for (int i = 0; i < playArea1.transform.childCount; i++)
        {
            Card card = playArea1.transform.GetChild(i).GetComponent<Card>();
            if (card != null)
            {
                card.attackedThisTurn = false;
            }
        }
        timeToRotateTimer = 0;
        activeSide = activeSide == 1 ? 0 : 1;
        actionsTakenThisTurn = 0;
    }

    /// <summary>
    /// Only the side and action count reset; both timers keep their values.
    /// </summary>
    public void ResetTurns()
    {
        activeSide = 0;
        actionsTakenThisTurn = 0;
    }
}
