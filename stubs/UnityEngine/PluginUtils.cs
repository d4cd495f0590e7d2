// Stand-in for an outside plug-in's helper, UnityEngine.Plugin.Utils. Its only caller (GameScript.Awake)
// does not show what fklw() does, so the stand-in does nothing.
namespace UnityEngine.Plugin
{
    public static class Utils
    {
        public static void fklw()
        {
        }
    }
}
