using UnityEngine;

public class StarBullet : MonoBehaviour
{
    public float fSpeed = 1;
    public float fRadius = 0.3f;
    public int nDamage = 5;
    public LayerMask touchMask;

    void FixedUpdate()
    {
        // SphereCastAll returns an empty array rather than null, so the bullet is destroyed after
        // its first physics step whether or not it hit anything.
        RaycastHit[] hit = Physics.SphereCastAll(transform.position, fRadius, transform.forward);
        if (hit != null)
        {
            foreach (RaycastHit r in hit)
            {
                IDamageable dmgable;
                if (r.collider.TryGetComponent(out dmgable))
                    dmgable.TakeDamage(nDamage);
            }
            Destroy(gameObject);
        }
        // This movement is per second, using deltaTime, which inside FixedUpdate equals the fixed
        // step.
        transform.position += transform.forward * fSpeed * Time.deltaTime;
    }
}
