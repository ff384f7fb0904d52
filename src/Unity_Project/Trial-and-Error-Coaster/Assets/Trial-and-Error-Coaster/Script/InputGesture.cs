/*
 * Declares the receivers that InputGestureManager asks, highest Order first, to claim a press and
 * then receive its down, drag and up.
 */
using UnityEngine;

// ジェスチャーを受け取る側
public interface InputGesture {
	int Order { get; }
	bool IsGestureProcess(GestureInfo info);
	void OnGestureDown(GestureInfo info);
	void OnGestureUp(GestureInfo info);
	void OnGestureDrag(GestureInfo info);
	void OnGestureFlick(GestureInfo info);
}

public class GestureInfo {
	public Vector3 ScreenPosition;
}
