// Stand-in for Unity's UI components (UnityEngine.UI): they hold the values set on them.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public bool preserveAspect { get; set; }
	}

	public class Text : Graphic { public string text { get; set; } = ""; }

	public class Selectable : MonoBehaviour { public bool interactable { get; set; } = true; }

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable { public bool isOn { get; set; } }
	public class InputField : Selectable { public string text { get; set; } = ""; }

	public class GraphicRaycaster : MonoBehaviour { }

	public abstract class LayoutGroup : MonoBehaviour { public TextAnchor childAlignment { get; set; } }
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public bool childForceExpandWidth { get; set; } = true;
		public bool childForceExpandHeight { get; set; } = true;
	}
	/// <summary>
	/// These layout groups never arrange their children, unlike Unity's, which position and size
	/// them.
	/// </summary>
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
