/*
 * Base class for items with a magazine: a round count, a reload flag and an empty Reload hook.
 */
using UnityEngine;
using Photon.Pun;

public class Gun : Item
{
    [HideInInspector]
    public int m_nBullets;
    [HideInInspector]
    public bool m_bReloading = false;

    public virtual void Reload()
    { }
}
