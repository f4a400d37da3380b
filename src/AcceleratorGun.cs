/*
 * Holds at most one bullet at a time: UseRPC spawns it as a child of bulletHole so it moves with
 * the gun, and UseRightRPC detaches it into the world.
 */
using UnityEngine;
using Photon.Pun;

public class AcceleratorGun : Gun
{
    // Use components
    public GameObject bulletPrefab;
    public Transform bulletHole;
    GameObject m_bullet;


    void Start()
    {
    }

    void Update()
    {
    }

    public override void UseRPC()
    {
        // The reference is kept after release, so no new bullet spawns until the released one is
        // destroyed, because Unity compares destroyed objects equal to null.
        if (m_bullet != null)
            return;

        m_bullet = Instantiate(bulletPrefab, bulletHole);

    }
    public override void UseRightRPC()
    {
        if (m_bullet == null)
            return;
        m_bullet.transform.SetParent(null);
    }
}
