/*
 * Player vehicle controller. Each physics step it measures velocity in the vehicle's local frame,
 * then applies speed-scaled down force, then motor torque and steering from the Gas and Horizontal
 * axes, then brake torque from the Brake axis or the parking brake. ApplyMotorAndSteering sets the
 * parking brake before ApplyBrake reads it, so the order matters. A nonzero forceMotor replaces
 * the gas torque, and SetMaxForwardVelocity lets other components change the forward cap.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
#pragma warning disable 1591

public class ForkliftCarControl : MonoBehaviour
{
    [Header("Status")]
    public ObscuredBool isBraking;
    public ObscuredBool isBackward;
    public ObscuredFloat currentSpeed;
    public ObscuredBool isParnamentBrakeEnable;
    public Vector3 relativeVelocity;
    public ObscuredFloat motor;
    public ObscuredFloat forceMotor;
    [Header("Settings")]
    public ObscuredFloat maxForwardVelocity;
    [SerializeField]
    private ObscuredFloat maxBackwardVelocity;
    [SerializeField]
    private ObscuredFloat downForceMlp;
    [SerializeField]
    private ObscuredFloat brakeMlp;
    //ブレーキ力
    private const float BRAKE_POWER = 800;
    private Rigidbody rb;
    //4足分あるため配列で宣言
    public List<AxleInfo> axleInfos;
    //モーターパワー
    public ObscuredFloat maxMotorTorque;
    //ステアリング曲がる角度
    public ObscuredFloat maxSteeringAngle;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    public void FixedUpdate()
    {
        this.relativeVelocity = transform.InverseTransformDirection(rb.velocity);
        // Negative local z means the vehicle is moving opposite to its facing; this flag splits
        // the motor rules below.
        this.isBackward = this.relativeVelocity.z < 0;
        this.currentSpeed = rb.velocity.magnitude;


        ApplyDownForce();
        ApplyMotorAndSteering();
        ApplyBrake();
    }

    private void ApplyMotorAndSteering()
    {
        var gasInput = Input.GetAxis("Gas");
        motor = maxMotorTorque * gasInput;
        // A nonzero forceMotor replaces the gas torque and also skips the parking-brake update, so
        // the brake keeps whatever state it had.
        if (forceMotor != 0f)
        {
            motor = forceMotor;
        }
        else
        {
            //操作不能時パーキングON
            SetParmanentBrake(!GeneralGameManager.IsControlEnable());
        }

        //車体が前進している状態
        if (!isBackward)
        {
            //アクセル踏んでいるとき
            if (gasInput > 0)
            {
                //かつ最高速度を超えた場合はアクセルを踏んでいてもモーターパワーを0にする
                if (currentSpeed > maxForwardVelocity)
                {
                    // The cap compares total speed with maxForwardVelocity. These rules also act
                    // on forceMotor, since gasInput still chooses the branch.
                    motor = 0f;
                }
                //アクセルを踏んでいない時
            }
            else
            {
                //減速させたい場合は踏んだ時より弱いパワーを適用する
                motor = motor * brakeMlp;
            }
            //車体は後退している状態
        }
        else
        {
            //アクセルを踏んでいるときはアクセルを踏んだ時より弱いパワーを適用する
            if (gasInput > 0)
            {
                // Example with brakeMlp 0.5 and maxMotorTorque 100: rolling backward with gas at 1
                // gives 50 of forward torque against the motion. The same scaling applies to
                // reverse gas while rolling forward.
                motor = motor * brakeMlp;
            }
            //アクセルを踏んでいないとき
            else
            {
                //かつ最高速度を超えた時はモーターパワーを0にする
                if (currentSpeed > maxBackwardVelocity)
                {
                    motor = 0f;
                }
            }
        }
        float speedSteeringMlp = 0.3f;
        // Steering scale is 1 up to speed 3, falls linearly to 0.3 at speed 7 and stays there; at
        // speed 5 it is 0.65.
        float steeringMlp = Mathf.Lerp(1, speedSteeringMlp, Mathf.InverseLerp(3, 7, currentSpeed));
        // Horizontal is negated, so positive axis input gives a negative steer angle.
        float steering = maxSteeringAngle * -Input.GetAxis("Horizontal") * steeringMlp;

        // Only steering is zeroed here; without control, the parking brake set above is what holds
        // the vehicle.
        if (!GeneralGameManager.IsControlEnable())
        {
            steering = 0;
        }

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

    private void ApplyBrake()
    {
        // The Brake axis scales brake torque up to 800, and the parking brake forces the full 800.
        var brake = Input.GetAxis("Brake") * BRAKE_POWER;
        //駐車ブレーキ
        if (isParnamentBrakeEnable)
        {
            brake = BRAKE_POWER;
        }
        // Counts as braking from 500 up, which is Brake input of 0.625 or more.
        isBraking = brake >= 500;
        //タイヤすべてにブレーキ力を加える
        foreach (AxleInfo axleInfo in axleInfos)
        {
            // Every wheel gets the same brake torque, whether its axle steers, is driven, or
            // neither.
            axleInfo.leftWheel.brakeTorque = brake;
            axleInfo.rightWheel.brakeTorque = brake;
        }
    }

    /// <summary>
    /// ApplyMotorAndSteering calls this on each step unless forceMotor is set, so a value set from
    /// elsewhere lasts only until the next physics step in that case.
    /// </summary>
    public void SetParmanentBrake(bool isEnable)
    {
        isParnamentBrakeEnable = isEnable;
    }

    private void ApplyDownForce()
    {
        rb.AddForce(Vector3.up * -currentSpeed * downForceMlp, ForceMode.Acceleration);
    }

    public void ApplyLocalPositionToVisuals(WheelCollider collider)
    {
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


    /// <summary>
    /// ForkliftCustomizer calls this to apply the tank upgrade's cap.
    /// </summary>
    public void SetMaxForwardVelocity(ObscuredFloat newValue)
    {
        maxForwardVelocity = newValue;
    }
}
