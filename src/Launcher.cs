/*
 * Drives the Photon lobby menu. Start connects, and the master-server callback joins the lobby and
 * turns on scene syncing. Button handlers create, join or leave rooms and show the loading menu.
 * Photon callbacks then switch menus by name through MenuManager and rebuild the room and player
 * lists.
 */
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;

public class Launcher : MonoBehaviourPunCallbacks
{
    public static Launcher Instance;

    [SerializeField] TMP_InputField usernameField;
    [SerializeField] TMP_InputField roomNameField;
    [SerializeField] TMP_Text errorText;
    [SerializeField] TMP_Text roomNameText;

    [SerializeField] Transform roomListContent;
    [SerializeField] GameObject roomListItemPrefab;

    [SerializeField] Transform playerListContent;
    [SerializeField] GameObject playerListItemPrefab;
    [SerializeField] GameObject startGameButton;

    void Awake()
    {
        // The last Launcher to wake becomes the static instance.
        Instance = this;
    }

    void Start()
    {
        PhotonNetwork.ConnectUsingSettings();

        // Restores the saved nickname, or an empty one if none was saved, so the player keeps it
        // across sessions.
        usernameField.text = PlayerPrefs.GetString("PlayerName", "");
        PhotonNetwork.NickName = usernameField.text;
        MenuManager.Instance.OpenMenu("main_menu");
    }

    public override void OnConnectedToMaster()
    {
        PhotonNetwork.JoinLobby();
        // With syncing on, clients in the room follow the scene the master client loads.
        PhotonNetwork.AutomaticallySyncScene = true;
    }

    public override void OnJoinedLobby()
    {
    }

    public void CreateRoom()
    {
        // Blank or whitespace-only room names are ignored.
        if (string.IsNullOrWhiteSpace(roomNameField.text)) 
            return;
        PhotonNetwork.CreateRoom(roomNameField.text);
        // The loading menu stays until OnJoinedRoom or OnCreateRoomFailed switches away from it.
        MenuManager.Instance.OpenMenu("loading_menu");
    }

    public void SetUsername(string sUsername)
    {
        // The name is saved to PlayerPrefs so Start can restore it next time.
        PlayerPrefs.SetString("PlayerName", sUsername);
        PhotonNetwork.NickName = sUsername;
    }

    public void StartGame()
    {
        // Loads build scene 1. Syncing makes the other clients follow when the master client calls
        // this, and the start button is shown only to the master.
        PhotonNetwork.LoadLevel(1);
    }

    public void LeaveRoom()
    {
        PhotonNetwork.LeaveRoom();
        // OnLeftRoom returns to the main menu once the leave completes.
        MenuManager.Instance.OpenMenu("loading_menu");
    }

    public override void OnLeftRoom()
    {
        MenuManager.Instance.OpenMenu("main_menu");
    }

    public void JoinRoom(RoomInfo info)
    {


        PhotonNetwork.JoinRoom(info.Name);
        MenuManager.Instance.OpenMenu("loading_menu");
    }

    public override void OnMasterClientSwitched(Player newMasterClient)
    {
        // The start button follows whoever becomes master client.
        startGameButton.SetActive(PhotonNetwork.IsMasterClient);
    }

    public override void OnJoinedRoom()
    {
        roomNameText.text = PhotonNetwork.CurrentRoom.Name;
        startGameButton.SetActive(PhotonNetwork.IsMasterClient);

        MenuManager.Instance.OpenMenu("room_menu");

        // Old entries are cleared first so rejoining does not duplicate names. The rebuilt list
        // then includes the local player.
        foreach (Transform child in playerListContent)
        {
            Destroy(child.gameObject);
        }

        foreach (Player player in PhotonNetwork.PlayerList)
        {
            PlayerListItem item = Instantiate(playerListItemPrefab, playerListContent).GetComponent<PlayerListItem>();
            item.Setup(player);
        }
    }

    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        errorText.text = "Failed to Create Room: " + message;
        MenuManager.Instance.OpenMenu("error_menu");
    }

    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        // Every entry is recreated from the list passed in. Rooms flagged RemovedFromList get no
        // entry.
        foreach (Transform trans in roomListContent)
        {
            Destroy(trans.gameObject);
        }

        foreach (RoomInfo info in roomList)
        {
            if (info.RemovedFromList)
                continue;
            Instantiate(roomListItemPrefab, roomListContent).GetComponent<RoomListItem>().Setup(info);
        }
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        // Players who join later are appended one at a time to the list built in OnJoinedRoom.
        Instantiate(playerListItemPrefab, playerListContent).GetComponent<PlayerListItem>().Setup(newPlayer);
    }
}
