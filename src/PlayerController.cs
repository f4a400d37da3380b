using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;
using UnityEngine;

public class PlayerController : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// The player this client owns; items play their sounds through it.
    /// </summary>
    public static PlayerController instance;

    public GameObject playerCam;
    [SerializeField] FixedTouchField touchField;
    [SerializeField] float fLookSpeed = 0.2f;

    Inventory m_inventory;
    AudioSource m_audioSource;
    List<AudioClip> m_lstSounds = new List<AudioClip>();

    void Awake()
    {
        m_inventory = GetComponent<Inventory>();
        m_audioSource = GetComponent<AudioSource>();
        if (photonView.IsMine)
            instance = this;
    }

    void Start()
    {
        if (photonView.IsMine)
            m_inventory.EquipItem(0);
    }

    public int RegisterSound(AudioClip clip)
    {
        m_lstSounds.Add(clip);
        return m_lstSounds.Count - 1;
    }

    public void PlaySound(int nClip)
    {
        m_audioSource.PlayOneShot(m_lstSounds[nClip]);
    }

    /// <summary>
    /// A held button uses the current item at most once per fFireRate seconds, here and on every client.
    /// </summary>
    void Update()
    {
        if (!photonView.IsMine)
            return;

        Item item = m_inventory.CurrentItem;
        item.fUseTimer += Time.deltaTime;
        if (item.fUseTimer >= item.itemInfo.fFireRate)
        {
            if (Input.GetMouseButton(0))
            {
                item.fUseTimer = 0;
                item.Use();
                photonView.RPC("RPC_Use", RpcTarget.All);
            }
            else if (Input.GetMouseButton(1))
            {
                item.fUseTimer = 0;
                item.UseRight();
                photonView.RPC("RPC_UseRight", RpcTarget.All);
            }
        }

        // Dragging turns the player sideways and tilts the camera.
        transform.Rotate(0, touchField.TouchDist.x * fLookSpeed, 0);
        playerCam.transform.Rotate(-touchField.TouchDist.y * fLookSpeed, 0, 0);
    }

    [PunRPC]
    void RPC_Use()
    {
        m_inventory.CurrentItem.UseRPC();
    }

    [PunRPC]
    void RPC_UseRight()
    {
        m_inventory.CurrentItem.UseRightRPC();
    }

    /// <summary>
    /// Another client's copy of a player follows the item index that its owner publishes.
    /// </summary>
    public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
    {
        if (!photonView.IsMine && targetPlayer == photonView.Owner && changedProps.ContainsKey("itemIndex"))
            m_inventory.EquipItem((int)changedProps["itemIndex"]);
    }
}
