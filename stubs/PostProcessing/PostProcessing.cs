// Stand-in for Unity's Post Processing Stack (v1): a profile of effect switches that nothing renders; written for this project.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public abstract class PostProcessingModel
    {
        public bool enabled;
    }

    [Serializable] public class BloomModel : PostProcessingModel { }
    [Serializable] public class AntialiasingModel : PostProcessingModel { }
    [Serializable] public class AmbientOcclusionModel : PostProcessingModel { }
    [Serializable] public class MotionBlurModel : PostProcessingModel { }
    [Serializable] public class DepthOfFieldModel : PostProcessingModel { }

    public class PostProcessingProfile : ScriptableObject
    {
        public BloomModel bloom = new BloomModel();
        public AntialiasingModel antialiasing = new AntialiasingModel();
        public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
        public MotionBlurModel motionBlur = new MotionBlurModel();
        public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
    }


    public static class GraphicsUtils
    {
        /// <summary>
        /// This always uses the deferred Object.Destroy, whereas the package's own helper calls
        /// DestroyImmediate in the editor when the game is not playing.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) Object.Destroy(obj);
        }
    }
}
