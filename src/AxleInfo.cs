/*
 * Inspector-editable pair of wheel colliders on one axle, with flags for whether the axle is
 * driven and whether it steers.
 */
using System;
using UnityEngine;
#pragma warning disable 1591

[Serializable]
public class AxleInfo
{
    public WheelCollider leftWheel;
    public WheelCollider rightWheel;
    public bool motor;
    public bool steering;
}
