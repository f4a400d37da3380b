/*
 * Runs a networked destructible barrel. Every hit is broadcast, so all clients subtract health in
 * step. When health reaches zero, each client explodes its copy: it spawns the effect, knocks back
 * nearby bodies and launches the barrel. Only the owner deals blast damage and removes the barrel
 * a second later.
 */
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;

public class ExplosiveBarrel : MonoBehaviourPun, IDamageable
{
    public int nHealth = 20;

    public GameObject explosionPrefab;
    public float fExplosionForce = 4;
    public float fExplosionRadius = 4;
    public int nMinDamage = 25;
    public int nMaxDamage = 75;

    bool m_bIsExploded = false;

    public void TakeDamage(int nDamage)
    {
        if (m_bIsExploded)
            return;

        // Sending to All keeps nHealth equal on every client. With 20 health and 4 damage per hit,
        // the fifth hit explodes it.
        photonView.RPC("RPC_TakeDamage", RpcTarget.All, nDamage);
    }

    [PunRPC]
    public void RPC_TakeDamage(int nDamage)
    {     
        nHealth -= nDamage;
        // The flag stops a second explosion when several damage RPCs arrive after health has
        // reached zero.
        if (nHealth <= 0 && !m_bIsExploded)
        {
            Explode();
        }
    }

    void Explode()
    {
        m_bIsExploded = true;

        // The effect is parented to the barrel, so it is removed along with the barrel.
        Instantiate(explosionPrefab, transform.position, Quaternion.identity, transform);

        // All rigidbodies in radius
        Collider[] cols = Physics.OverlapSphere(transform.position, fExplosionRadius);
        List<Rigidbody> uniqueRbs = new List<Rigidbody>();

        if(cols != null)
        {
            foreach (Collider c in cols)
            {
                if (c.attachedRigidbody != null && !uniqueRbs.Contains(c.attachedRigidbody) && c.attachedRigidbody != GetComponent<Rigidbody>())
                    uniqueRbs.Add(c.attachedRigidbody);
            }
        }

        // Iterate through all unique rbs
        foreach(Rigidbody r in uniqueRbs)
        {
            IDamageable dmgable;
            if (photonView.IsMine && r.TryGetComponent(out dmgable))
                dmgable.TakeDamage(Random.Range(nMinDamage, nMaxDamage));

            r.AddExplosionForce(fExplosionForce, transform.position, fExplosionRadius, 1f, ForceMode.Impulse);
        }

        // Launches the barrel upward with a random sideways tilt. With the default force of 4, the
        // impulse is scaled by 12.
        GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-1f, 1f), 1, Random.Range(-1f, 1f)) * fExplosionForce * 3, ForceMode.Impulse);


        Invoke("DestroySelf", 1f);
    }

    void DestroySelf()
    {
        // Every client calls this, but only the owner may network-destroy the object.
        if (photonView.IsMine)
            PhotonNetwork.Destroy(gameObject);
    }
}
