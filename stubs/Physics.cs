// Plain stand-in for the engine's physics, which no registry here serves: axis-aligned box colliders, rays,
// sphere casts, overlaps, rigidbodies that fall and move until they hit something, and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum ForceMode { Impulse }
public struct RaycastHit { public Vector3 point; public float distance; public Collider collider; }
public class Collision { public Collider collider; }
public class Collider : Component { public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(); }

/// <summary>Axis-aligned: rotation is not applied.</summary>
public class BoxCollider : Collider
{
    public Vector3 center, size = new Vector3(1, 1, 1);
    internal Vector3 min => transform.position + center - size / 2;
    internal Vector3 max => transform.position + center + size / 2;
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public float mass = 1;
    public bool useGravity = true, isKinematic;
    internal List<BoxCollider> m_lstContacts = new List<BoxCollider>();

    public void AddForce(Vector3 force, ForceMode mode) => velocity += force / mass;

    public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
    {
        float fDistance = Vector3.Distance(transform.position, explosionPosition);
        if (fDistance <= explosionRadius)
            AddForce((transform.position - explosionPosition + Vector3.up * upwardsModifier).normalized * explosionForce * (1 - fDistance / explosionRadius), mode);
    }
}

public static class Physics
{
    public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    const float EPSILON = 1e-3f;

    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
    {
        hitInfo = default;
        foreach (BoxCollider c in Engine.Live<BoxCollider>())
            if ((layerMask & 1 << c.gameObject.layer) != 0 && Enter(origin, direction, c.min, c.max, out float fIn, out _) && fIn >= 0 && fIn <= maxDistance)
                hitInfo = Hit(c, origin, direction, maxDistance = fIn);
        return hitInfo.collider != null;
    }

    /// <summary>
    /// Boxes grown by the radius keep square corners, so a sweep passing near a box corner counts
    /// as a hit where a real sphere would miss.
    /// </summary>
    public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = -1)
    {
        Vector3 vecRadius = new Vector3(radius, radius, radius);
        List<RaycastHit> lstHits = new List<RaycastHit>();
        foreach (BoxCollider c in Engine.Live<BoxCollider>())
            if ((layerMask & 1 << c.gameObject.layer) != 0 && Enter(origin, direction, c.min - vecRadius, c.max + vecRadius, out float fIn, out _) && fIn <= maxDistance)
                lstHits.Add(Hit(c, origin, direction, Math.Max(fIn, 0)));
        return lstHits.ToArray();
    }

    /// <summary>
    /// Only box colliders are tested, and there is no layer mask argument as the engine offers.
    /// </summary>
    public static Collider[] OverlapSphere(Vector3 position, float radius) => Engine.Live<BoxCollider>().Where(c => Vector3.Distance(position, new Vector3(
        Math.Clamp(position.x, c.min.x, c.max.x), Math.Clamp(position.y, c.min.y, c.max.y), Math.Clamp(position.z, c.min.z, c.max.z))) <= radius).ToArray<Collider>();

    static RaycastHit Hit(Collider c, Vector3 origin, Vector3 direction, float fDistance) =>
        new RaycastHit { point = origin + direction.normalized * fDistance, distance = fDistance, collider = c };

    static bool Enter(Vector3 origin, Vector3 direction, Vector3 min, Vector3 max, out float fIn, out float fOut)
    {
        Vector3 d = direction.normalized;
        (fIn, fOut) = (float.NegativeInfinity, float.PositiveInfinity);
        for (int i = 0; i < 3; i++)
            if (Math.Abs(d[i]) < 1e-6f)
            {
                if (origin[i] < min[i] || origin[i] > max[i])
                    return false;
            }
            else
            {
                float t1 = (min[i] - origin[i]) / d[i], t2 = (max[i] - origin[i]) / d[i];
                (fIn, fOut) = (Math.Max(fIn, Math.Min(t1, t2)), Math.Min(fOut, Math.Max(t1, t2)));
            }
        return fOut >= Math.Max(fIn, 0);
    }

    /// <summary>Each body stops at its first hit on its way; a new contact sends OnCollisionEnter.</summary>
    internal static void Step()
    {
        // Each body moves once per frame, and no OnCollisionStay or OnCollisionExit is ever sent.
        foreach (Rigidbody rb in Engine.Live<Rigidbody>().Where(rb => !rb.isKinematic))
        {
            BoxCollider own = rb.GetComponent<BoxCollider>(), hit = null;
            rb.m_lstContacts.RemoveAll(c => c == null || Enumerable.Range(0, 3).Any(i => own.min[i] > c.max[i] + EPSILON || c.min[i] > own.max[i] + EPSILON));
            if (rb.useGravity)
                rb.velocity += gravity * Time.fixedDeltaTime;
            Vector3 vecMove = rb.velocity * Time.fixedDeltaTime;
            float fFree = vecMove.magnitude;
            if (own != null && fFree > 0)
                foreach (BoxCollider c in Engine.Live<BoxCollider>().Where(c => c.attachedRigidbody != rb))
                    if (Enter(own.min + own.size / 2, vecMove, c.min - own.size / 2, c.max + own.size / 2, out float fIn, out float fOut) && fIn >= -EPSILON && fIn < fFree && fOut > EPSILON)
                        (fFree, hit) = (Math.Max(fIn, 0), c);
            rb.transform.position += vecMove.normalized * fFree;
            if (hit == null)
                continue;
            // A hit stops the body dead, with no bounce, slide or spin, unlike the engine's
            // solver.
            rb.velocity = default;
            if (rb.m_lstContacts.Contains(hit))
                continue;
            rb.m_lstContacts.Add(hit);
            foreach ((GameObject g, Collider other) in new[] { (rb.gameObject, (Collider)hit), (hit.gameObject, own) })
                g.m_lstComponents.OfType<MonoBehaviour>().ToList().ForEach(b => b.Call("OnCollisionEnter", new Collision { collider = other }));
        }
    }
}
