// Stand-in for the Unity engine: the legacy Animation component (plays nothing).
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public AnimationClip clip;

        public bool Play() { return true; }
        public bool Play(string animation) { return true; }
    }
}
