// Stand-in for Unity's physics: no simulation. Raycasts test axis-aligned boxes (a collider's position and
// lossy scale); forces change a body's velocities at once (mass 1, one fixed step); nothing moves by itself.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public class PhysicMaterial : Object { }
    public class Collision { }
    public class Mesh : Object { }

    public class Collider : Component
    {
        public PhysicMaterial sharedMaterial;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
            => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        /// <summary>
        /// The default mask of -1 includes every layer, Ignore Raycast too; Unity's default,
        /// DefaultRaycastLayers, leaves that layer out.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask = -1)
        {
            hit = default;
            hit.distance = float.MaxValue;
            foreach (Collider c in Engine.objects.Where(o => o.live && (layerMask & 1 << o.layer) != 0).SelectMany(o => o.components.OfType<Collider>()))
            {
                float enter = Enter(ray, c.transform.position, c.transform.size / 2);
                if (enter >= 0 && enter <= maxDistance && enter < hit.distance)
                    hit = new RaycastHit { point = ray.origin + ray.direction * enter, distance = enter, collider = c };
            }
            return hit.collider != null;
        }

        // Distance along the ray to where it enters the box, or -1: a ray that starts inside does not hit it.
        static float Enter(Ray ray, Vector3 center, Vector3 half)
        {
            float near = float.MinValue, far = float.MaxValue;
            float[] o = { ray.origin.x - center.x, ray.origin.y - center.y, ray.origin.z - center.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z }, h = { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-7f)
                {
                    if (Math.Abs(o[i]) > h[i]) return -1;
                    continue;
                }
                float a = (-h[i] - o[i]) / d[i], b = (h[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            return near <= far && near >= 0 ? near : -1;
        }
    }

    public class Rigidbody : Component
    {
        Vector3 spin;
        public Vector3 velocity, centerOfMass;
        public float maxAngularVelocity = 7;

        public Vector3 angularVelocity
        {
            get => spin;
            set => spin = value.magnitude > maxAngularVelocity ? value.normalized * maxAngularVelocity : value;
        }

        public void AddForce(Vector3 force) => velocity += force * Time.fixedDeltaTime;
        public void AddRelativeForce(Vector3 force) => AddForce(transform.TransformDirection(force));
        /// <summary>
        /// Torque here ignores inertia, as if it were 1 on every axis; Unity divides torque by the
        /// body's inertia tensor.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque) => angularVelocity += transform.TransformDirection(torque) * Time.fixedDeltaTime;
    }

    public class ConfigurableJoint : Component
    {
        public Quaternion targetRotation = Quaternion.identity;
    }
}
