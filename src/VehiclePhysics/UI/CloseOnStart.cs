/*
 * Deactivates its own GameObject on its first Start, so it begins hidden at runtime.
 */
using UnityEngine;

namespace VehiclePhysics.UI
{
    public class CloseOnStart : MonoBehaviour
    {
        void Start()
        {
            gameObject.SetActive(false);
        }
    }
}
