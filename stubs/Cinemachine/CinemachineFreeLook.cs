/*
 * Stand-in for Cinemachine's CinemachineFreeLook camera: only the two orbit axes' invert and
 * speed settings, which the settings screen writes.
 */
using System;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineFreeLook : MonoBehaviour
    {
        public AxisState m_XAxis;
        public AxisState m_YAxis;
    }

    [Serializable]
    public struct AxisState
    {
        public bool m_InvertInput;
        public float m_MaxSpeed;
    }
}
