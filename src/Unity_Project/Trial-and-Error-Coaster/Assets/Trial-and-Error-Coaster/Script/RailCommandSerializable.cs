/*
 * Serializable form of RailCommand with a SerializableVector3 position. The implicit conversions
 * copy each field both ways, and since arrays pass by reference, both objects share the same param
 * arrays.
 */
using UnityEngine;

[System.Serializable]
public class RailCommandSerializable {
	public RailCommand.enumRailCommandType type;
	public SerializableVector3 point;
	public float[] param1;
	public float[] param2;

	public static implicit operator RailCommand(RailCommandSerializable rValue) {
        RailCommand domain = new RailCommand();
        domain.type = rValue.type;
        domain.point = rValue.point;
        domain.param1 = rValue.param1;
        domain.param2 = rValue.param2;
		return domain;
	}

	public static implicit operator RailCommandSerializable(RailCommand rValue) {
		RailCommandSerializable result = new RailCommandSerializable();
		result.type = rValue.type;
		result.point = rValue.point;
		result.param1 = rValue.param1;
		result.param2 = rValue.param2;
		return result;
	}
}
