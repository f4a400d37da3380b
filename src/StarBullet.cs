/*
 * Moves a small projectile forward each physics step. It sweeps a sphere of fRadius over the
 * distance of the coming move. If anything on touchMask is touched, every damageable hit takes
 * nDamage and the projectile is removed.
 */
using UnityEngine;

public class StarBullet : MonoBehaviour
{
    public float fSpeed = 1;
    public float fRadius = 0.3f;
    public int nDamage = 5;
    public LayerMask touchMask;

    void FixedUpdate()
    {
        // In FixedUpdate, deltaTime is the fixed step, so with fSpeed 1 and a 0.02 step the sweep
        // covers 0.02 units.
        RaycastHit[] hits = Physics.SphereCastAll(transform.position, fRadius, transform.forward, fSpeed * Time.deltaTime, touchMask);
        if (hits.Length > 0)
        {
            foreach (RaycastHit r in hits)
            {
                IDamageable dmgable;
                if (r.collider.TryGetComponent(out dmgable))
                    dmgable.TakeDamage(nDamage);
            }
            // Destroy takes effect at frame end, so the position update below still runs once.
            Destroy(gameObject);
        }
        transform.position += transform.forward * fSpeed * Time.deltaTime;
    }
}
