/*
 * Empty component with no fields or behaviour; adding it to an object has no effect.
 */
using UnityEngine;
#pragma warning disable 1591

public class DownForce : MonoBehaviour
{
}
