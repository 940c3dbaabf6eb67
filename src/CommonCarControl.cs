/*
 * Drives a wheeled Rigidbody through WheelColliders on every physics step, turning motorPower,
 * steeringRate and brakeRate into torque and steer angles, and adding a speed-scaled downward
 * push. currentSpeed is sampled first, so the downforce and the speed cutoff both use this step's
 * speed. In the same pass, each wheel mesh is moved to match its collider's pose.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommonCarControl : MonoBehaviour
{
    [Header("Control")]
    public float motorPower;
    [Range(-1, 1)] public float steeringRate;
    [Range(0, 1)] public float brakeRate;
    [Header("Status")]
    [SerializeField] private float currentSpeed;

    public float maxSteeringAngle;

    public List<AxleInfo> axleInfos;

    [Header("Settings")]
    [SerializeField] private float speedLimit = 1f;
    [SerializeField] private float downForceMlp = 1f;
    public float brakePower = 500f;

    private Rigidbody rb;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        currentSpeed = rb.velocity.magnitude;
        ApplyDownForce();
        ApplyMotorAndSteering();
        ApplyBrake();
    }

    private void ApplyMotorAndSteering()
    {
        float motor = motorPower;
        float steering = maxSteeringAngle * steeringRate;

        // The cutoff is all or nothing: with speedLimit 1 and a speed of 1.2, torque drops
        // straight to 0 rather than tapering off. Braking is handled separately and is unaffected.
        if (currentSpeed > speedLimit)
        {
            motor = 0;
        }

        foreach (AxleInfo axleInfo in axleInfos)
        {
            if (axleInfo.steering)
            {
                axleInfo.leftWheel.steerAngle = steering;
                axleInfo.rightWheel.steerAngle = steering;
            }
            if (axleInfo.motor)
            {
                axleInfo.leftWheel.motorTorque = motor;
                axleInfo.rightWheel.motorTorque = motor;
            }
            ApplyLocalPositionToVisuals(axleInfo.leftWheel);
            ApplyLocalPositionToVisuals(axleInfo.rightWheel);
        }
    }

    private void ApplyLocalPositionToVisuals(WheelCollider collider)
    {
        // The wheel mesh is expected to be the collider's first child; colliders with no children
        // keep no visual in sync.
        if (collider.transform.childCount == 0)
        {
            return;
        }

        Transform visualWheel = collider.transform.GetChild(0);

        Vector3 position;
        Quaternion rotation;
        collider.GetWorldPose(out position, out rotation);

        visualWheel.transform.position = position;
        visualWheel.transform.rotation = rotation;
    }

    private void ApplyBrake()
    {
        // With brakeRate 0.5 and brakePower 500, every wheel on every axle gets 250 torque,
        // whatever that axle's motor or steering flags are.
        float brake = brakeRate * brakePower;

        foreach (AxleInfo axleInfo in axleInfos)
        {
            axleInfo.leftWheel.brakeTorque = brake;
            axleInfo.rightWheel.brakeTorque = brake;
        }
    }

    private void ApplyDownForce()
    {
        // Acceleration mode ignores mass, so at 10 m/s with downForceMlp 1 the body gains 10 m/s²
        // downward on top of gravity.
        rb.AddForce(Vector3.up * -currentSpeed * downForceMlp, ForceMode.Acceleration);
    }

    public void SetSpeedLimit(float value)
    {
        speedLimit = value;
    }
}
