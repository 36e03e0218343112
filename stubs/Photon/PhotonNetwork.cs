// Stand-in of Photon (PUN classic) and of its game server for this project. PhotonNetwork is the
// client's API; PhotonServer is the in-process server with the calls that only tests make.
using System.Collections.Generic;
using UnityEngine;

public static class PhotonNetwork
{
    public static bool connected
    {
        get { return PhotonServer.connected; }
    }

    public static Room room
    {
        get { return PhotonServer.room; }
    }

    public static PhotonPlayer player
    {
        get { return PhotonServer.local; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return room == null ? new PhotonPlayer[0] : room.players.ToArray(); }
    }

    public static PhotonPlayer[] otherPlayers
    {
        get { return room == null ? new PhotonPlayer[0] : room.players.FindAll(p => !p.isLocal).ToArray(); }
    }

    public static PhotonPlayer masterClient
    {
        get { return room == null ? null : room.masterClient; }
    }

    public static bool isMasterClient
    {
        get { return player.isMasterClient; }
    }

    public static bool isNonMasterClientInRoom
    {
        get { return room != null && !player.isMasterClient; }
    }

    // Server time in seconds, the same on every client.
    public static double time
    {
        get { return Time.time; }
    }

    // Answered a moment later with OnConnectedToMaster.
    public static bool ConnectUsingSettings(string gameVersion)
    {
        PhotonServer.Queue(null, false);
        return true;
    }

    // Answered a moment later with OnJoinedRoom (or OnPhotonJoinRoomFailed when the room does not
    // exist and is not to be created).
    public static bool JoinRoom(string roomName, bool createIfNotExists)
    {
        if (!connected || room != null)
        {
            Debug.LogError("JoinRoom: not connected, or already in a room");
            return false;
        }
        PhotonServer.Queue(roomName, createIfNotExists);
        return true;
    }

    public static void Disconnect()
    {
        PhotonServer.Leave(player);
        PhotonServer.connected = false;
        PhotonServer.local = new PhotonPlayer(true, -1, player.name);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        if (room == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate: not in a room");
            return null;
        }
        return PhotonServer.Instantiate(player, prefabName, position, rotation);
    }

    // Only the owner, or the master client, may remove an object over the network.
    public static void Destroy(GameObject targetGo)
    {
        PhotonView view = targetGo.GetComponent<PhotonView>();
        if (view == null || !(view.isMine || isMasterClient))
        {
            Debug.LogError("Failed to network-remove " + targetGo.name + ": not its owner nor the master client");
            return;
        }
        PhotonServer.instantiated.Remove(targetGo);
        Object.Destroy(targetGo);
    }

    public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
    {
        if (targetPlayer == null)
            return;
        if (!targetPlayer.isLocal && !isMasterClient)
        {
            Debug.LogError("DestroyPlayerObjects: only the master client may remove another player's objects");
            return;
        }
        PhotonServer.DestroyObjectsOf(targetPlayer.ID);
    }
}

// The game server, in process. The local client is one player; the others are remote players that
// a test adds (they run no code). Messages go to every object of the scene, as PUN sends them.
public static class PhotonServer
{
    // Seconds the server takes to answer a connect or a join.
    public const float Delay = 1f;

    internal static bool connected;
    internal static Room room;
    internal static PhotonPlayer local = new PhotonPlayer(true, -1, "");
    internal static int lastViewID;
    internal static List<GameObject> instantiated = new List<GameObject>();

    static Dictionary<string, Room> _rooms = new Dictionary<string, Room>();
    // Requests waiting for an answer: null asks to connect, a name to join that room.
    static List<string> _queue = new List<string>();
    static List<bool> _create = new List<bool>();
    static float _answerTime;
    static PhotonHandler _handler;

    // Empties the server and disconnects the client (the engine's Reset knows nothing of Photon).
    public static void Reset()
    {
        connected = false;
        room = null;
        local = new PhotonPlayer(true, -1, "");
        lastViewID = 0;
        instantiated.Clear();
        _rooms.Clear();
        _queue.Clear();
        _create.Clear();
        _handler = null;
    }

