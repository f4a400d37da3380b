/*
 * Runs a rigidbody rocket. Each physics step sets its velocity along its local up axis. On its
 * first collision it spawns an effect and hits each unique rigidbody in range once with random
 * damage and an impulse, then destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class Rocket : MonoBehaviour
{
    public GameObject explosionPrefab;
    public float fSpeed = 10;
    public float fExplosionForce = 4;
    public float fExplosionRadius = 4;
    public int nMinDamage = 25;
    public int nMaxDamage = 75;
    Rigidbody m_rb;

    void Start()
    {
        m_rb = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        // The rocket flies at fSpeed along its local up axis.
        m_rb.velocity = transform.rotation * Vector3.up * fSpeed;
    }

    void OnCollisionEnter(Collision collision)
    {
        Instantiate(explosionPrefab, transform.position, Quaternion.identity);

        // All rigidbodies in radius
        Collider[] cols = Physics.OverlapSphere(transform.position, fExplosionRadius);
        // Bodies with several colliders are counted once, and the rocket's own body is left out.
        List<Rigidbody> uniqueRbs = new List<Rigidbody>();

        if (cols != null)
        {
            foreach (Collider c in cols)
            {
                if (c.attachedRigidbody != null && !uniqueRbs.Contains(c.attachedRigidbody) && c.attachedRigidbody != GetComponent<Rigidbody>())
                    uniqueRbs.Add(c.attachedRigidbody);
            }
        }

        // Iterate through all unique rbs
        foreach (Rigidbody r in uniqueRbs)
        {
            IDamageable dmgable;
            // There is no ownership check here, so damage is dealt by whichever client's copy
            // collides.
            if (r.TryGetComponent(out dmgable))
                dmgable.TakeDamage(Random.Range(nMinDamage, nMaxDamage));

            r.AddExplosionForce(fExplosionForce, transform.position, fExplosionRadius, 1f, ForceMode.Impulse);
        }

        GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-1, 1), 1, Random.Range(-1, 1)) * fExplosionForce * 3, ForceMode.Impulse);


        // The effect is not parented, so it remains after the rocket is destroyed.
        Destroy(gameObject);
    }
}
