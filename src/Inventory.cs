/*
 * Tracks the player's items and which one is equipped. EquipItem activates the chosen item's
 * object, hides the previous one and moves the highlight. On the owning client it also publishes
 * the index as the "itemIndex" player property. Update keeps the ammo slider in sync when the
 * current item is a Gun.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using ExitGames.Client.Photon;
using UnityEngine.UI;

public class Inventory : MonoBehaviourPun
{
    // Items
    public List<Item> lstItems = new List<Item>();
    int m_nCurrentItem = 0;
    int m_nPreviousItem = -1;

    // Inventory
    public RectTransform highlight;
    public Image[] arrInventoryImages;

    // Ammo
    public Slider ammoSlider;

    public Item CurrentItem
    {
        // Before any item is equipped, this returns the item at index 0.
        get { return lstItems[m_nCurrentItem]; }
    }

    public void EquipItem(int i)
    {
        // After the first equip, m_nPreviousItem equals the current index, so re-equipping the
        // same item does nothing. Out-of-range indices are ignored.
        if (i != m_nPreviousItem && i >= 0 && i < lstItems.Count)
        {
            m_nCurrentItem = i;

            lstItems[m_nCurrentItem].itemGameObject.SetActive(true);
            // On the first equip m_nPreviousItem is -1, so there is nothing to hide. Equipping 2
            // after 0 shows item 2 and hides item 0.
            if (m_nPreviousItem != -1)
                lstItems[m_nPreviousItem].itemGameObject.SetActive(false);

            m_nPreviousItem = m_nCurrentItem;
            highlight.position = arrInventoryImages[m_nCurrentItem].transform.position;

            if (photonView.IsMine)
            {
                Hashtable hash = new Hashtable();
                hash.Add("itemIndex", m_nCurrentItem);

                PhotonNetwork.LocalPlayer.SetCustomProperties(hash);
            }
        }
    }


    void Start()
    {
        for (int i = 0; i < lstItems.Count; i++)
        {
            Item item = lstItems[i];
            if (item == null)
                continue;

            // Icons are matched by list index, so arrInventoryImages needs at least as many slots
            // as lstItems. Null entries keep their existing sprite.
            arrInventoryImages[i].sprite = item.itemInfo.image;
        }
    }

    void Update()
    {
        if(CurrentItem is Gun)
        {
            // This cast requires every Gun's itemInfo to be a GunInfo.
            ammoSlider.maxValue = ((GunInfo)CurrentItem.itemInfo).nMagSize;
            ammoSlider.value = (CurrentItem as Gun).m_nBullets;
        }
    }
}
