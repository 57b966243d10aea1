// Stand-in of Unity: box colliders (the only ones that rays and triggers meet), raycasts, trigger messages and a CharacterController on a flat floor at y = 0.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Vector3 point;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        Vector3 ToLocal(Vector3 point) => Quaternion.Inverse(transform.rotation) * (point - transform.position) - center;

        internal bool Contains(Vector3 point)
        {
            Vector3 p = ToLocal(point);
            return Mathf.Abs(p.x) <= size.x / 2f && Mathf.Abs(p.y) <= size.y / 2f && Mathf.Abs(p.z) <= size.z / 2f;
        }

        // Slab test in the box's own frame; a ray that starts inside does not hit it.
        internal bool Raycast(Ray ray, out float distance)
        {
            Vector3 o = ToLocal(ray.origin), d = Quaternion.Inverse(transform.rotation) * ray.direction;
            float[] origin = { o.x, o.y, o.z }, direction = { d.x, d.y, d.z }, half = { size.x / 2f, size.y / 2f, size.z / 2f };
            float near = float.MinValue, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(direction[i]) < 1e-6f)
                {
                    if (Mathf.Abs(origin[i]) > half[i]) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (-half[i] - origin[i]) / direction[i], t2 = (half[i] - origin[i]) / direction[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            distance = near;
            return near <= far && near >= 0f;
        }
    }

    public sealed class CharacterController : Collider
    {
        internal readonly HashSet<BoxCollider> inside = new HashSet<BoxCollider>();
        public bool isGrounded { get; private set; }

        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            // Only the floor limits the motion; Unity's Move also stops at other colliders in the
            // way and slides along them.
            Vector3 p = transform.position + motion;
            isGrounded = p.y <= 0f;
            if (isGrounded) p.y = 0f;
            transform.position = p;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            bool found = false;
            foreach (BoxCollider c in Object.FindObjectsByType<BoxCollider>(FindObjectsSortMode.None))
            {
                if (c.enabled && c.Raycast(ray, out float d) && d <= maxDistance && (!found || d < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.origin + ray.direction * d };
                    found = true;
                }
            }
            return found;
        }

        // Enter and exit messages for each controller against each active trigger.
        internal static void Step()
        {
            List<BoxCollider> triggers = Object.FindObjectsByType<BoxCollider>(FindObjectsSortMode.None).Where(c => c.isTrigger && c.enabled).ToList();
            foreach (CharacterController controller in Object.FindObjectsByType<CharacterController>(FindObjectsSortMode.None))
            {
                controller.inside.RemoveWhere(t => !triggers.Contains(t));
                if (!controller.enabled) continue;
                foreach (BoxCollider trigger in triggers)
                {
                    // Only the controller's position point is tested, not its capsule, and
                    // OnTriggerStay is never sent; Unity uses the capsule's volume and sends
                    // OnTriggerStay on each physics step while the controller is inside.
                    bool now = trigger.Contains(controller.transform.position);
                    if (now == controller.inside.Contains(trigger)) continue;
                    string message = now ? "OnTriggerEnter" : "OnTriggerExit";
                    if (now) controller.inside.Add(trigger); else controller.inside.Remove(trigger);
                    foreach (MonoBehaviour mb in trigger.gameObject.components.OfType<MonoBehaviour>().ToList()) mb.Send(message, controller);
                    foreach (MonoBehaviour mb in controller.gameObject.components.OfType<MonoBehaviour>().ToList()) mb.Send(message, trigger);
                }
            }
        }
    }
}
