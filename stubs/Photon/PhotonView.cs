// Stand-in of Photon (PUN classic) for this project: the network view and the MonoBehaviour that
// reaches it.
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    public int viewID;
    // 0: no owner (a scene object, or one made with plain Instantiate).
    public int ownerId;

    public PhotonPlayer owner
    {
        get { return PhotonPlayer.Find(ownerId); }
    }

    // Offline everything is mine; online my own objects are, and the master's are ownerless ones.
    public bool isMine
    {
        get
        {
            if (!PhotonNetwork.connected)
                return true;
            PhotonPlayer o = owner;
            if (o == null)
                return PhotonNetwork.isMasterClient;
            return o.isLocal;
        }
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return GetComponent<PhotonView>(); }
        }
    }
}
