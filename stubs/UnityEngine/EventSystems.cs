// Stand-in for Unity's event system types (UnityEngine.EventSystems): EventTrigger entries and pointer event data (clicks come from EngineHost.Click).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType
	{
		PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected,
		Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel
	}

	public class BaseEventData { }

	/// <summary>
	/// This stub's PointerEventData is built with no arguments, unlike Unity's, whose constructor
	/// takes an EventSystem.
	/// </summary>
	public class PointerEventData : BaseEventData
	{
		public GameObject pointerPress { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerDrag { get; set; }
		public Vector2 position { get; set; }
		public Camera pressEventCamera { get; set; }
	}

	public class EventTrigger : MonoBehaviour
	{
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}
		public List<Entry> triggers { get; set; } = new List<Entry>();
	}
}
