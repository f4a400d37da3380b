using Photon.Realtime;
using TMPro;
using UnityEngine;

public class RoomListItem : MonoBehaviour
{
    [SerializeField] TMP_Text text;

    RoomInfo m_info;

    public void Setup(RoomInfo info)
    {
        m_info = info;
        text.text = info.Name;
    }

    /// <summary>
    /// The entry's button joins the room it shows.
    /// </summary>
    public void OnClick()
    {
        Launcher.Instance.JoinRoom(m_info);
    }
}
