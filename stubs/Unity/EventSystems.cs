// Stand-in for the Unity engine (UnityEngine.EventSystems): UIBehaviour, EventSystem, the select handlers and the input modules (Return submits the selection).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    /// <summary>A component told when the event system selects its object.</summary>
    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
    }

    public class EventSystem : UIBehaviour
    {
        private GameObject _selected;

        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject
        {
            get { return _selected; }
        }

        /// <summary>Selects the object and sends OnSelect to its select handlers (a new selection only).</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == _selected)
            {
                return;
            }
            _selected = selected;
            foreach (ISelectHandler handler in selected == null ? new ISelectHandler[0] : selected.GetComponents<ISelectHandler>())
            {
                handler.OnSelect(new BaseEventData(this));
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (current == null)
            {
                current = this;
            }
        }

        protected override void OnDisable()
        {
            if (ReferenceEquals(current, this))
            {
                current = null;
            }
            base.OnDisable();
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
    }

    public abstract class PointerInputModule : BaseInputModule
    {
    }

    public class StandaloneInputModule : PointerInputModule
    {
        /// <summary>Return submits the selection: a live button on it is clicked.</summary>
        void Update()
        {
            GameObject selected = EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
            UI.Button button = selected == null || !selected.activeInHierarchy ? null : selected.GetComponent<UI.Button>();
            if (button != null && button.enabled && Input.GetKeyDown(KeyCode.Return))
            {
                button.onClick.Invoke();
            }
        }
    }
}
