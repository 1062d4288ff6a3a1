/*
 * Shakes the Cinemachine camera through its Perlin noise gain, which decays each frame to zero.
 * The gain falls at twice the amount per second, so every shake lasts about half a second:
 * ShakeCamera(8) starts at 8 and drops by 16 per second.
 */
using Cinemachine;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public static CameraController instance;
    public CinemachineVirtualCamera cam;
    CinemachineBasicMultiChannelPerlin noise;

    float shakeAmount = 1;
    float shakeCounter = 1;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // noise must be set here before Update or ShakeCamera use it.
        noise = cam.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
    }

    private void Update()
    {
        if (shakeCounter > 0)
        {
            shakeCounter -= Time.deltaTime * shakeAmount * 2;
            noise.m_AmplitudeGain = shakeCounter;
        }
        else
        {
            noise.m_AmplitudeGain = 0;
        }
    }

    public void ShakeCamera(float amount)
    {
        noise.m_AmplitudeGain = amount;
        shakeAmount = amount;
        shakeCounter = amount;
    }
}
