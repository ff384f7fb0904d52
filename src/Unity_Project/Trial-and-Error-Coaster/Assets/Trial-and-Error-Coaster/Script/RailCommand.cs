/*
 * Plain data types for the track. RailCamera is a fixed viewpoint with a position and an Euler
 * rotation. RailCommand is a typed command whose position and two float arrays mean different
 * things per type, as filled by the factories: the elevator uses param1[0] for deg and param2[0]
 * for mag, the splitter puts two mags in param1 and leaves point at zero, and enter stores one
 * mag.
 */
using UnityEngine;

public class RailCamera {
    public Vector3 point, rot;

    public RailCamera() {
        // Default viewpoint: 14 units back, 5 up, with no rotation.
        point = new Vector3(0, 5, -14);
        rot = new Vector3(0, 0, 0);
    }

    public RailCamera Clone() {
        // A shallow copy is enough because both fields are Vector3 values.
        return this.MemberwiseClone() as RailCamera;
    }

    public static RailCamera Create(Vector3 p, Vector3 r) {
        RailCamera domain = new RailCamera();
        domain.point = p;
        domain.rot = r;
        return domain;
    }
}

public class RailCommand {
    public enum enumRailCommandType {
        RCT_ELEVATOR,
        RCT_SPLITTER,
        RCT_ENTER,

        RCT_MAX
    }

    public enumRailCommandType type;
    public Vector3 point;
    public float[] param1;
    public float[] param2;

    public RailCommand Clone() {
        RailCommand domain = this.MemberwiseClone() as RailCommand;
        // MemberwiseClone would share this array, so it is copied to keep changes to the clone out
        // of the original; param1 must not be null.
        domain.param1 = (float[])param1.Clone();    // 向きを戻せるように配列も複製
        return domain;
    }

    public static RailCommand CreateElevator(Vector3 pos, float deg, float mag) {
        RailCommand domain = new RailCommand();
        domain.type = enumRailCommandType.RCT_ELEVATOR;
        domain.point = pos;
        domain.param1 = new float[1];
        domain.param1[0] = deg;
        domain.param2 = new float[1];
        domain.param2[0] = mag;
        return domain;
    }
    public static RailCommand CreateSplitter(float mag1, float mag2) {
        RailCommand domain = new RailCommand();
        domain.type = enumRailCommandType.RCT_SPLITTER;
        domain.param1 = new float[2];
        domain.param1[0] = mag1;
        domain.param1[1] = mag2;
        return domain;
    }
    public static RailCommand CreateEnterElevator(float mag) {
        RailCommand domain = new RailCommand();
        domain.type = enumRailCommandType.RCT_ENTER;
        domain.param1 = new float[1];
        domain.param1[0] = mag;
        return domain;
    }
}
