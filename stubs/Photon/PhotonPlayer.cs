// Stand-in of Photon (PUN classic) and of its game server for this project: players, rooms and
// their custom properties.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    // A missing key reads null.
    public class Hashtable : System.Collections.Hashtable
    {
        // Merges the given properties; a null value removes the key.
        internal void Merge(Hashtable properties)
        {
            foreach (System.Collections.DictionaryEntry entry in properties)
            {
                if (entry.Value == null)
                    Remove(entry.Key);
                else
                    this[entry.Key] = entry.Value;
            }
        }
    }
}

public class PhotonPlayer
{
    public int ID;
    public string name;
    public readonly bool isLocal;
    public ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();

    public PhotonPlayer(bool isLocal, int id, string name)
    {
        this.isLocal = isLocal;
        this.ID = id;
        this.name = name;
    }

    public bool isMasterClient
    {
        get { return PhotonNetwork.room != null && PhotonNetwork.room.masterClient == this; }
    }

    // Merges the given properties and tells the scene.
    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
    {
        customProperties.Merge(propertiesToSet);
        PhotonServer.SendMonoMessage("OnPhotonPlayerPropertiesChanged", new object[] { this, propertiesToSet });
    }

    public static PhotonPlayer Find(int ID)
    {
        if (PhotonNetwork.room == null)
            return null;
        return PhotonNetwork.room.players.Find(p => p.ID == ID);
    }

    public override string ToString()
    {
        return "#" + ID + " '" + name + "'";
    }
}

public class Room
{
    public readonly string name;
    public ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();

    // In join order; the first is the master client.
    internal List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int lastID;

    internal Room(string name)
    {
        this.name = name;
    }

    public int playerCount
    {
        get { return players.Count; }
    }

    internal PhotonPlayer masterClient
    {
        get { return players.Count > 0 ? players[0] : null; }
    }

    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
    {
        customProperties.Merge(propertiesToSet);
    }
}
