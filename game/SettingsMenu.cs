/*
 * Keeps the settings panel and its static flags in step with the UI. Each frame it copies the
 * hard-mode and trade-attack toggles into static fields that other scripts read, sets ambient
 * volume from the slider, and during play turns depth of field on while the menu is open. The
 * panel opens on Escape or when the cursor enters a 50-pixel square at the top-right corner. It
 * closes once the cursor leaves the region the panel's size spans from that corner.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{
    public static SettingsMenu instance;
    public Toggle hardModeToggle;
    public static bool hardModeOn;
    public Toggle tradeAttacksToggle;
    public static bool tradeAttacks;
    public Slider ambientNoiseSlider;
    public AudioSource ambientSource;
    public float startVolume = 0.5f;
    Animator animator;
    RectTransform rectTransform;
    bool menuOpen;

    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        animator = GetComponent<Animator>();
        rectTransform = GetComponent<RectTransform>();
        // Hard mode is restored only when the stored float is exactly 1; a missing key reads as 0,
        // so it starts off.
        hardModeToggle.isOn = PlayerPrefs.GetFloat("Hard Mode On") == 1;
        ambientNoiseSlider.value = startVolume;
    }

    void Update()
    {
        hardModeOn = hardModeToggle.isOn;
        tradeAttacks = tradeAttacksToggle.isOn;
        ambientSource.volume = ambientNoiseSlider.value;
        if (GameController.gameState == GameState.Playing)
        {
            PostControls.instance.ToggleDepthOfField(menuOpen);
        }
        if (Input.GetKeyDown(KeyCode.Escape)) menuOpen = true;
        // The animator takes the flag before the mouse checks below, so state changes made by
        // those checks reach it on the next frame.
        animator.SetBool("isOpen", menuOpen);
        if (Input.mousePosition.x > Screen.width - 50 && Input.mousePosition.y > Screen.height - 50)
        {
            menuOpen = true;
        }
        if (menuOpen)
        {
            // A menu opened with Escape is closed in the same frame unless the cursor is already
            // inside this region.
            if (Input.mousePosition.x < Screen.width - rectTransform.sizeDelta.x || Input.mousePosition.y < Screen.height - rectTransform.sizeDelta.y)
            {
                menuOpen = false;
            }
        }
    }
}
