/*
 * Reads the mouse each frame, and on a press asks the registered receivers, highest Order first;
 * the first to accept gets that press's down, every move and the release.
 */
using System.Collections.Generic;
using UnityEngine;

// マウス入力をジェスチャー(Down/Drag/Up)にして登録先へ渡す
public class InputGestureManager : SingletonMonoBehaviour<InputGestureManager> {
	private List<InputGesture> gestures = new List<InputGesture>();
	private InputGesture current;
	private Vector3 prev_pos;

	public void RegisterGesture(InputGesture gesture) {
		gestures.Add(gesture);
		// Sorted by descending Order on each registration, so the Find below asks higher Order
		// first.
		gestures.Sort((a, b) => b.Order.CompareTo(a.Order));
	}

	public void UnregisterGesture(InputGesture gesture) {
		gestures.Remove(gesture);
		// Unregistering the receiver that owns a press ends that press without an OnGestureUp.
		if (current == gesture) current = null;
	}

	void Update() {
		GestureInfo info = new GestureInfo();
		info.ScreenPosition = Input.mousePosition;
		if (Input.GetMouseButtonDown(0)) {
			current = gestures.Find(g => g.IsGestureProcess(info));
			prev_pos = info.ScreenPosition;
			if (current != null) current.OnGestureDown(info);
		}
		else if (current != null && Input.GetMouseButton(0)) {
			// Drag fires only when the position has changed since the last event.
			if (info.ScreenPosition != prev_pos) {
				prev_pos = info.ScreenPosition;
				current.OnGestureDrag(info);
			}
		}
		else if (current != null && Input.GetMouseButtonUp(0)) {
			InputGesture g = current;
			current = null;
			g.OnGestureUp(info);
		}
	}
}
