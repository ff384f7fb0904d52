/*
 * Evaluates a cubic Bézier whose handles are offsets from their endpoints: t=0 gives p0, t=1 gives
 * p1, and t=0.5 gives (p0+3c0+3c1+p1)/8.
 */
using UnityEngine;

// 3次ベジェ曲線: 制御点は p0+handle0, p1+handle1
public class Bezier {
	private Vector3 p0, c0, c1, p1;

	public Bezier(Vector3 p0, Vector3 handle0, Vector3 handle1, Vector3 p1) {
		this.p0 = p0;
		this.c0 = p0 + handle0;
		this.c1 = p1 + handle1;
		this.p1 = p1;
	}

	public Vector3 GetPointAtTime(float t) {
		float u = 1.0f - t;
		return p0 * (u * u * u) + c0 * (3 * u * u * t) + c1 * (3 * u * t * t) + p1 * (t * t * t);
	}
}
