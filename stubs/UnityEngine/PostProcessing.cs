/*
 * Stand-in for Unity's post-processing stack (UnityEngine.Rendering.PostProcessing): a volume's
 * profile holds an AutoExposure whose minimum luminance the settings screen writes.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile = new PostProcessProfile();
    }

    public class PostProcessProfile
    {
        /// <summary>
        /// A new profile always holds an AutoExposure here; Unity's PostProcessProfile starts with
        /// no settings.
        /// </summary>
        public readonly List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings> { new AutoExposure() };

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = settings.Find(s => s is T) as T;
            return outSetting != null;
        }
    }

    public class PostProcessEffectSettings { }

    public class AutoExposure : PostProcessEffectSettings
    {
        public FloatParameter minLuminance = new FloatParameter();
    }

    [Serializable]
    public class FloatParameter
    {
        public float value;
    }
}