    // Test call: a remote player joins the room the local client is in.
    public static PhotonPlayer AddRemotePlayer(string name)
    {
        PhotonPlayer remote = new PhotonPlayer(false, ++room.lastID, name);
        room.players.Add(remote);
        return remote;
    }

    // Test call, and the local client's Instantiate: the player's object appears on this client.
    public static GameObject Instantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        // Found by name, as PUN loads it from a Resources folder.
        GameObject prefab = (GameObject)Resources.Load(prefabName);
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate: no prefab named " + prefabName);
            return null;
        }
        // The prefab's view is numbered first, so the copy's Awake already sees its owner.
        PhotonView view = prefab.GetComponent<PhotonView>();
        view.ownerId = owner.ID;
        view.viewID = owner.ID * 1000 + ++lastViewID;
        GameObject go = (GameObject)Object.Instantiate(prefab, position, rotation);
        view.ownerId = 0;
        view.viewID = 0;
        instantiated.Add(go);
        return go;
    }

    // Test call: a remote player leaves; its objects go with it.
    public static void RemovePlayer(PhotonPlayer remote)
    {
        Leave(remote);
    }

    internal static void Leave(PhotonPlayer leaving)
    {
        DestroyObjectsOf(leaving.ID);
        if (leaving.isLocal)
        {
            // Leaving removes everything this client made or was shown.
            for (int i = 0; i < instantiated.Count; ++i)
            {
                if (instantiated[i] != null)
                    Object.Destroy(instantiated[i]);
            }
            instantiated.Clear();
            _queue.Clear();
            _create.Clear();
            room = null;
        }
        foreach (Room r in _rooms.Values)
        {
            r.players.Remove(leaving);
        }
    }

    internal static void DestroyObjectsOf(int ownerId)
    {
        for (int i = instantiated.Count - 1; i >= 0; --i)
        {
            if (instantiated[i] == null)
            {
                instantiated.RemoveAt(i);
            }
            else if (instantiated[i].GetComponent<PhotonView>().ownerId == ownerId)
            {
                Object.Destroy(instantiated[i]);
                instantiated.RemoveAt(i);
            }
        }
    }

    internal static void Queue(string roomName, bool create)
    {
        if (_handler == null)
            _handler = new GameObject("PhotonMono").AddComponent<PhotonHandler>();
        if (_queue.Count == 0)
            _answerTime = Time.time + Delay;
        _queue.Add(roomName);
        _create.Add(create);
    }

    // Called each frame by the handler: answers the oldest request once its delay has passed.
    internal static void Service()
    {
        if (_queue.Count == 0 || Time.time < _answerTime)
            return;
        string name = _queue[0];
        bool create = _create[0];
        _queue.RemoveAt(0);
        _create.RemoveAt(0);
        _answerTime = Time.time + Delay;

        if (name == null)
        {
            connected = true;
            SendMonoMessage("OnConnectedToMaster", null);
            return;
        }
        Room r;
        if (!_rooms.TryGetValue(name, out r) || r.playerCount == 0)
        {
            if (!create)
            {
                SendMonoMessage("OnPhotonJoinRoomFailed", null);
                return;
            }
            r = new Room(name);
            _rooms[name] = r;
        }
        local.ID = ++r.lastID;
        r.players.Add(local);
        room = r;
        SendMonoMessage("OnJoinedRoom", null);
    }

    internal static void SendMonoMessage(string message, object parameter)
    {
        foreach (GameObject go in new List<GameObject>(Engine.Objects))
        {
            if (parameter == null)
                go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
            else
                go.SendMessage(message, parameter, SendMessageOptions.DontRequireReceiver);
        }
    }
}

// The client's service loop (PUN's PhotonMono object).
public class PhotonHandler : MonoBehaviour
{
    void Update()
    {
        PhotonServer.Service();
    }
}
