/*
 * Stand-in for Unity's physics, rendering and audio components. No simulation: the physics results
 * (wheel rpm, grounding and ground hit, a body's sleep, raycast hits) are given by the host as the
 * physics engine would give them; Rigidbody keeps what is set, AddForce changes the velocity by its
 * ForceMode; AudioSource records what it plays; Material keeps its colours.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse, VelocityChange, Acceleration }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public Vector3 centerOfMass;
        public bool isKinematic;
        public CollisionDetectionMode collisionDetectionMode;
        /// <summary>Host: whether the physics engine has put the body to sleep.</summary>
        public bool sleeping;

        public bool IsSleeping() { return sleeping; }
        /// <summary>
        /// Moves the transform at once, whereas Unity applies MovePosition during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // The velocity changes at once, whereas Unity gathers forces and applies them at the
            // next physics step.
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (dt / mass); break;
                case ForceMode.Acceleration: velocity += force * dt; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
            sleeping = false;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }
    public class BoxCollider : Collider { }

    public struct WheelHit
    {
        public Collider collider;
        public float sidewaysSlip;
    }

    public class WheelCollider : Collider
    {
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;
        /// <summary>Host: the wheel's rotation speed, as the physics engine gives it.</summary>
        public float rpm;
        /// <summary>Host: whether the wheel touches the ground.</summary>
        public bool isGrounded;
        /// <summary>Host: what the wheel touches while grounded.</summary>
        public WheelHit groundHit;

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = isGrounded ? groundHit : default(WheelHit);
            return isGrounded;
        }

        /// <summary>
        /// Gives the collider's transform turned by steerAngle only, with no suspension travel and
        /// no wheel spin from rpm, unlike Unity.
        /// </summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts = new ContactPoint[0];
    }

    public class ConfigurableJoint : Component
    {
        public Vector3 targetPosition;
        public Rigidbody connectedBody;
    }

    public struct Ray
    {
        public Vector3 origin;
        Vector3 dir;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
        public Vector3 GetPoint(float distance) { return origin + dir * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
    }

    [Serializable]
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
    }

    public static class Physics
    {
        /// <summary>Host: answers a raycast as the physics engine would (ray, max distance, layer mask); null means no hit.</summary>
        public static Func<Ray, float, int, RaycastHit?> Raycaster;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit? hit = Raycaster?.Invoke(ray, maxDistance, layerMask);
            hitInfo = hit ?? default(RaycastHit);
            return hit.HasValue && hit.Value.distance <= maxDistance;
        }
    }

    [Serializable]
    public class Keyframe
    {
        public float time, value;
        public Keyframe() { }
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>A curve evaluated linearly between its keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
            return keys[keys.Length - 1].value;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; foreach (var c in source.colors) colors[c.Key] = c.Value; }
        public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : Color.black; }
        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
    }

    public class Renderer : Component
    {
        Material shared;
        Material instance;
        public Material sharedMaterial { get { return shared; } set { shared = value; instance = null; } }
        /// <summary>As in Unity, reading material gives this renderer its own copy of the shared one.</summary>
        public Material material
        {
            get
            {
                if (instance == null && shared != null) { instance = new Material(shared) { name = shared.name + " (Instance)" }; }
                return instance;
            }
            set { shared = value; instance = value; }
        }
    }
    public class MeshRenderer : Renderer { }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float time;
        /// <summary>Every clip this source has started, in order (Play and PlayOneShot).</summary>
        public readonly List<AudioClip> played = new List<AudioClip>();
        bool playing;

        public bool isPlaying { get { return playing; } }
        /// <summary>
        /// isPlaying stays true until Stop, while Unity clears it once a non-looping clip ends.
        /// </summary>
        public void Play() { playing = true; played.Add(clip); }
        public void Stop() { playing = false; }
        public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1f); }
        /// <summary>
        /// volumeScale is ignored.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { played.Add(oneShot); }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        /// <summary>
        /// Any name is accepted and SetFloat always returns true, whereas Unity returns false for a
        /// name that is not an exposed parameter. GetFloat here finds only names set before.
        /// </summary>
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return floats.TryGetValue(name, out value); }
    }
}
