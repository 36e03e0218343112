using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum NetStateEnum
{
    NONE,
    WAITING_FOR_PLAYERS,
    SELECT_COURSE,
    RACING,
    LEADERBOARD
}

/// <summary>
/// The multiplayer course. The master client drives it through the room's properties ("State",
/// "Track", and "Time", the server time its countdown ends) and the players' ("Num", "Ready",
/// "RaceFinishTime", "Rank", "Points"); every client follows them.
/// </summary>
public class Net : Photon.MonoBehaviour
{
    #region Instance
    private static Net _instance = null;

    public static Net Instance
    {
        get { return _instance; }
    }

    public void Awake()
    {
        _instance = this;
    }
    #endregion

    private const double LEADERBOARD_COUNTDOWN = 10;
    private const int NumTracks = 4;

    private const int CourseMenu = 1;
    private const int LeaderboardMenu = 10;

    private NetStateEnum _netState = NetStateEnum.NONE;
    private double _netCountdown = -1;
    private bool _inRace = false;

    public NetStateEnum NetState
    {
        get { return _netState; }
    }

    /// <summary>
    /// Seconds left of the lobby's or the leaderboard's countdown; below 0 when none runs.
    /// </summary>
    public double NetCountdown
    {
        get { return _netCountdown; }
    }

    public bool IsPlayerReady
    {
        get { return true.Equals(PhotonNetwork.player.customProperties["Ready"]); }
    }

    /// <summary>
    /// Players in a room are numbered when a course begins; one who came later has no racer in it.
    /// </summary>
    public bool IsSpectator(PhotonPlayer player)
    {
        return PhotonNetwork.room != null && player.customProperties["Num"] == null;
    }

    #region Buttons
    public void JoinCourse()
    {
        MenuManager.Instance.ShowMenu(CourseMenu);
        PhotonNetwork.ConnectUsingSettings(MainScript.Version);
    }

    public void StartCourse()
    {
        if (PhotonNetwork.isMasterClient && _netState == NetStateEnum.WAITING_FOR_PLAYERS && PhotonNetwork.playerList.Length > 1)
        {
            BeginCourse();
        }
    }

    public void Ready()
    {
        if (_netState == NetStateEnum.SELECT_COURSE)
        {
            Hashtable properties = new Hashtable();
            properties["Ready"] = true;
            PhotonNetwork.player.SetCustomProperties(properties);
        }
    }
    #endregion

    #region Photon Messages
    private void OnConnectedToMaster()
    {
        // The room is the course number; a field that holds no number gives a random course.
        int course = MainScript.Instance.RandomSeedNumber;
        if (course < 0)
            course = MainScript.GenerateRandomSeed();
        PhotonNetwork.JoinRoom("" + course, true);
    }

    private void OnJoinedRoom()
    {
        // No course of this room is built yet, whatever track number an earlier one had.
        MainScript.Instance.CurrentTrackNumber = -1;
    }
    #endregion

    #region MainScript Messages
    /// <summary>
    /// Nothing to do: the course is the room's "Track", which every client builds.
    /// </summary>
    public void OnSetTrackNumber(int track)
    {
    }

    /// <summary>
    /// The master records each racer's place and adds its points.
    /// </summary>
    public void OnPlaceRank(PhotonPlayer player, int rank)
    {
        int points = 0;
        if (player.customProperties["Points"] != null)
            points = (int)player.customProperties["Points"];
        if (rank <= MainScript.PlaceValues.Length)
            points += MainScript.PlaceValues[rank - 1];

        Hashtable properties = new Hashtable();
        properties["Rank"] = rank;
        properties["Points"] = points;
        player.SetCustomProperties(properties);
    }

    public void OnCreatePlayer()
    {
        MainScript.Instance.ClearLapTimes();
    }

    /// <summary>
    /// Nothing to do: the master clears the finish times when the next course begins.
    /// </summary>
    public void OnDestroyPlayer()
    {
    }

    public void OnStartMenuCountdown()
    {
        _netState = NetStateEnum.RACING;
        _netCountdown = -1;
    }
    #endregion

    private void Update()
    {
        Room room = PhotonNetwork.room;
        if (room == null)
        {
            _netState = NetStateEnum.NONE;
            _netCountdown = -1;
            _inRace = false;
            return;
        }

        if (PhotonNetwork.isMasterClient)
            Drive(room);
        Follow(room);
    }

