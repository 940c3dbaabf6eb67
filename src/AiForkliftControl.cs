/*
 * Drives a vehicle with a constant torque and zero steering on every physics step, so it only
 * rolls straight ahead, and keeps each wheel mesh aligned with its collider. FixedUpdate first
 * samples the Rigidbody speed, then uses that speed for a downward acceleration, then writes
 * torque and steer angle to the wheel colliders listed in axleInfos. Start must run before
 * FixedUpdate so that rb is set.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
#pragma warning disable 1591

public class AiForkliftControl : MonoBehaviour
{
    [Header("Status")]
    [SerializeField]
    private ObscuredFloat currentSpeed;
    /// <summary>
    /// Not serialized, so it stays at 1 unless changed in code; with 1, a speed of 5 gives a
    /// downward acceleration of 5.
    /// </summary>
    private ObscuredFloat downForceMlp = 1f;
    [Header("Settings")]
    public ObscuredFloat torque;
    //4足分あるため配列で宣言
    public List<AxleInfo> axleInfos;
    private Rigidbody rb;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        currentSpeed = rb.velocity.magnitude;
        ApplyDownForce();
        ApplyMotorAndSteering();
    }

    private void ApplyMotorAndSteering()
    {
        var motor = torque;
        // Steering is fixed at zero, so steering axles are held straight.
        var steering = 0;
        foreach (AxleInfo axleInfo in axleInfos)
        {
            //ステアリング
            if (axleInfo.steering)
            {
                axleInfo.leftWheel.steerAngle = steering;
                axleInfo.rightWheel.steerAngle = steering;
            }
            //アクセル
            if (axleInfo.motor)
            {
                axleInfo.leftWheel.motorTorque = motor;
                axleInfo.rightWheel.motorTorque = motor;
            }
            ApplyLocalPositionToVisuals(axleInfo.leftWheel);
            ApplyLocalPositionToVisuals(axleInfo.rightWheel);
        }
    }

    private void ApplyDownForce()
    {
        rb.AddForce(Vector3.up * -currentSpeed * downForceMlp, ForceMode.Acceleration);
    }

    public void ApplyLocalPositionToVisuals(WheelCollider collider)
    {
        // The visual mesh is taken to be the first child of the collider's transform; a collider
        // with no child is skipped.
        if (collider.transform.childCount == 0)
        {
            return;
        }
        Transform visualWheel = collider.transform.GetChild(0);

        Vector3 position;
        Quaternion rotation;
        // GetWorldPose returns a world-space pose, so the mesh is set with world position and
        // rotation rather than local ones.
        collider.GetWorldPose(out position, out rotation);

        visualWheel.transform.position = position;
        visualWheel.transform.rotation = rotation;
    }
}
