/*
 * Waits fWaitTime seconds after spawning. It then releases nBullets projectiles in uniformly
 * random directions, spawns a particle effect and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Star : MonoBehaviour
{
    public GameObject bulletPrefab;
    public float fWaitTime = 1;
    public int nBullets = 3;
    public GameObject explosionPrefab;
    bool m_bStarted = false;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(fWaitTime);

        m_bStarted = true;

        for (int i = 0; i < nBullets; i++)
            Instantiate(bulletPrefab, transform.position, Random.rotationUniform);

        // Particles
        Instantiate(explosionPrefab, transform.position, Quaternion.identity);

        Destroy(gameObject);
    }
}
