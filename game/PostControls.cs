/*
 * Drives post-processing effects from turn state. Each frame the vignette eases toward
 * badSideVignette on side 1's turn and goodSideVignette otherwise. Chromatic aberration, spiked by
 * SetChromeAberHigh, decays linearly back to zero. Depth of field is toggled by callers, and all
 * three settings are fetched from the volume's profile in Start.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class PostControls : MonoBehaviour
{
    public static PostControls instance;
    public PostProcessVolume volume;
    public float badSideVignette = 0.35f;
    public float goodSideVignette = 0.15f;
    public float vignetteChangeTime = 5f;
    Vignette vignette;

    public float chromaticAberationHigh = 1f;
    public float chromeAberChangeTime = 5f;
    ChromaticAberration chromaticAberration;

    DepthOfField depthOfField;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        volume.profile.TryGetSettings(out vignette);
        volume.profile.TryGetSettings(out chromaticAberration);
        volume.profile.TryGetSettings(out depthOfField);
    }

    void Update()
    {
        float targetVignette = TurnController.activeSide == 0 ? goodSideVignette : badSideVignette;
        // Lerping by rate times deltaTime gives an exponential ease: at rate 5 and 60 fps, each
        // frame closes about 8% of the remaining gap.
        vignette.intensity.value = Mathf.Lerp(vignette.intensity.value, targetVignette, vignetteChangeTime * Time.deltaTime);
        if (chromaticAberration.intensity.value > 0)
        {
            // Linear fade: with a peak of 1 and a rate of 5, the spike is gone after 0.2 seconds.
            chromaticAberration.intensity.value -= Time.deltaTime * chromeAberChangeTime;
        }
        else chromaticAberration.intensity.value = 0;
    }

    public void SetChromeAberHigh()
    {
        chromaticAberration.intensity.value = chromaticAberationHigh;
    }

    public void ToggleDepthOfField(bool isOn)
    {
        depthOfField.enabled.overrideState = isOn;
    }
}
