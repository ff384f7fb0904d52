/*
 * Serializable form of RailVertex that also carries bank and index, which Serialize does not
 * write. The implicit conversions copy every field both ways, so a stored bank comes back as it
 * was and needs no bankUpdate.
 */
using UnityEngine;

[System.Serializable]
public class RailVertexSerializable {
	public RailVertex.enumRailVertexType type;
	public SerializableVector3 point;
	public SerializableVector3 bezier_f;
	public SerializableVector3 bezier_r;
	public SerializableVector3 bank;
	public SerializableVector3 up;
	public float degree;
	public int index;

	public static implicit operator RailVertex(RailVertexSerializable rValue) {
        RailVertex domain = new RailVertex();
		domain.type = rValue.type;
		domain.point = rValue.point;
		domain.bezier_f = rValue.bezier_f;
		domain.bezier_r = rValue.bezier_r;
		domain.bank = rValue.bank;
		domain.up = rValue.up;
		domain.degree = rValue.degree;
		domain.index = rValue.index;
		return domain;
	}

	public static implicit operator RailVertexSerializable(RailVertex rValue) {
		RailVertexSerializable result = new RailVertexSerializable();
		result.type = rValue.type;
		result.point = rValue.point;
		result.bezier_f = rValue.bezier_f;
		result.bezier_r = rValue.bezier_r;
		result.bank = rValue.bank;
		result.up = rValue.up;
		result.degree = rValue.degree;
		result.index = rValue.index;
		return result;
	}
}
