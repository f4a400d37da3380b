/*
 * Spread gun with a magazine. Use only plays the sound, while UseRPC spends one round and spawns
 * nBullets projectiles. Each projectile is turned by random integer angles from -30 to 29 degrees
 * on two axes. Here m_nBullets is the magazine count, and nBullets is the number of projectiles
 * per shot, 20 by default.
 */
using UnityEngine;
using Photon.Pun;

public class ReflectorGun : Gun
{
    Camera m_playerCam;
    public int nBullets = 20;
    int m_nFireSoundClip = -1;
    public Transform bulletHole;
    public GameObject bulletPrefab;

    void Start()
    {
        m_nBullets = ((GunInfo)itemInfo).nMagSize;

        m_nFireSoundClip = PlayerController.instance.RegisterSound(((GunInfo)itemInfo).fireSound);
        m_playerCam = PlayerController.instance.playerCam.GetComponent<Camera>();
    }

    void Update()
    {
        
    }

    public override void Use()
    {        
        PlayerController.instance.PlaySound(m_nFireSoundClip);
    }

    public override void Reload()
    {
        m_bReloading = false;
        m_nBullets = ((GunInfo)itemInfo).nMagSize;
    }

    public override void UseRPC()
    {
        // An empty magazine schedules Reload after fReloadTime and fires nothing on that call.
        // Calls during the reload are ignored.
        if (m_nBullets == 0 && !m_bReloading)
        {
            m_bReloading = true;
            Invoke("Reload", ((GunInfo)itemInfo).fReloadTime);
            return;
        }

        if (m_bReloading)
            return;

        --m_nBullets;

        // One round produces nBullets projectiles, so a 5-round magazine spawns 100 with the
        // defaults.
        for(int i = 0; i < nBullets; i++)
        {
            GameObject bullet = Instantiate(bulletPrefab, bulletHole.position, bulletHole.rotation);
            bullet.transform.Rotate(Random.Range(-30, 30), Random.Range(-30, 30), 0);
        }
    }
}
