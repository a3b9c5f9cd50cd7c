// Stand-in for Unity's Camera and Light: they hold their settings; nothing is rendered.
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only the field of view is kept; Unity's Camera also has clip planes, a projection and
    /// rendering calls, none of which exist here.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Disc = 4 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float bounceIntensity { get; set; } = 1f;
        public float colorTemperature { get; set; } = 6570f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public Texture cookie { get; set; }
        public float cookieSize { get; set; } = 10f;
        public int cullingMask { get; set; } = -1;
        public LightRenderMode renderMode { get; set; }
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public float shadowBias { get; set; } = 0.05f;
        public float shadowNormalBias { get; set; } = 0.4f;
        public float shadowNearPlane { get; set; } = 0.2f;
        public int shadowCustomResolution { get; set; } = -1;
        public Rendering.LightShadowResolution shadowResolution { get; set; } = Rendering.LightShadowResolution.FromQualitySettings;
    }
}
