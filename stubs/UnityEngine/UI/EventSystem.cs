// Stand-in for the Unity engine: the EventSystem; the selected object is the one the host last pressed.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem shared;

        public static EventSystem current
        {
            get
            {
                if (shared == null)
                    shared = Object.FindObjectOfType<EventSystem>();
                if (shared == null)
                    shared = new GameObject("EventSystem").AddComponent<EventSystem>();
                return shared;
            }
            set { shared = value; }
        }

        public GameObject currentSelectedGameObject { get { return EngineHost.Selected; } }
    }
}
