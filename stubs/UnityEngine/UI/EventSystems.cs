// Stand-in for the Unity engine's UnityEngine.EventSystems (the engine is not available here): UIBehaviour, pointer handler interfaces and event data.
namespace UnityEngine.EventSystems {
	// Base of the uGUI components.
	public abstract class UIBehaviour : MonoBehaviour {
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

	public class BaseEventData { }

	// Made by the stand-in's UIDriver when it presses an object.
	public class PointerEventData : BaseEventData {
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }
		public InputButton button { get; set; }
		internal PointerEventData() { }
	}
}
