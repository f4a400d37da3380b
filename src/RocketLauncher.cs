/*
 * Projectile launcher with a magazine. Start fills it and registers the sound, and Use only plays
 * the sound. UseRPC spends a round and spawns a rocket at the spawn point's position and rotation.
 */
using UnityEngine;
using Photon.Pun;

public class RocketLauncher : Gun
{
    public GameObject rocketPrefab;
    public Transform rocketSpawnpoint;
    int m_nFireSoundClip = -1;

    void Start()
    {
        m_nBullets = ((GunInfo)itemInfo).nMagSize;

        m_nFireSoundClip = PlayerController.instance.RegisterSound(((GunInfo)itemInfo).fireSound);
    }

    public override void Use()
    {
        PlayerController.instance.PlaySound(m_nFireSoundClip);
    }

    public override void UseRPC()
    {
        // An empty magazine schedules Reload by name after fReloadTime, and that call launches
        // nothing.
        if (m_nBullets == 0 && !m_bReloading)
        {
            m_bReloading = true;
            Invoke("Reload", ((GunInfo)itemInfo).fReloadTime);
            return;
        }

        // Calls during the reload are ignored until Reload refills the magazine.
        if (m_bReloading)
            return;

        --m_nBullets;

        Instantiate(rocketPrefab, rocketSpawnpoint.position, rocketSpawnpoint.rotation);
    }

    public override void Reload()
    {
        m_bReloading = false;
        m_nBullets = ((GunInfo)itemInfo).nMagSize;
    }
}
