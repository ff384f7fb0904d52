/*
 * Holds a Vector3 as three public floats for XML saving, with implicit conversions both ways so
 * either type can be assigned to the other.
 */
using UnityEngine;

// XML保存用のVector3
[System.Serializable]
public struct SerializableVector3 {
	public float x;
	public float y;
	public float z;

	public static implicit operator Vector3(SerializableVector3 rValue) {
		return new Vector3(rValue.x, rValue.y, rValue.z);
	}

	public static implicit operator SerializableVector3(Vector3 rValue) {
		SerializableVector3 result = new SerializableVector3();
		result.x = rValue.x;
		result.y = rValue.y;
		result.z = rValue.z;
		return result;
	}
}
