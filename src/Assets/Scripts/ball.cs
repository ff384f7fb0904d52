/*
 * Plays a looping roll sound that follows horizontal speed, and moves the ball far below after
 * more than 30 low frames.
 */
using UnityEngine;

public class ball : MonoBehaviour
{
	public float min_rate = 1.0f;
	public float max_rate = 4.0f;
	public AudioClip sound_se;
	int stop_count;

	AudioSource audio_src;
	Rigidbody rb;
	void Start ()
	{
		rb = GetComponent<Rigidbody>();

		audio_src = GetComponent<AudioSource>();
		audio_src.clip = sound_se;
		audio_src.loop = true;
		audio_src.Play();
	}

	void Update ()
	{
		Vector3 move = rb.velocity;
		move.y = 0;

		float magnitude = move.magnitude;
		audio_src.volume = Mathf.Lerp( 0.0f, 1.0f, magnitude );

		// Lerp clamps t, so volume peaks at speed 1 and pitch runs from min_rate at speed 1 to
		// max_rate at 11; speed 6 gives 2.5 with the defaults.
		float ratio = (magnitude - 1.0f) / 10.0f;
		audio_src.pitch = Mathf.Lerp( min_rate, max_rate, ratio );

		if( transform.position.y <= 0.1251f ){
			stop_count++;
			if( stop_count > 30 ){
				rb.velocity = Vector3.zero;
				Vector3 pos = transform.position;
				pos.y = -100;
				transform.position = pos;
				stop_count = 0;
			}
		}
	}
}
