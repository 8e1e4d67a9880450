// Stand-in for the Unity engine: Handheld (the device does not vibrate; the call is logged).
namespace UnityEngine
{
    public static class Handheld
    {
        public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
    }
}
