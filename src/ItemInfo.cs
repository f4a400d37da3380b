/*
 * Asset with an item's display name, icon and fire rate. The name field hides Object.name.
 */
using UnityEngine;

public class ItemInfo : ScriptableObject
{
    public new string name;

    public Sprite image;

    public float fFireRate;
}
