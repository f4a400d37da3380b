/*
 * Runs a sticky explosive charge on the network. The charge freezes in place and copies the
 * surface's material on its first collision. Detonate then broadcasts an RPC so every client
 * spawns the effect and applies knockback. Only the owning client deals damage and
 * network-destroys the charge, so each target is damaged once.
 */
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;

public class C4 : MonoBehaviourPun
{
    Rigidbody m_rb;
    bool m_bIsStuck = false;
    public MeshRenderer[] hideOnStuck;

    public GameObject explosionPrefab;
    public float fExplosionForce = 4;
    public float fExplosionRadius = 4;
    public int nDamage = 420;

    void Start()
    {
        m_rb = GetComponent<Rigidbody>();
    }

    public void Detonate()
    {
        // Every client runs the detonation and its forces; the owner alone sends damage and
        // removes the charge.
        photonView.RPC("RPC_Detonate", RpcTarget.All);
    }

    [PunRPC]
    public void RPC_Detonate()
    {
        Instantiate(explosionPrefab, transform.position, Quaternion.identity);

        // All rigidbodies in radius
        Collider[] cols = Physics.OverlapSphere(transform.position, fExplosionRadius);
        // A body with several colliders is listed once, so it gets one hit and one impulse. The
        // charge's own rigidbody is left out.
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
            // The IsMine check prevents each client from dealing damage, which would multiply the
            // damage by the player count.
            if (photonView.IsMine && r.TryGetComponent(out dmgable))
                dmgable.TakeDamage(nDamage);

            // Knockback runs on every client, so each one moves its local copies of the bodies.
            r.AddExplosionForce(fExplosionForce, transform.position, fExplosionRadius, 1f, ForceMode.Impulse);
        }

        if (photonView.IsMine)
            PhotonNetwork.Destroy(gameObject);
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only the first collision counts. Being kinematic afterwards keeps the charge fixed where
        // it hit.
        if (m_bIsStuck)
            return;

        m_bIsStuck = true;
        m_rb.isKinematic = true;
        foreach(MeshRenderer m in hideOnStuck)
        {
            MeshRenderer other;
            // If the hit collider has no MeshRenderer, the materials are left unchanged.
            if (collision.collider.TryGetComponent<MeshRenderer>(out other))
                m.material = other.material;
        }
    }
}
