/*
 * Builds a lift of ELEVATOR_HEIGHT / ELEVATOR_WIDTH boxes (10 / 0.5 = 20) under this object, each
 * with a frame 0.25 above it, at world heights starting from 0. Restart restacks the children
 * whose names begin with "elevator_box" at heights 0, 0.5, 1.0 and so on, in child order.
 */
using UnityEngine;

public class elevator : MonoBehaviour {
	public static float ELEVATOR_HEIGHT = 10.0f;
	public static float ELEVATOR_WIDTH = 0.5f;
    public static float ELEVATOR_FRAME_OFFSET = 0.25f;
    public static float ELEVATOR_BOX_HEIGHT = 0.08f;
    public GameObject prefab_box;
    public GameObject prefab_frame;

	void Start () {
		int num = (int)(ELEVATOR_HEIGHT / ELEVATOR_WIDTH);
		for (int i = 0; i < num; i++) {
			Vector3 pos = transform.position;
			Quaternion q = transform.rotation;
			pos.y = ELEVATOR_WIDTH * i;
			GameObject.Instantiate(prefab_box, pos, q, this.transform);
            pos.y += ELEVATOR_FRAME_OFFSET;
            GameObject.Instantiate(prefab_frame, pos, q, this.transform);
        }
    }

    void Update () {
	}

	public void Restart() {
		int idx = 0;
		Vector3 pos = transform.position;
		foreach (Transform child in this.transform) {
			if (child.gameObject.name.StartsWith("elevator_box")) {
				pos.y = ELEVATOR_WIDTH * idx++;
				child.position = pos;
            }
        }
    }
}
