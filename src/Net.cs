using UnityEngine;

// PLACEHOLDER: signatures only, replaced by the Net work (issue 6).
public enum NetStateEnum
{
    NONE,
    WAITING_FOR_PLAYERS,
    SELECT_COURSE,
}

public class Net : Photon.MonoBehaviour
{
    public const NetStateEnum _STATE_SELECT = NetStateEnum.SELECT_COURSE;

    private static Net _instance = null;
    public static Net Instance { get { return _instance; } }
    public void Awake() { _instance = this; }

    public NetStateEnum NetState = NetStateEnum.NONE;
    public double NetCountdown = -1;
    public bool IsPlayerReady { get { return false; } }
    public bool IsSpectator(PhotonPlayer player) { return false; }
    public void OnSetTrackNumber(int track) { }
    public void OnPlaceRank(PhotonPlayer player, int rank) { }
    public void OnCreatePlayer() { }
    public void OnDestroyPlayer() { }
    public void OnStartMenuCountdown() { }
}
