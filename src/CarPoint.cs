/*
 * One recorded car state; wheel groups work as flags, with All (3) = Front (1) | Back (2).
 */
using UnityEngine;
using Core.BinarySerializer;

public struct JCarPoint {
    public Vector3 pos;
    public Quaternion rot;
    public Vector3 vel;
    public float accel;
    public int gear;
}

public enum JWheelType {
    Front = 1,
    Back = 2,
    All = 3
}
