/*
 * Hitscan beam weapon with no magazine. Each Use plays the fire sound and casts an unlimited-range
 * ray from the player camera. On a hit it draws a line from laserSource to the hit point for 0.1
 * seconds and damages the target.
 */
using UnityEngine;
using Photon.Pun;

public class LaserBlaster : Item
{
    public LineRenderer laserLine;
    Camera m_playerCam;
    public Transform laserSource;
    public LayerMask shootMask;
    int m_nFireSoundClip = -1;

    void Start()
    {
        m_nFireSoundClip = PlayerController.instance.RegisterSound(((GunInfo)itemInfo).fireSound);
        m_playerCam = PlayerController.instance.playerCam.GetComponent<Camera>();
        laserLine.enabled = false;
    }

    void Update()
    {
        
    }

    public override void Use()
    {        
        PlayerController.instance.PlaySound(m_nFireSoundClip);

        RaycastHit hit;
        // A miss still plays the sound but shows no beam.
        if (Physics.Raycast(m_playerCam.transform.position, m_playerCam.transform.forward, out hit, Mathf.Infinity, shootMask))
        {
            laserLine.SetPosition(0, laserSource.position);
            laserLine.SetPosition(1, hit.point);
            laserLine.enabled = true;
            // DisableLine is invoked by name, so renaming it leaves the beam visible.
            Invoke("DisableLine", 0.1f);

            Damage(hit);
        }
    }

    void Damage(RaycastHit hit)
    {
        // Only an IDamageable on the hit collider itself is damaged.
        hit.collider.GetComponent<IDamageable>()?.TakeDamage(((GunInfo)itemInfo).nDamage);
    }

    void DisableLine()
    {
        laserLine.enabled = false;
    }
}
