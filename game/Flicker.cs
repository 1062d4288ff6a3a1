/*
 * Flickers a light by adding a curve value to its starting intensity. The curve's input advances
 * at a random rate of up to 5 times speed per second and wraps to 0 once it passes 1.
 */
using UnityEngine;

public class Flicker : MonoBehaviour
{
    public AnimationCurve intensity;
    public float speed = 1;
    float intensityCounter;

    Light light;
    float startIntensity;

    void Start()
    {
        light = GetComponent<Light>();
        startIntensity = light.intensity;
    }

    void Update()
    {
        intensityCounter += Time.deltaTime * speed * Random.Range(0f, 5f);

        if (intensityCounter > 1)
            intensityCounter = 0;

        light.intensity = startIntensity + intensity.Evaluate(intensityCounter);
    }
}
