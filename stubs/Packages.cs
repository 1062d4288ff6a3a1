// Plain stand-ins for Unity's packages as the game's scripts call them: UI (UnityEngine.UI and
// UnityEngine.EventSystems), TextMeshPro (TMPro), Cinemachine, Post Processing
// (UnityEngine.Rendering.PostProcessing) and the editor (UnityEditor, UnityEditor.Analytics).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Plain field holders for UI controls, text, camera noise, post-processing effects and an
    /// editor analytics switch, which scripts and tests read and write directly. A profile finds an
    /// effect by type in its settings list. A virtual camera looks for its noise stage among its
    /// children. The analytics switch starts on.
    /// </summary>
    public class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Toggle : UIBehaviour
    {
        public bool isOn;
    }

    public class Slider : UIBehaviour
    {
        public float value;
    }

    public class Image : UIBehaviour
    {
        public RectTransform rectTransform => transform as RectTransform;
    }
}

namespace TMPro
{
    public class TMP_Text : UIBehaviour
    {
        public string text = "";
    }
}

namespace Cinemachine
{
    public class CinemachineComponentBase : MonoBehaviour
    {
    }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain;
    }

    /// <summary>Its pipeline stages are components on it or its children.</summary>
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponentInChildren<T>();
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        public bool overrideState;
        public T value;
    }

    public class FloatParameter : ParameterOverride<float>
    {
    }

    public class BoolParameter : ParameterOverride<bool>
    {
    }

    public class PostProcessEffectSettings
    {
        public BoolParameter enabled = new BoolParameter();
    }

    public class Vignette : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }

    public class ChromaticAberration : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }

    public class DepthOfField : PostProcessEffectSettings
    {
    }

    public class PostProcessProfile
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = settings.OfType<T>().FirstOrDefault();
            return outSetting != null;
        }
    }

    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }
}

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class)]
    public class InitializeOnLoadAttribute : Attribute
    {
    }
}

namespace UnityEditor.Analytics
{
    public static class AnalyticsEventTrackerEditor
    {
        /// <summary>The editor starts with the services-menu delegate on.</summary>
        public static bool serviceMenuDelegateOn { get; private set; } = true;

        public static void SetServiceMenuDelegate(bool on) => serviceMenuDelegateOn = on;
    }
}