    /// <summary>
    /// The master's part: the lobby's countdown, the end of the race and the next course.
    /// </summary>
    private void Drive(Room room)
    {
        NetStateEnum state = RoomState(room);
        if (state == NetStateEnum.SELECT_COURSE)
        {
            // When everyone is ready the countdown drops to its last second.
            double end = (double)room.customProperties["Time"];
            double final = PhotonNetwork.time + MainScript.FINAL_RACE_COUNTDOWN;
            if (AllReady() && end > final)
            {
                SetRoom(NetStateEnum.SELECT_COURSE, final);
            }
            else if (PhotonNetwork.time >= end)
            {
                SetRoom(NetStateEnum.RACING, 0);
            }
        }
        else if (state == NetStateEnum.RACING)
        {
            if (_netState == NetStateEnum.RACING && AllFinished())
            {
                MainScript.Instance.CalculatePlacing();
                SetRoom(NetStateEnum.LEADERBOARD, PhotonNetwork.time + LEADERBOARD_COUNTDOWN);
            }
        }
        else if (state == NetStateEnum.LEADERBOARD)
        {
            if (PhotonNetwork.time >= (double)room.customProperties["Time"])
                BeginCourse();
        }
    }

    /// <summary>
    /// Every client's part: the lobby, the course and its racer at the countdown's end, the
    /// leaderboard.
    /// </summary>
    private void Follow(Room room)
    {
        NetStateEnum state = RoomState(room);
        if (state == NetStateEnum.WAITING_FOR_PLAYERS)
        {
            _netState = state;
            _netCountdown = -1;
        }
        else if (state == NetStateEnum.LEADERBOARD)
        {
            if (_netState != NetStateEnum.LEADERBOARD)
            {
                _netState = state;
                MenuManager.Instance.ShowMenu(LeaderboardMenu);
            }
            _netCountdown = Countdown(room);
        }
        else
        {
            if (_netState != NetStateEnum.SELECT_COURSE && _netState != NetStateEnum.RACING)
            {
                // A new course, or one already running when this client came.
                MainScript.Instance.DestroyPlayer();
                MenuManager.Instance.ShowMenu(CourseMenu);
                _netState = NetStateEnum.SELECT_COURSE;
                _inRace = false;
            }
            if (!_inRace)
            {
                _netCountdown = state == NetStateEnum.RACING ? 0 : Countdown(room);
                if (_netCountdown == 0)
                    EnterRace(room);
            }
        }
    }

    /// <summary>
    /// Builds the course and this player's racer, and hides the lobby so that MainScript counts
    /// down. A spectator gets no racer.
    /// </summary>
    private void EnterRace(Room room)
    {
        _inRace = true;
        MainScript.Instance.CurrentTrackNumber = (int)room.customProperties["Track"];
        if (!IsSpectator(PhotonNetwork.player))
            MainScript.Instance.CreatePlayer();
        MenuManager.Instance.HideMenu(CourseMenu);
    }

    /// <summary>
    /// The master numbers the players in the room and opens the next track's lobby.
    /// </summary>
    private void BeginCourse()
    {
        PhotonPlayer[] players = PhotonNetwork.playerList;
        for (int i = 0; i < players.Length; ++i)
        {
            Hashtable properties = new Hashtable();
            properties["Num"] = i;
            properties["Ready"] = false;
            properties["RaceFinishTime"] = null;
            players[i].SetCustomProperties(properties);
        }

        // Track 0 first, then the next one after each race.
        object track = PhotonNetwork.room.customProperties["Track"];
        Hashtable roomProperties = new Hashtable();
        roomProperties["Track"] = track == null ? 0 : ((int)track + 1) % NumTracks;
        PhotonNetwork.room.SetCustomProperties(roomProperties);
        SetRoom(NetStateEnum.SELECT_COURSE, PhotonNetwork.time + MainScript.RACE_COUNTDOWN);
    }

    private void SetRoom(NetStateEnum state, double time)
    {
        Hashtable properties = new Hashtable();
        properties["State"] = (int)state;
        properties["Time"] = time;
        PhotonNetwork.room.SetCustomProperties(properties);
    }

    private static NetStateEnum RoomState(Room room)
    {
        if (room.customProperties["State"] == null)
            return NetStateEnum.WAITING_FOR_PLAYERS;
        return (NetStateEnum)(int)room.customProperties["State"];
    }

    private static double Countdown(Room room)
    {
        return System.Math.Max(0, (double)room.customProperties["Time"] - PhotonNetwork.time);
    }

    private static bool AllReady()
    {
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            if (!true.Equals(player.customProperties["Ready"]))
                return false;
        }
        return true;
    }

    private static bool AllFinished()
    {
        foreach (Racer racer in Racer.Racers)
        {
            if (racer.RawLap <= MainScript.Instance.TotalLaps)
                return false;
        }
        return true;
    }
}
