// The host's part: the scenes and prefabs of this area, built as the editor would hold them.
using UnityEngine;

namespace Player
{
    public static class FightScenes
    {
        public static void Register()
        {
        }
    }
}
