// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): the
// components hold their state and raise their events as Unity's do; nothing is drawn and no
// pointer is routed to them (the host clicks them by name).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { foreach (UnityAction a in listeners.ToList()) a(); }
	}

	public class UnityEvent<T0>
	{
		List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void Invoke(T0 arg) { foreach (UnityAction<T0> a in listeners.ToList()) a(arg); }
	}
}

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType { PointerClick }

	public class BaseEventData { }

	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}
		public List<Entry> triggers = new List<Entry>();

		/// <summary>A pointer click on this object (the host's).</summary>
		public void OnPointerClick(BaseEventData data) {
			foreach (Entry e in triggers.Where(t => t.eventID == EventTriggerType.PointerClick).ToList()) e.callback.Invoke(data);
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Canvas : MonoBehaviour { }

	public class Text : MonoBehaviour
	{
		public string text = "";
	}

	public class InputField : MonoBehaviour
	{
		public string text = "";
	}

	public class Button : MonoBehaviour
	{
		public UnityEvent onClick = new UnityEvent();
		public bool interactable = true;
	}

	public class ToggleGroup : MonoBehaviour
	{
		internal List<Toggle> toggles = new List<Toggle>();
	}

	public class Toggle : MonoBehaviour
	{
		bool on;
		ToggleGroup toggle_group;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

		public ToggleGroup group {
			get { return toggle_group; }
			// Unity's Toggle.group setter takes the toggle out of its old group and accepts null
			// to leave all groups; here a null value throws and a second group leaves the toggle
			// listed in the first.
			set { toggle_group = value; value.toggles.Add(this); }
		}

		public bool isOn {
			get { return on; }
			set {
				if (on == value) return;
				// Unity's ToggleGroup has an allowSwitchOff setting, false by default; this stub
				// has none and always refuses to turn off a group's last lit toggle.
				if (!value && group != null && !group.toggles.Any(t => t != this && t.on)) return;
				on = value;
				if (value && group != null) {
					foreach (Toggle t in group.toggles.Where(t => t != this && t.on).ToList()) t.isOn = false;
				}
				onValueChanged.Invoke(on);
			}
		}
	}

	public class Slider : MonoBehaviour
	{
		float slider_value;
		public float minValue, maxValue = 1;
		public bool wholeNumbers;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();

		public float value {
			get { return slider_value; }
			set {
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (wholeNumbers) v = Mathf.Round(v);
				if (v == slider_value) return;
				slider_value = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
