/*
 * Displays a player's nickname in its text once Setup gets the player.
 */
using Photon.Realtime;
using TMPro;
using UnityEngine;

public class PlayerListItem : MonoBehaviour
{
    [SerializeField] TMP_Text text;

    public void Setup(Player player)
    {
        text.text = player.NickName;
    }
}
