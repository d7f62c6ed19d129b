// Stand-in for the Unity engine (UnityEngine.Rendering, UnityEngine.SceneManagement): shadow mode enum and a scene-management placeholder.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Placeholder so the namespace exists; nothing of it is used.</summary>
    public static class SceneManager
    {
    }
}
