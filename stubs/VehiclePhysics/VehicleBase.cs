/*
 * Stand-in for Vehicle Physics Pro's VehicleBase and VehicleBehaviour: a VehicleBehaviour reads
 * the VehicleBase on its object, which is initialized once awake and keeps its Rigidbody and its
 * paused flag.
 */
using UnityEngine;

namespace VehiclePhysics
{
    public class VehicleBase : MonoBehaviour
    {
        public bool initialized { get; private set; }
        public bool paused { get; set; }
        public Rigidbody cachedRigidbody { get; private set; }

        void Awake()
        {
            cachedRigidbody = GetComponent<Rigidbody>();
            initialized = true;
        }
    }

    public class VehicleBehaviour : MonoBehaviour
    {
        public VehicleBase vehicle { get { return GetComponent<VehicleBase>(); } }
    }
}
