/*
 * Hitscan gun with a magazine. Start fills the magazine, registers the fire sound and caches the
 * player camera. Use fires a ray from the camera, and an empty magazine triggers a timed reload.
 */
using UnityEngine;
using Photon.Pun;

public class Heavy : Gun
{
    Camera m_playerCam;
    public LayerMask shootMask;
    int m_nFireSoundClip = -1;

    void Start()
    {
        m_nBullets = ((GunInfo)itemInfo).nMagSize;

        m_nFireSoundClip = PlayerController.instance.RegisterSound(((GunInfo)itemInfo).fireSound);
        m_playerCam = PlayerController.instance.playerCam.GetComponent<Camera>();
    }

    public override void Reload()
    {
        m_bReloading = false;
        m_nBullets = ((GunInfo)itemInfo).nMagSize;
    }

    public override void Use()
    {
        // A press on an empty magazine only schedules the reload and fires nothing. Presses during
        // the reload are ignored.
        if (m_nBullets == 0 && !m_bReloading)
        {
            m_bReloading = true;
            // Invoke looks up Reload by name, so renaming the method breaks reloading.
            Invoke("Reload", ((GunInfo)itemInfo).fReloadTime);
            return;
        }

        if (m_bReloading)
            return;

        --m_nBullets;

        // Sound
        PlayerController.instance.PlaySound(m_nFireSoundClip);

        RaycastHit hit;
        // The range is 80 units and only shootMask layers count. Damage applies only when the
        // IDamageable is on the hit collider itself.
        if (Physics.Raycast(m_playerCam.transform.position, m_playerCam.transform.forward, out hit, 80, shootMask))
            hit.collider.GetComponent<IDamageable>()?.TakeDamage(((GunInfo)itemInfo).nDamage);
    }
}
