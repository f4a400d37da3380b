/*
 * Base class for held items. It links the item's data asset and scene object and offers Use,
 * UseRight and their RPC counterparts as overridable hooks, each of which does nothing here.
 */
using UnityEngine;
using Photon.Pun;

public class Item : MonoBehaviourPun
{
    public ItemInfo itemInfo;

    public GameObject itemGameObject;

    [HideInInspector]
    public float fUseTimer = 0;
    public virtual void Use()
    { }

    public virtual void UseRight()
    { }

    public virtual void UseRightRPC()
    { }

    public virtual void UseRPC()
    { }
}
