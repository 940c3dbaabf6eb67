/*
 * Freezes and resumes a vehicle's rigidbody when the pause flag changes, whether a key toggles it
 * or other code sets it. The motion at the moment of pausing is stored and restored on resume.
 */
using UnityEngine;

namespace VehiclePhysics
{
    public class PauseVehicle : VehicleBehaviour
    {

        public bool pause = false;
        public KeyCode key = KeyCode.P;

        private Vector3 m_velocity = Vector3.zero;
        private Vector3 m_angularVelocity = Vector3.zero;
        private bool m_pausedState = false; // private control variable, not interpretable as the API's initialized/paused flags


        void FixedUpdate()
        {
            // Nothing happens until the vehicle is initialized, so a pause requested earlier takes
            // effect afterwards.
            if (!vehicle.initialized) return;

            if (pause && !m_pausedState)
            {
                m_velocity = vehicle.cachedRigidbody.velocity;
                m_angularVelocity = vehicle.cachedRigidbody.angularVelocity;
                m_pausedState = true;
                vehicle.cachedRigidbody.isKinematic = true;
                vehicle.paused = true;
            }
            else if (!pause && m_pausedState)
            {
                // Kinematic is cleared before the velocities are restored, so they act on a
                // dynamic body again.
                vehicle.cachedRigidbody.isKinematic = false;
                vehicle.paused = false;
                vehicle.cachedRigidbody.velocity = m_velocity;
                vehicle.cachedRigidbody.angularVelocity = m_angularVelocity;
                m_pausedState = false;
            }
        }

        void Update()
        {
            // The key is read in Update because GetKeyDown can be missed in frames without a
            // physics step.
            if (Input.GetKeyDown(key))
            {
                pause = !pause;
            }
        }
    }
}
