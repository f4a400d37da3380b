// Plain stand-in for Photon PUN and its server, which no registry here serves: one local client, rooms held in
// this process, callbacks queued and delivered from the next frame, RPCs run at once on this client.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class Hashtable : System.Collections.Hashtable { }
}

namespace Photon.Realtime
{
    public class Player
    {
        public string NickName;
        public Hashtable CustomProperties = new Hashtable();

        public Player(string sNickName) => NickName = sNickName;

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            foreach (System.Collections.DictionaryEntry e in propertiesToSet)
                CustomProperties[e.Key] = e.Value;
            return Pun.PhotonNetwork.Queue(c => c.OnPlayerPropertiesUpdate(this, propertiesToSet));
        }
    }

    public class RoomInfo
    {
        public string Name;
        public bool RemovedFromList;
        public RoomInfo(string sName) => Name = sName;
    }

    public class Room : RoomInfo
    {
        internal List<Player> m_lstPlayers = new List<Player>();
        public Room(string sName) : base(sName) { }
    }
}

namespace Photon.Pun
{
    public class PunRPC : Attribute { }
    public enum RpcTarget { All }

    public class PhotonView : MonoBehaviour
    {
        /// <summary>
        /// Every view here is owned by the local player, so IsMine is true on all of them; in PUN
        /// ownership follows who created the object.
        /// </summary>
        public Player Owner = PhotonNetwork.LocalPlayer;
        public bool IsMine => Owner == PhotonNetwork.LocalPlayer;

        /// <summary>With no other client, the [PunRPC] method runs at once here.</summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            foreach (MonoBehaviour b in gameObject.m_lstComponents.OfType<MonoBehaviour>().ToList())
                if (b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is MethodInfo m && m.GetCustomAttribute<PunRPC>() != null)
                    m.Invoke(b, parameters);
        }
    }

    public class MonoBehaviourPun : MonoBehaviour { public PhotonView photonView => GetComponentInParent<PhotonView>(); }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnEnable() => PhotonNetwork.s_lstTargets.Add(this);
        public virtual void OnDisable() => PhotonNetwork.s_lstTargets.Remove(this);
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
    }

    public static class PhotonNetwork
    {
        public static Player LocalPlayer = new Player("");
        public static bool AutomaticallySyncScene;
        public static Room CurrentRoom;
        public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }
        public static bool IsMasterClient => CurrentRoom?.m_lstPlayers[0] == LocalPlayer;
        /// <summary>
        /// With no current room this throws, where PUN returns an empty array.
        /// </summary>
        public static Player[] PlayerList => CurrentRoom.m_lstPlayers.ToArray();

        internal static List<MonoBehaviourPunCallbacks> s_lstTargets = new List<MonoBehaviourPunCallbacks>();
        /// <summary>Rooms stay listed when left empty: no other client sees them go.</summary>
        static List<Room> s_lstRooms = new List<Room>();
        static GameObject s_dispatcher;

        /// <summary>Callbacks reach every target in order, next frame, through a hidden object kept across loads.</summary>
        internal static bool Queue(Action<MonoBehaviourPunCallbacks> callback, Action arrive = null)
        {
            if (s_dispatcher == null)
            {
                s_dispatcher = new GameObject("PhotonDispatcher");
                UnityEngine.Object.DontDestroyOnLoad(s_dispatcher);
            }
            Engine.Later(s_dispatcher, 0.01f, () =>
            {
                arrive?.Invoke();
                foreach (MonoBehaviourPunCallbacks target in s_lstTargets.ToList())
                    if (s_lstTargets.Contains(target))
                        callback(target);
            });
            return true;
        }

        public static bool ConnectUsingSettings() => Queue(c => c.OnConnectedToMaster());

        public static bool JoinLobby()
        {
            List<RoomInfo> lstRooms = new List<RoomInfo>(s_lstRooms);
            return Queue(c => c.OnJoinedLobby()) && Queue(c => c.OnRoomListUpdate(lstRooms));
        }

        public static bool CreateRoom(string roomName)
        {
            if (s_lstRooms.Any(r => r.Name == roomName))
                return Queue(c => c.OnCreateRoomFailed(32766, "A room named '" + roomName + "' already exists."));
            s_lstRooms.Add(new Room(roomName));
            // Unlike PUN, no OnCreatedRoom is sent; the creator only gets OnJoinedRoom.
            return JoinRoom(roomName);
        }

        /// <summary>The client is in the room once OnJoinedRoom comes.</summary>
        public static bool JoinRoom(string roomName) => Queue(c => c.OnJoinedRoom(), () => (CurrentRoom = s_lstRooms.First(r => r.Name == roomName)).m_lstPlayers.Add(LocalPlayer));

        public static bool LeaveRoom()
        {
            CurrentRoom.m_lstPlayers.Remove(LocalPlayer);
            CurrentRoom = null;
            return Queue(c => c.OnLeftRoom()) && Queue(c => c.OnConnectedToMaster());
        }

        /// <summary>
        /// Loads at once inside this call and never reads AutomaticallySyncScene, whereas PUN loads
        /// asynchronously and syncs other clients.
        /// </summary>
        public static void LoadLevel(int levelNumber) => UnityEngine.SceneManagement.SceneManager.LoadScene(levelNumber);
        /// <summary>
        /// Destroys only here; PUN removes the networked object on every client.
        /// </summary>
        public static void Destroy(GameObject targetGo) => UnityEngine.Object.Destroy(targetGo);
    }
}
