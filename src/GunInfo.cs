/*
 * Asset that holds per-gun settings: damage, magazine size, reload seconds and the fire and empty
 * sounds.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Gun", menuName = "Gaym/New Gun")]
public class GunInfo : ItemInfo
{
   public int nDamage;
   public int nMagSize;
   public float fReloadTime;
   public AudioClip fireSound;
   public AudioClip magEmptySound;
}
