/*
 * Moves the box up at 1 unit per second. Once it reaches 10 - 0.08 = 9.92 it drops by 10, so the
 * lift loops.
 */
using UnityEngine;

public class elevator_box : MonoBehaviour {
    Rigidbody rb;

    void Start() {
        rb = GetComponent<Rigidbody>();
    }

    void Update() {
        rb.velocity = new Vector3(0.0f, 1.0f, 0.0f);
        if (transform.position.y >= elevator.ELEVATOR_HEIGHT - elevator.ELEVATOR_BOX_HEIGHT) {
            Vector3 pos = transform.position;
            pos.y -= elevator.ELEVATOR_HEIGHT;
            transform.position = pos;
        }
    }
}
