/*
 * Runs the racing session: it builds and clears the generated track, spawns and removes racers,
 * moves the race through its before, during and after states, and answers track and wall queries
 * for racers. Track chunks form a ring linked through Next and Previous. They are also indexed in
 * a static 30-by-30 grid by chunk centre, so position lookups go through the grid while
 * whole-track passes walk the ring. Each frame Update adds up race and lap times, polls a remote
 * version file, and steps through the start, countdown and go menus in turn. WallHitTest fills a
 * shared static hit buffer that CalculateCollideNext reads right after calling it.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using UnityEngine;
using Parse;

public class MainScript : Photon.MonoBehaviour
{
    #region Instance
    /// <summary>
    /// Set in Awake, so Instance is null for any caller that runs before this object has awoken.
    /// </summary>
    private static MainScript _instance = null;

    public static MainScript Instance
    {
        get { return _instance; }
    }

    public void Awake()
    {
        _instance = this;
    }
    #endregion

    public const string Version = "v0.2.02";

    #region External Components
    #region Static Class References
    public static int[] PlaceValues = new[] {
        14, 12, 10, 8, 7, 6, 5, 4, 3, 2, 1, 0
    };
    #endregion

    #region Environment
    public GameObject DayWater;
    public GameObject NightWater;
    public GameObject SunLight;
    public GameObject SpotlightPrefab;

    public Material Track1Skybox;
    public Material Track2Skybox;

    public Texture2D EggCrate;

    public Texture2D TrackR1;
    public Texture2D TrackR2;
    public Texture2D TrackL1;
    public Texture2D TrackRight90_2;
    public Texture2D TrackRight90_3;
    #endregion

    #region Prefabs
    public GameObject RacerPrefab;
    public GameObject TrackPrefab;
    public GameObject WallPrefab;
    public GameObject GlowPrefab;
    #endregion
    #endregion

    #region Custom Constants
    public string RandomSeed = "Course Number";

    public const float TunnelHeight = 10f;

    /// <summary>
    /// Starts at -1 so that the first assignment of any track number, including 0, counts as a
    /// change and generates a track.
    /// </summary>
    private int _currentTrackNumber = -1;

    public const int TrackGridSize = 30;
    #endregion

    #region Race Variables
    public const double RACE_COUNTDOWN = 15;
    public const double FINAL_RACE_COUNTDOWN = 1;

    private float _trackStartHeight = 0.3f;

    private GameObject player;

    public const int RS_BEFORE = 0;
    public const int RS_DURING = 1;
    public const int RS_AFTER = 2;
    #endregion

    #region Camera
    public Vector3 CameraStartTrack1;
    public Vector3 CameraStartTrack2;
    public Quaternion _CameraStartRotation;
    #endregion

    #region Wall Intersection Info
    public const int MAX_HITS = 30;
    public const int CCN_NONE = 0;
    public const int CCN_SOLID = 1;
    public const int CCN_BOUNCE = 2;
    public const float delta = 0.01f; // distance to move away from a wall after a collision
    #endregion

    #region Lap Times
    public TextAsset Splits;
    /// <summary>
    /// A negative value means no race has been finished yet; OnFinish replaces it with the first
    /// race time.
    /// </summary>
    private float _BestTime = -1f;
    #endregion

    #region Version Check
    private WWW _UpdateInfo;
    /// <summary>
    /// Version check status: 0 while pending or after a failed request, 1 when the remote version
    /// differs, 2 when it matches or the reply could not be read.
    /// </summary>
    private int _versionUpdate = 0;
    private string _newVersion = string.Empty;
    #endregion

    #region Track Variables
    private static TrackChunk[,] _TrackChunkGrid = null;
    private static TrackChunk _StartChunk = null;
    #endregion

    public GameObject BlockPrefab;

    private bool _TrainingMode = false;

    private bool _HeadlightsOn = false;

    private float _RaceStart = 0f;

    #region Access Functions
    /// <summary>
    /// Reseeds Unity's global random generator from the clock, which also changes the sequence that
    /// later Random calls anywhere will see. The tick count is truncated to int, and the result
    /// lies in 0 to 999999 because the integer Range excludes its maximum.
    /// </summary>
    public static int GenerateRandomSeed()
    {
        UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
        return UnityEngine.Random.Range(0, 1000000);
    }

    /// <summary>
    /// Parses the RandomSeed text as an integer and falls back to -1 when parsing throws, for
    /// example on "Course Number".
    /// </summary>
    public int RandomSeedNumber
    {
        get
        {
            int seed = -1;
            try
            {
                seed = System.Convert.ToInt32(RandomSeed);
            }
            catch (Exception)
            {
                seed = -1;
            }

            return seed;
        }
    }
    
    public float PlayerWeaponPower
    {
        get
        {
            if (player != null)
                return Mathf.Round(player.GetComponent<Racer>().ItemPower * 10f) / 10f;
            return 0f;
        }
    }

    public int CurrentPlayerSegment
    {
        get
        {
            if (player != null)
                return player.GetComponent<Racer>().CurrentSegment;
            return 0;
        }
    }

    public int PlayerBoostLevel
    {
        get
        {
            if (player != null)
                return player.GetComponent<Racer>().SlidePower;
            return 0;
        }
    }
    #endregion

    /// <summary>
    /// Same parse-or-minus-one rule as RandomSeedNumber, applied to any string, such as a room
    /// name.
    /// </summary>
    public static int SeedFromString(string s)
    {
        int seed = -1;
        try
        {
            seed = System.Convert.ToInt32(s);
        }
        catch (Exception)
        {
            seed = -1;
        }

        return seed;
    }

    private void OnApplicationQuit()
    {
        // Passing ES_CONTINUOUS alone clears the keep-awake requirements that Start set on this
        // thread.
        SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS);
    }

    private void Start()
    {
        ParseAnalytics.TrackAppOpenedAsync();
        // A return of zero means the call failed, so the request is tried again without away mode.
        if (SetThreadExecutionState(EXECUTION_STATE.ES_AWAYMODE_REQUIRED | EXECUTION_STATE.ES_CONTINUOUS | EXECUTION_STATE.ES_DISPLAY_REQUIRED | EXECUTION_STATE.ES_SYSTEM_REQUIRED) == (EXECUTION_STATE)0)
        {
            SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS | EXECUTION_STATE.ES_DISPLAY_REQUIRED | EXECUTION_STATE.ES_SYSTEM_REQUIRED);
        }
        // -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen from dimming on devices
        // that would otherwise sleep.
        Screen.sleepTimeout = -1;

        _UpdateInfo = new WWW("http://updates.racing-game.example/updates/current.txt");
        // Splitting on both '\r' and '\n' leaves empty entries between CRLF pairs; the field count
        // check below skips them along with any line of fewer than three fields.
        var splits = Splits.text.Split('\n', '\r');
        for (int i = 0; i < splits.Length; ++i)
        {
            var split = splits[i].Split(',');
            if (split.Length > 2)
            {
                // Stores each split under "Split{type}_{difficulty}", the same key that GetSplit
                // builds from a segment. A third field that is not a valid number makes
                // float.Parse throw here.
                PlayerPrefs.SetFloat("Split" + split[0] + "_" + split[1], float.Parse(split[2], CultureInfo.InvariantCulture));
            }
        }

        // Captured once at start so that ResetCamera can restore the original orientation after
        // the camera has moved.
        _CameraStartRotation = transform.rotation;

        MenuManager.Instance.ShowMenu(MenuManager.LoadingMenu);

    }

    public void ResetCamera()
    {
        // Tracks 1 and 3 are built by Track2Generator and share its camera start; 0 and 2 use the
        // Track1Generator start.
        if (CurrentTrackNumber == 1 || CurrentTrackNumber == 3)
        {
            transform.position = CameraStartTrack2;
        }
        else
        {
            transform.position = CameraStartTrack1;
        }
        transform.rotation = _CameraStartRotation;
    }

    public int CurrentTrackNumber
    { 
        get { return _currentTrackNumber; }

        set
        {
            // Regenerates only on a real change, so setting the current number again neither
            // rebuilds the track nor notifies the network.
            if (_currentTrackNumber != value)
            {
                _currentTrackNumber = value;

                int val = _currentTrackNumber;
                // Even numbers use Track1Generator and odd numbers Track2Generator, all seeded
                // from the room name. Numbers 2 and 3 add 1000000 to the seed, so the same room
                // gives a layout different from 0 and 1. A room name that is not a number seeds
                // with -1, or 999999 for these two.
                if (val == 0)
                {
                    ClearTrack();
                    Track1Generator.Instance.GenerateTrack(SeedFromString(PhotonNetwork.room.name));
                }
                if (val == 1)
                {
                    ClearTrack();
                    Track2Generator.Instance.GenerateTrack(SeedFromString(PhotonNetwork.room.name));
                }
                if (val == 2)
                {
                    ClearTrack();
                    Track1Generator.Instance.GenerateTrack(SeedFromString(PhotonNetwork.room.name) + 1000000);
                }
                if (val == 3)
                {
                    ClearTrack();
                    Track2Generator.Instance.GenerateTrack(SeedFromString(PhotonNetwork.room.name) + 1000000);
                }

                // Called for every changed value, including numbers outside 0 to 3, which clear
                // nothing and generate nothing.
                Net.Instance.OnSetTrackNumber(val);
                ResetCamera();
            }
        }
    }

    /// <summary>
    /// Works like CalculatePlacing but reads local FinishTime instead of network properties and
    /// writes RacePlace directly. A finished racer whose FinishTime is not positive sorts after all
    /// finished racers that have one.
    /// </summary>
    public void SinglePlayerCalculatePlacing()
    {
        List<Racer> finished = new List<Racer>();
        List<Racer> running = new List<Racer>();

        // A racer counts as finished once RawLap passes TotalLaps, so with 3 laps RawLap 4 means
        // finished.
        for (int i = 0; i < Racer.Racers.Count; ++i)
        {
            if (Racer.Racers[i].RawLap > TotalLaps)
                finished.Add(Racer.Racers[i]);
            else
                running.Add(Racer.Racers[i]);
        }

        finished.Sort((p1, p2) =>
        {
            double time = double.MaxValue;
            if (p1.FinishTime > 0)
                time = p1.FinishTime;
            double time2 = double.MaxValue;
            if (p2.FinishTime > 0)
                time2 = p2.FinishTime;

            return time.CompareTo(time2);
        });

        running.Sort((p1, p2) =>
        {
            return p2.PercentComplete.CompareTo(p1.PercentComplete);
        });

        for (int i = 0; i < finished.Count; ++i)
        {
            finished[i].RacePlace = (i + 1);
        }
        for (int i = 0; i < running.Count; ++i)
        {
            running[i].RacePlace = (i + 1 + finished.Count);
        }
    }

    /// <summary>
    /// Ranks finished racers by their owner's "RaceFinishTime" property, earliest first, with a
    /// missing time sorting last. The rest are ranked by descending PercentComplete and placed
    /// after them: two finished and three running gives the runners places 3, 4 and 5. Results are
    /// sent through Net.Instance.OnPlaceRank rather than set locally.
    /// </summary>
    public void CalculatePlacing()
    {
        List<Racer> finished = new List<Racer>();
        List<Racer> running = new List<Racer>();

        for (int i = 0; i < Racer.Racers.Count; ++i)
        {
            if (Racer.Racers[i].RawLap > TotalLaps)
                finished.Add(Racer.Racers[i]);
            else
                running.Add(Racer.Racers[i]);
        }

        finished.Sort((p1, p2) =>
        {
            double time = double.MaxValue;
            if (p1.photonView.owner.customProperties["RaceFinishTime"] != null)
                time = (double)p1.photonView.owner.customProperties["RaceFinishTime"];
            double time2 = double.MaxValue;
            if (p2.photonView.owner.customProperties["RaceFinishTime"] != null)
                time2 = (double)p2.photonView.owner.customProperties["RaceFinishTime"];
            
            return time.CompareTo(time2);
        });

        running.Sort((p1, p2) => 
        {
            return p2.PercentComplete.CompareTo(p1.PercentComplete);
        });

        for (int i = 0; i < finished.Count; ++i)
        {
            Net.Instance.OnPlaceRank(finished[i].photonView.owner, (i + 1));
        }
        for (int i = 0; i < running.Count; ++i)
        {
            Net.Instance.OnPlaceRank(running[i].photonView.owner, (i + 1 + finished.Count));
        }
    }

    #region Attributes
    public static TrackChunk[,] TrackChunkGrid
    {
        get
        {
            return _TrackChunkGrid;
        }

        set
        {
            _TrackChunkGrid = value;
        }
    }
    public static TrackChunk StartChunk
    {
        get
        {
            return _StartChunk;
        }

        set
        {
            _StartChunk = value;
        }
    }
    public static float GridChunkSize = 0f;
    #endregion

    #region Access/Manipulate Chunks
    public static void AddChunk(TrackChunk Chunk)
    {
        Vector2 mid = (Chunk.Min + Chunk.Max) * 0.5f;
        // Rounds the chunk centre to the nearest cell and shifts by 15, half of TrackGridSize, so
        // the world origin maps to cell (15, 15). With GridChunkSize 10 and mid.x 23: 2.3 + 15 +
        // 0.5 = 17.8, floored to 17. GridChunkSize and the grid must be set up before any chunk is
        // added, and centres must fall in cells 0 to 29.
        int x = (int)Mathf.Floor(0.5f + mid.x / GridChunkSize + 15);
        int y = (int)Mathf.Floor(0.5f + mid.y / GridChunkSize + 15);
        Chunk.GridX = x;
        Chunk.GridY = y;
        // A later chunk in the same cell replaces the earlier one in the grid.
        _TrackChunkGrid[x, y] = Chunk;
    }
    #endregion

    #region Control Flow
    public bool PlayerExists
    {
        get { return player != null; }
    }

    /// <summary>
    /// Removes the local player through Photon when connected so the removal reaches other clients,
    /// then removes every AI racer; the race state becomes RS_AFTER in either case.
    /// </summary>
    public void DestroyPlayer()
    {
        _raceState = RS_AFTER;
        Debug.Log("DestroyPlayer");
        if (player)
        {
            Debug.Log("Player Is Not Null");
            if (PhotonNetwork.connected)
            {
                Debug.Log("Photon Connected");
                PhotonNetwork.Destroy(player);
            }
            else
            {
                Debug.Log("Photon NOT Connected");
                Destroy(player);
            }
            player = null;
        }
        Debug.Log("DestroyPlayer Complete");

        Net.Instance.OnDestroyPlayer();
        for (int i = 0; i < Racer.Racers.Count; ++i)
        {
            if (Racer.Racers[i].IsAI)
                Destroy(Racer.Racers[i].gameObject);
        }
    }

    public void CreatePlayer()
    {
        _raceState = RS_BEFORE;
        // Requires the "Num" custom property to be set on the local player beforehand; the cast
        // fails if it is missing.
        int playerNum = (int)PhotonNetwork.player.customProperties["Num"];
        // Centres the starting row on x = 0 at spacing 4.5. With four players, Num 0 starts at 0 -
        // 6.75 = -6.75 and Num 3 at 13.5 - 6.75 = 6.75.
        player = PhotonNetwork.Instantiate("Racer",
            new Vector3(0.0f + ((float)playerNum * 4.5f) - ((float)(PhotonNetwork.playerList.Length - 1) * 4.5f / 2.0f),
                        TrackStartHeight,
                        0.0f),
            Quaternion.identity,
            0);
        player.GetComponent<Racer>().SetMe(true);
        Net.Instance.OnCreatePlayer();
    }

    public void ClearTrack()
    {
        _raceState = RS_BEFORE;
        BlockItem.ClearAll();

        // The chunks form a ring, so the walk stops at the chunk whose Next is the start, and that
        // last chunk is handled after the loop.
        if (_StartChunk != null)
        {
            TrackChunk chunk = _StartChunk;
            while (chunk.Next != _StartChunk)
            {
                chunk.DestroyMeshes();
                chunk = chunk.Next;
            }
            chunk.DestroyMeshes();
        }
        _TrackChunkGrid = null;
        _StartChunk = null;
    }

    public string NewVersion
    {
        get { return _newVersion; }
    }

    public int VersionUpdateStatus
    {
        get { return _versionUpdate; }
    }

    private void Update()
    {
        #region ESC Key
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            MenuManager.Instance.ShowMainMenu();
        }
        #endregion

        #region PrintScreen
        if (Input.GetKeyDown(KeyCode.S) && Input.GetKey(KeyCode.LeftControl))
        {
            Application.CaptureScreenshot("Shot" + UnityEngine.Random.Range(0, 10000000) + ".png", 2);
        }
        #endregion

        #region Version Check
        // Handles the reply only once, while the status is still 0. A request that fails leaves
        // the status at 0, so nothing here runs for it.
        if (_UpdateInfo != null && _UpdateInfo.isDone && string.IsNullOrEmpty(_UpdateInfo.error) && _versionUpdate == 0)
        {
            try
            {
                // Only the first line of the reply is used, with a "v" added so it can be compared
                // against Version.
                string newVersion = "v" + _UpdateInfo.text.Split(new char[] { '\r', '\n' })[0];
                if (newVersion.CompareTo(Version) != 0)
                {
                    _versionUpdate = 1;
                    _newVersion = newVersion;
                }
                else
                {
                    _versionUpdate = 2;
                }
            }
            catch (Exception)
            {
                _versionUpdate = 2;
            }
        }
        #endregion

        #region Lap/RaceTimes
        // With no local player, for example while spectating, the view focus is updated instead of
        // the timers.
        if (_raceState != RS_BEFORE)
        {
            if (player == null)
            {
                Racer.UpdateFocus();
            }
            else
            {
                _RaceTime += Time.deltaTime;
                // CurrentLap is 1-based, and times stop being added once it passes TotalLaps, so
                // index 0 holds lap 1.
                if (CurrentLap <= TotalLaps)
                    _LapTimes[CurrentLap - 1] += Time.deltaTime;
            }
        }
        #endregion

        #region Tween.Update
        Tween.Instance.Update();
        #endregion

        #region Menu Manager
        // When course selection has counted down and no menu is showing, the start menu sequence
        // begins.
        if (Net.Instance.NetState == NetStateEnum.SELECT_COURSE && Net.Instance.NetCountdown <= 0)
        {
            if (MenuManager.Instance.MenuPercent(-1) == 0)
            {
                Net.Instance.OnStartMenuCountdown();
                MenuManager.Instance.ShowMenu(MenuManager.StartMenu);
            }
        }

        // The else-if chain makes at most one menu change per frame: Start leads to Countdown,
        // Countdown to Go, and Go to the game view, each once the current menu reaches 100
        // percent.
        if (MenuManager.Instance.MenuPercent(MenuManager.StartMenu) == 1)
        {
            MenuManager.Instance.HideMenu(MenuManager.StartMenu);
            MenuManager.Instance.ShowMenu(MenuManager.CountdownMenu);
        }
        else if (MenuManager.Instance.MenuPercent(MenuManager.CountdownMenu) == 1)
        {
            MenuManager.Instance.HideMenu(MenuManager.CountdownMenu);
            MenuManager.Instance.ShowMenu(MenuManager.GoMenu);
        }
        else if (MenuManager.Instance.MenuPercent(MenuManager.GoMenu) == 1)
        {
            MenuManager.Instance.JumpToMenu(MenuManager.GameMenu);
            MenuManager.Instance.HideMenu(MenuManager.GameMenu);
            // The race clock starts from zero only here, when the Go menu completes, not at spawn.
            _raceState = RS_DURING;
            _RaceTime = 0;
            if (Net.Instance.IsSpectator(PhotonNetwork.player))
            {
                MenuManager.Instance.ShowMenu(MenuManager.SpectatorMenu);
            }
        }
        #endregion
    }

    public void SetRacerType(int type)
    {
        // Does nothing offline, so a racer type chosen while disconnected is not stored here.
        if (PhotonNetwork.connected)
        {
            ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
            customProperties["RacerType"] = type;
            PhotonNetwork.player.SetCustomProperties(customProperties);
        }
    }

    public bool TrainingMode
    {
        get { return _TrainingMode; }
        set { _TrainingMode = value; }
    }

    public bool HeadlightsOn
    {
        get { return _HeadlightsOn; }
        set { _HeadlightsOn = value; }
    }

    public float RaceStartTime
    {
        get { return _RaceStart; }
    }

    /// <summary>
    /// Leaves any network room first and clears the old track, then builds either the tutorial
    /// (track 0) or a seeded track (1, or any other number for Track2Generator). For seeded tracks
    /// it spawns five racers at x = -9, -4.5, 0, 4.5 and 9. The local player takes the middle slot
    /// and the other four are AI racers with BotIDs 0 to 3 and a random Type from 0 to 2.
    /// </summary>
    public void StartSinglePlayer(int track)
    {
        // Taken before the teardown, so RaceStartTime is the moment of the request.
        _RaceStart = Time.time;

        DestroyPlayer();
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player);
            PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.masterClient);
            PhotonNetwork.Disconnect();
        }
        ClearTrack();

        if (track == 0)
        {
            TrainingMode = true;
            TutorialTrackGenerator.Instance.GenerateTrack();
        }
        else if (track == 1)
        {
            TrainingMode = false;
            Track1Generator.Instance.GenerateTrack(RandomSeedNumber);
        }
        else
        {
            TrainingMode = false;
            Track2Generator.Instance.GenerateTrack(RandomSeedNumber);
        }
        
        _raceState = RS_BEFORE;
        if (track != 0)
        {
            int botid = 0;
            for (int i = 0; i < 5; ++i)
            {
                Vector3 startPos = new Vector3(0.0f - 4.5f * 2 + (float)i * 4.5f, TrackStartHeight, 0.0f);
                GameObject instantiatedRacer = (GameObject)Instantiate(RacerPrefab, startPos, Quaternion.identity);

                if (i == 2)
                {
                    player = instantiatedRacer;
                    player.GetComponent<Racer>().SetMe(true);
                }
                else
                {
                    instantiatedRacer.GetComponent<Racer>().IsAI = true;
                    instantiatedRacer.GetComponent<Racer>().Type = UnityEngine.Random.Range(0, 3);
                    instantiatedRacer.GetComponent<Racer>().BotID = botid;
                    ++botid;
                }
            }
        }
        else
        {
            Vector3 startPos = new Vector3(0.0f, TrackStartHeight, 0.0f);
            GameObject instantiatedRacer = (GameObject)Instantiate(RacerPrefab, startPos, Quaternion.identity);
            player = instantiatedRacer;
            player.GetComponent<Racer>().SetMe(true);
        }

        ClearLapTimes();
        MenuManager.Instance.ShowMenu(MenuManager.StartMenu);
    }

    public void ClearLapTimes()
    {
        // Seven slots, matching the range that LapTime accepts.
        _LapTimes = new float[7];
    }
    #endregion

    #region Track Variables
    public float TrackStartHeight
    {
        get { return _trackStartHeight; }
        set { _trackStartHeight = value; }
    }

    /// <summary>
    /// Runs three full passes over the chunk ring, stitching, then walls, then meshes, and each
    /// pass finishes before the next starts. A chunk whose counter c gives c % itemFrequency ==
    /// itemFrequency - 1 gives an item, so itemFrequency 4 marks chunks 3, 7, 11 and so on.
    /// itemFrequency must not be zero, and StartChunk must be set.
    /// </summary>
    public static void ProcessTrackSegments(int itemFrequency)
    {
        TrackChunk chunk = _StartChunk;
        int itemcounter = 0;
        while (chunk.Next != _StartChunk)
        {
            if (itemcounter % itemFrequency == itemFrequency - 1)
            {
                chunk.GivesItem = true;
            }
            ++itemcounter;
            chunk.StitchTrackSegments();
            chunk = chunk.Next;
        }
        // The loop stops before the chunk that closes the ring, so that chunk is stitched here but
        // never marked to give an item.
        chunk.StitchTrackSegments();

        chunk = _StartChunk;
        while (chunk.Next != _StartChunk)
        {
            chunk.GenerateWalls();
            chunk = chunk.Next;
        }
        chunk.GenerateWalls();

        chunk = _StartChunk;
        while (chunk.Next != _StartChunk)
        {
            chunk.GenerateMeshes(Instance.TrackPrefab, Instance.WallPrefab, Instance.GlowPrefab);
            chunk = chunk.Next;
        }
        chunk.GenerateMeshes(Instance.TrackPrefab, Instance.WallPrefab, Instance.GlowPrefab);

        // Segment orders count from zero, so the highest order plus one is the segment count.
        Instance.NumSegments = _StartChunk.HighestOrder() + 1;
    }

    private int _NumSegments;
    public int NumSegments
    {
        get { return _NumSegments; }
        set { _NumSegments = value; }
    }
    #endregion

    public TrackSegment GetSegment(Vector3 position, int current)
    {
        // Uses the same nearest-cell rounding and offset of 15 as AddChunk, with world z as the
        // grid's second axis. The position must map inside the 30-by-30 grid.
        int x = (int)Mathf.Floor(0.5f + position.x / GridChunkSize + 15);
        int y = (int)Mathf.Floor(0.5f + position.z / GridChunkSize + 15);

        if (_TrackChunkGrid[x, y] == null)
        {
            // An order of -1 tells the caller that no chunk covers this position.
            return new TrackSegment { order = -1 };
        }

        return _TrackChunkGrid[x, y].GetSegment(position, current);
    }

    public TrackChunk GetChunk(int x, int y)
    {
        return _TrackChunkGrid[x, y];
    }

    #region Race
    private int _raceState;

    public int RaceState
    {
        get { return _raceState; }
        set { _raceState = value; }
    }

    public float BestTime
    {
        get { return _BestTime; }
    }

    public void OnFinish()
    {
        _raceState = RS_AFTER;

        // Keeps the lowest race time; a negative best time means none is recorded yet.
        if (_BestTime < 0)
        {
            _BestTime = _RaceTime;
        }
        else if (_RaceTime < _BestTime)
        {
            _BestTime = _RaceTime;
        }
        if (PhotonNetwork.connected)
        {
            if (MenuManager.Instance.IsLoggedIn())
            {
                ParseUser.CurrentUser.Increment("SegmentsDriven", NumSegments * 3);
                ParseUser.CurrentUser.Increment("MultiPlayerRaces", 1);
                ParseUser.CurrentUser.SaveAsync();
                MenuManager.Instance.ResetStats();
            }
        }
        else
        {
            // Counts the player as 1 plus every AI racer that finished before this call, which
            // gives the player's finishing place.
            int bots = 1;
            for (int i = 0; i < Racer.Racers.Count; ++i)
            {
                if (Racer.Racers[i].IsAI && Racer.Racers[i].RawLap > TotalLaps)
                    ++bots;
            }

            var dimensions = new Dictionary<string, string>
            {
                { "track", "" + CurrentTrackNumber },
                { "finishTime", "" + _RaceTime },
                { "numBots", "" + (Racer.Racers.Count - 1) },
                { "place", "" + bots },
            };
            ParseAnalytics.TrackEventAsync("FinishRace", dimensions);

            if (MenuManager.Instance.IsLoggedIn())
            {
                ParseUser.CurrentUser.Increment("SegmentsDriven", NumSegments * 3);
                ParseUser.CurrentUser.Increment("SinglePlayerRaces", 1);
                ParseUser.CurrentUser.SaveAsync();
                MenuManager.Instance.ResetStats();
            }

            MenuManager.Instance.ShowMenu(MenuManager.GoingBack);
            SinglePlayerCalculatePlacing();

            // Starts a seven-second countdown, which SingleFinishCountdown reports as the
            // remaining seconds, never below zero.
            _SingleFinishCountdown = Time.time + 7;
        }
    }

    private float _SingleFinishCountdown;
    public float SingleFinishCountdown
    {
        get
        {
            float g = _SingleFinishCountdown - Time.time;
            if (g < 0)
                g = 0;
            return g;
        }
    }
    #endregion

    public int RawLap
    {
        get
        {
            if (player == null)
                return 0;
            return player.GetComponent<Racer>().RawLap;
        }
    }

    public float GetSplit(TrackSegment ts)
    {
        // Returns 0 when no split has been stored for this segment's type and difficulty.
        return PlayerPrefs.GetFloat("Split" + ts.Type + "_" + ts.Difficulty, 0);
    }

    public void RegisterSplit(TrackSegment ts, float time)
    {

    }

    #region Lap Times
    private float[] _LapTimes = new float[7];

    public int CurrentLap
    {
        get
        {
            if (player == null)
                return 1;
            return player.GetComponent<Racer>().CurrentLap;
        }
    }

    private float _RaceTime;

    public float RaceTime
    {
        get { return _RaceTime; }
    }

    public float LapTime(int lap)
    {
        // Accepts laps 1 to 7 and returns 0 for any other number.
        if (lap < 1 || lap > 7)
        {
            return 0;
        }
        return _LapTimes[lap - 1];
    }
    #endregion

    public int TotalLaps
    {
        get { return 3; }
    }

    List<Wall> walls = new List<Wall>();
    public void AddWall(Wall w)
    {
        walls.Add(w);
    }

    /// <summary>
    /// Shared buffer that WallHitTest fills and CalculateCollideNext reads; its contents are valid
    /// only until the next WallHitTest call.
    /// </summary>
    static Wall[] hits = new Wall[MAX_HITS];

    public TrackSegment GetRespawnSegment(TrackSegment segment)
    {
        // Walks backwards through Previous until a chunk's first segment allows respawning. If no
        // chunk in the ring allows it, the loop never ends. A missing chunk gives a default
        // segment.
        TrackChunk chunk = _TrackChunkGrid[segment.ChunkX, segment.ChunkY];
        if (chunk != null)
        {
            TrackSegment respawnSegment = chunk.FirstSegment;
            while (!respawnSegment.CanRespawn)
            {
                chunk = chunk.Previous;
                respawnSegment = chunk.FirstSegment;
            }
            return respawnSegment;
        }

        return new TrackSegment();
    }

    /// <summary>
    /// Collects into the shared buffer each wall near the move from begin to end that the 2D path
    /// crosses and whose Height at the end point is negative. It searches segments from five behind
    /// to five ahead of the current one. It returns the count, capped at MAX_HITS.
    /// </summary>
    public int WallHitTest(TrackSegment currentSegment, Vector3 begin, Vector3 end)
    {
        if (_TrackChunkGrid[currentSegment.ChunkX, currentSegment.ChunkY] == null)
            return 0;
        // The lower of the two heights is used, so a wall counts if its top plus wallSize is above
        // either end of the move.
        float height = begin.y;
        if (end.y < height)
        {
            height = end.y;
        }
        int hitCount = 0;
        for (int i = -5; i <= 5; ++i)
        {
            TrackSegment segment = _TrackChunkGrid[currentSegment.ChunkX, currentSegment.ChunkY].GetOffsetSegment(currentSegment, i);

            Wall wallL;

            wallL = segment._WallLeft;
            if (!wallL.IsOpen() &&
                (wallL.InfiniteHeight || wallL.BeginHeight + Walls.wallSize > height || wallL.EndHeight + Walls.wallSize > height))
            {
                // This first pair of tests moves each wall back along its right-hand direction by
                // wallSize and swaps its endpoints. The second pair below tests the wall as it is
                // stored, so one wall can be recorded twice.
                wallL.Begin -= wallL.BeginRight.ToVector2().normalized * Walls.wallSize;
                wallL.End -= wallL.EndRight.ToVector2().normalized * Walls.wallSize;
                Vector2 temp = wallL.Begin;
                wallL.Begin = wallL.End;
                wallL.End = temp;
                if (BRIVETOMath.SegmentsIntersect(begin.ToVector2(), end.ToVector2(), wallL.Begin, wallL.End) && wallL.Height(end.ToVector2()) < 0)
                {
                    hits[hitCount] = wallL;
                    ++hitCount;
                    if (hitCount == hits.Length)
                        return hitCount;
                }
            }

            Wall wallR;

            wallR = segment._WallRight;
            if (!wallR.IsOpen() &&
                (wallR.InfiniteHeight || wallR.BeginHeight + Walls.wallSize > height || wallR.EndHeight + Walls.wallSize > height))
            {
                wallR.Begin -= wallR.BeginRight.ToVector2().normalized * Walls.wallSize;
                wallR.End -= wallR.EndRight.ToVector2().normalized * Walls.wallSize;
                Vector2 temp = wallR.Begin;
                wallR.Begin = wallR.End;
                wallR.End = temp;
                if (BRIVETOMath.SegmentsIntersect(begin.ToVector2(), end.ToVector2(), wallR.Begin, wallR.End) && wallR.Height(end.ToVector2()) < 0)
                {
                    hits[hitCount] = wallR;
                    ++hitCount;
                    if (hitCount == hits.Length)
                        return hitCount;
                }
            }

            wallL = segment._WallLeft;
            if (!wallL.IsOpen() &&
                (wallL.InfiniteHeight || wallL.BeginHeight + Walls.wallSize > height || wallL.EndHeight + Walls.wallSize > height))
            {
                if (BRIVETOMath.SegmentsIntersect(begin.ToVector2(), end.ToVector2(), wallL.Begin, wallL.End) && wallL.Height(end.ToVector2()) < 0)
                {
                    hits[hitCount] = wallL;
                    ++hitCount;
                    if (hitCount == hits.Length)
                        return hitCount;
                }
            }

            wallR = segment._WallRight;
            if (!wallR.IsOpen() &&
                (wallR.InfiniteHeight || wallR.BeginHeight + Walls.wallSize > height || wallR.EndHeight + Walls.wallSize > height))
            {
                if (BRIVETOMath.SegmentsIntersect(begin.ToVector2(), end.ToVector2(), wallR.Begin, wallR.End) && wallR.Height(end.ToVector2()) < 0)
                {
                    hits[hitCount] = wallR;
                    ++hitCount;
                    if (hitCount == hits.Length)
                        return hitCount;
                }
            }
        }

        return hitCount;
    }

    /// <summary>
    /// Runs the 2D resolver on the horizontal part of the velocity and puts the original vertical
    /// speed back afterwards.
    /// </summary>
    public static int CalculateCollideNext(TrackSegment CurrentSegment, ref Vector3 v, ref Vector3 LastPosition, ref Vector3 NextPosition, ref Vector3 BounceNormal, float bounceVPercent)
    {
        Vector2 v2 = v.ToVector2();

        int result = CalculateCollideNext(CurrentSegment, ref v2, ref LastPosition, ref NextPosition, ref BounceNormal, bounceVPercent);

        v = v2.ToVector3(v.y);

        return result;
    }


    /// <summary>
    /// Resolves a move against walls for up to 20 rounds. Each round takes the nearest hit along
    /// LastPosition to NextPosition and then starts again from just off that wall. The result is
    /// CCN_NONE if nothing was hit and CCN_SOLID after any hit. It becomes CCN_BOUNCE once a bumper
    /// is hit, and stays so because only CCN_NONE is ever promoted.
    /// </summary>
    public static int CalculateCollideNext(TrackSegment CurrentSegment, ref Vector2 v, ref Vector3 LastPosition, ref Vector3 NextPosition, ref Vector3 BounceNormal, float bounceVPercent)
    {
        // Fills the static hits buffer that the loop below reads.
        int hitCount = Instance.WallHitTest(CurrentSegment, LastPosition, NextPosition);
        int maxBounces = 20;
        int status = CCN_NONE;

        while (hitCount > 0 && maxBounces > 0)
        {
            if (status == CCN_NONE)
                status = CCN_SOLID;
            --maxBounces;

            Vector2 result = Vector2.zero;
            Vector2 begin = Vector2.zero;
            Vector2 end = Vector2.zero;
            Wall wall = new Wall();
            float minDist = float.MaxValue;
            for (int i = 0; i < hitCount; ++i)
            {
                var w = hits[i];

                Vector2 t = w.Begin;
                Vector2 u = w.End;
                Vector2 f = BRIVETOMath.FindIntersection(LastPosition.ToVector2(), NextPosition.ToVector2(), t, u);
                float dist = (f - LastPosition.ToVector2()).magnitude;
                if (dist < minDist)
                {
                    result = f;
                    minDist = dist;
                    wall = w;
                    begin = t;
                    end = u;
                }
            }

            float moveDist = (result - LastPosition.ToVector2()).magnitude;
            if (moveDist > delta)
                moveDist = delta;

            // Velocity and bounce state change only when ProjectUp returns true for the nearest
            // wall. White and blue bumpers hand back a bounce normal; other walls reflect the
            // velocity, scaled by bounceVPercent.
            if (wall.ProjectUp(MainScript.delta, ref NextPosition))
            {
                if (wall._Type == Wall.WT_BUMPER_WHITE || wall._Type == Wall.WT_BUMPER_BLUE)
                {
                    status = CCN_BOUNCE;
                    BounceNormal = wall.BeginRight;
                }
                else
                {
                    v = BRIVETOMath.Reflect(begin, end, v, bounceVPercent);                    
                }
            }

            // Restarts the next test from the hit point moved delta along the wall normal, keeping
            // the old height, so the same crossing is not found again.
            LastPosition = (result + wall.Normal * MainScript.delta).ToVector3(LastPosition.y);
            hitCount = Instance.WallHitTest(CurrentSegment, LastPosition, NextPosition);
        }
        return status;
    }

    /// <summary>
    /// Flag values passed to the Windows SetThreadExecutionState call in Start and
    /// OnApplicationQuit.
    /// </summary>
    [Flags]
    enum EXECUTION_STATE : uint
    {
        ES_AWAYMODE_REQUIRED = 0x00000040,
        ES_CONTINUOUS = 0x80000000,
        ES_DISPLAY_REQUIRED = 0x00000002,
        ES_SYSTEM_REQUIRED = 0x00000001
    }

    [DllImport("kernel32.dll")]
    static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE esFlags);

}
