/*
 * Moves a projectile in fixed steps of fSpeed units per physics tick after a delay of fWaitTime.
 * It damages everything swept along its path and turns into a star object when it is about to
 * touch a surface.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BouncyBullet : MonoBehaviour
{
    public GameObject starPrefab;
    Vector3 m_vecHitPos;
    bool m_bStarted = false;
    public float fSpeed = 10;
    public float fLifetime = 2;
    public float fWaitTime = 2;
    public int nDamage = 4;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(fWaitTime);

        m_bStarted = true;
    }

    void FixedUpdate()
    {
        if (!m_bStarted)
            return;

        // The sweep covers the whole step ahead, so anything damageable within fSpeed units takes
        // nDamage on every tick it stays in the path.
        RaycastHit[] hits = Physics.SphereCastAll(transform.position, 0.1f, transform.forward, fSpeed);
        if (hits != null)
        {
            foreach (RaycastHit r in hits)
            {
                IDamageable dmgable;
                if (r.collider.TryGetComponent(out dmgable))
                    dmgable.TakeDamage(nDamage);
            }
        }

        RaycastHit hitInfo;
        m_vecHitPos = transform.position + transform.forward * fSpeed;
        if (Physics.Raycast(transform.position, transform.forward, out hitInfo))
        {
            // The target stops 0.1 units short of the surface. With fSpeed 10 and a wall 4 units
            // ahead, the bullet moves 3.9. On the next tick the ray distance is 0.1, which is at
            // most 0.2, so the star spawns.
            m_vecHitPos = hitInfo.point - (hitInfo.point - transform.position).normalized * 0.1f;
            if (hitInfo.distance <= 0.2f)
            {
                // Destroy & Spawn particles
                Destroy(gameObject);
                // Destroy only takes effect at the end of the frame, so the star still spawns at
                // this position.
                Instantiate(starPrefab, transform.position, transform.rotation);
            }
        }

        // MoveTowards caps the move at fSpeed and never overshoots the shortened target, so the
        // bullet cannot pass into the wall.
        transform.position = Vector3.MoveTowards(transform.position, m_vecHitPos, fSpeed);
    }
}
