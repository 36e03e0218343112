using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A car on the course. The local player's racer takes the arrow keys and a bot steers for the AI
/// target a few segments ahead; both drive plain speed, heading and drag physics over the track
/// segments. Every racer, remote ones included, follows its segment to count laps.
/// </summary>
public class Racer : Photon.MonoBehaviour
{
    public static List<Racer> Racers = new List<Racer>();

    #region Driving Constants
    private const float Acceleration = 30f;
    private const float MaxSpeed = 45f;
    private const float BrakeAcceleration = 45f;
    private const float MaxReverseSpeed = 10f;
    private const float TurnRate = 160f; // degrees a second at full steer
    private const float FullTurnSpeed = 10f; // below this speed steering turns less
    private const float Grip = 6f; // share of the sideways speed lost each second
    private const float Gravity = 30f;
    private const float MaxClimb = 40f;
    private const float StickHeight = 0.5f; // a grounded racer keeps to a track that falls away less than this in a frame
    private const float BoostSpeed = 65f;
    private const float SandDrag = 1.5f;
    private const float WallBounce = 0.3f;
    private const float BumperSpeed = 15f;
    private const float FallDepth = 4f; // how far below the track a racer falls before it respawns
    private const float ItemRate = 0.5f;
    private const float SlideSteer = 0.75f;
    private const float SlideSpeed = 20f;
    private const float SlideTime = 0.4f; // seconds of hard turning for each SlidePower level
    private const float SlideBoost = 5f;
    private const int AILookAhead = 4;
    private const float AISpread = 0.06f;
    private const float AISteerAngle = 20f;
    private const float AIStuckTime = 5f;
    private const float CameraDistance = 12f;
    private const float CameraHeight = 5f;
    #endregion

    public bool IsAI;
    public int Type;
    public int BotID;
    public int RawLap;
    public int CurrentSegment;
    public float PercentComplete;
    public float FinishTime;
    public int RacePlace;
    public float ItemPower;
    public int SlidePower;

    private bool _IsMe;
    private bool _OnTrack;
    private TrackSegment _Segment;
    private Vector3 _Velocity;
    private float _VerticalSpeed;
    private bool _Grounded = true;
    private float _GroundHeight;
    private Vector3 _Normal = Vector3.up;
    private int _Surface;
    private float _SlideTime;
    private TrackChunk _ItemChunk;
    private float _StuckTime;
    private int _BestProgress;

    private static int _Focus;
    private static bool _FocusAccelerate;

    /// <summary>
    /// The lap being driven: lap 1 until the start line is first crossed, past TotalLaps once
    /// finished.
    /// </summary>
    public int CurrentLap
    {
        get { return Mathf.Max(RawLap, 1); }
    }

    public void SetMe(bool me)
    {
        _IsMe = me;
    }

    /// <summary>
    /// With no racer of the local player's, the camera follows one racer; accelerate moves it on
    /// to the next.
    /// </summary>
    public static void UpdateFocus()
    {
        if (Racers.Count == 0)
            return;

        bool accelerate = Input.GetAxis("Vertical") > 0;
        if (accelerate && !_FocusAccelerate)
            ++_Focus;
        _FocusAccelerate = accelerate;

        _Focus %= Racers.Count;
        Racers[_Focus].Follow();
    }

    private void Start()
    {
        Racers.Add(this);
        _GroundHeight = transform.position.y;

        if (MainScript.Instance.HeadlightsOn)
        {
            GameObject spotlight = (GameObject)Instantiate(MainScript.Instance.SpotlightPrefab);
            spotlight.transform.parent = transform;
            spotlight.transform.localPosition = Vector3.up;
            spotlight.transform.localRotation = Quaternion.identity;
        }
    }

    private void OnDestroy()
    {
        Racers.Remove(this);
    }

    private void Update()
    {
        if (PhotonNetwork.connected && photonView.owner != null && photonView.owner.customProperties["RacerType"] != null)
            Type = (int)photonView.owner.customProperties["RacerType"];

        if (MainScript.Instance.RaceState != MainScript.RS_DURING)
            return;

        if (_IsMe)
        {
            Drive(Input.GetAxis("Vertical"), Input.GetAxis("Horizontal"), Time.deltaTime);
        }
        else if (IsAI)
        {
            float throttle, steer;
            Steer(out throttle, out steer);
            // A bot that has finished rolls to a stop.
            if (FinishTime > 0)
                throttle = 0;
            else
                CheckStuck(Time.deltaTime);
            Drive(throttle, steer, Time.deltaTime);
        }
        else
        {
            // A remote racer is moved by its owner; here it only keeps its laps.
            TrackSegment segment = MainScript.Instance.GetSegment(transform.position, CurrentSegment);
            if (segment.order >= 0)
                UpdateProgress(segment);
        }
    }

    private void LateUpdate()
    {
        if (_IsMe)
            Follow();
    }

    private void Follow()
    {
        Vector3 forward = Flat(transform.forward);
        Transform view = Camera.main.transform;
        view.position = transform.position - forward * CameraDistance + Vector3.up * CameraHeight;
        view.LookAt(transform.position + Vector3.up);
    }

    private static Vector3 Flat(Vector3 v)
    {
        v.y = 0;
        if (v.sqrMagnitude < 0.000001f)
            return Vector3.forward;
        return v.normalized;
    }

    /// <summary>
    /// Heads for the AI target a few segments ahead, each bot on its own line across the road, and
    /// lifts off the throttle when the target is far to one side.
    /// </summary>
    private void Steer(out float throttle, out float steer)
    {
        throttle = 1;
        steer = 0;
        if (!_OnTrack)
            return;

        TrackChunk chunk = MainScript.Instance.GetChunk(_Segment.ChunkX, _Segment.ChunkY);
        Vector3 target = chunk.GetOffsetSegment(_Segment, AILookAhead).GetAITargetPoint((BotID - 1.5f) * AISpread);
        Vector3 to = target - transform.position;
        Vector3 forward = Flat(transform.forward);
        float angle = BRIVETOMath.AngleDeltaDegrees(Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg, Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg);

        steer = Mathf.Clamp(angle / AISteerAngle, -1f, 1f);
        if (Mathf.Abs(angle) > 60)
            throttle = 0;
    }

    /// <summary>
    /// A bot that makes no progress for a while is put back on the track.
    /// </summary>
    private void CheckStuck(float dt)
    {
        int progress = RawLap * MainScript.Instance.NumSegments + CurrentSegment;
        if (progress > _BestProgress)
        {
            _BestProgress = progress;
            _StuckTime = 0;
        }
        else
        {
            _StuckTime += dt;
            if (_StuckTime > AIStuckTime && _OnTrack)
                Respawn();
        }
    }

    private void Drive(float throttle, float steer, float dt)
    {
        if (dt <= 0)
            return;

        Vector3 position = transform.position;
        Vector3 forward = Flat(transform.forward);

        if (_Grounded)
        {
            float forwardSpeed = Vector3.Dot(_Velocity, forward);
            forward = Quaternion.AngleAxis(steer * TurnRate * Mathf.Clamp(forwardSpeed / FullTurnSpeed, -1f, 1f) * dt, Vector3.up) * forward;

            float speed = Vector3.Dot(_Velocity, forward);
            Vector3 side = _Velocity - forward * speed;

            if (throttle < 0 && speed > 0)
                speed += throttle * BrakeAcceleration * dt;
            else if (throttle > 0 || speed > -MaxReverseSpeed)
                speed += throttle * Acceleration * dt;
            speed -= speed * (Acceleration / MaxSpeed) * dt;

            if (_Surface == TrackSegment.SegmentVertexInfo.TS_SAND)
                speed -= speed * SandDrag * dt;
            if (_Surface == TrackSegment.SegmentVertexInfo.TS_BOOST && speed < BoostSpeed)
                speed = BoostSpeed;

            // Turning hard at speed builds the slide; straightening spends it as a burst.
            if (Mathf.Abs(steer) >= SlideSteer && speed >= SlideSpeed)
            {
                _SlideTime += dt;
                SlidePower = Mathf.Min(3, (int)(_SlideTime / SlideTime));
            }
            else if (Mathf.Abs(steer) < SlideSteer)
            {
                speed += SlidePower * SlideBoost;
                SlidePower = 0;
                _SlideTime = 0;
            }

            _Velocity = forward * speed + side * Mathf.Max(0, 1 - Grip * dt);
        }

        Vector3 next = position + _Velocity * dt;
        _VerticalSpeed -= Gravity * dt;
        next.y = position.y + _VerticalSpeed * dt;

        if (_OnTrack)
        {
            Vector3 last = position;
            Vector3 bounceNormal = Vector3.zero;
            if (MainScript.CalculateCollideNext(_Segment, ref _Velocity, ref last, ref next, ref bounceNormal, WallBounce) == MainScript.CCN_BOUNCE)
            {
                Vector3 normal = Flat(bounceNormal);
                _Velocity += normal * (Mathf.Max(0, -Vector3.Dot(_Velocity, normal)) * 2 + BumperSpeed);
            }
        }

        bool grounded = _Grounded;
        _Grounded = false;
        TrackSegment segment = MainScript.Instance.GetSegment(next, CurrentSegment);
        if (segment.order >= 0 && segment.Contains(next) == TrackSegment.TSC_INSIDE)
        {
            int strip;
            Vector2 uv = segment.GetUV(next, out strip);
            _GroundHeight = segment.GetHeight(next);

            // Over a hole there is no ground to land on.
            if (segment.GetTextureIndex(strip) >= 0 && (next.y <= _GroundHeight || grounded && next.y <= _GroundHeight + StickHeight))
            {
                _VerticalSpeed = Mathf.Min((_GroundHeight - position.y) / dt, MaxClimb);
                next.y = _GroundHeight;
                _Grounded = true;
                _Surface = segment.GetTrackTypeFromUV(uv);
                _Normal = segment.GetNormal(next);
            }
            UpdateProgress(segment);
        }

        transform.position = next;
        // Tilted to the track, the nose keeps its heading over the ground.
        transform.rotation = Quaternion.LookRotation(forward - Vector3.up * (Vector3.Dot(forward, _Normal) / _Normal.y), _Normal);

        if (_OnTrack)
            UpdateItems(dt);

        if (!_Grounded && next.y < _GroundHeight - FallDepth && _OnTrack)
            Respawn();
    }

    /// <summary>
    /// Puts the racer back at the respawn point at or behind the last segment it was on.
    /// </summary>
    private void Respawn()
    {
        TrackSegment segment = MainScript.Instance.GetRespawnSegment(_Segment);
        Vector3 point = segment.GetRespawnPoint();
        transform.position = point;
        transform.rotation = Quaternion.LookRotation(segment.GetForward(), Vector3.up);
        _Velocity = Vector3.zero;
        _VerticalSpeed = 0;
        _Grounded = true;
        _GroundHeight = point.y;
        _Normal = Vector3.up;
        _SlideTime = 0;
        SlidePower = 0;
        _StuckTime = 0;
        UpdateProgress(segment);
        _BestProgress = RawLap * MainScript.Instance.NumSegments + CurrentSegment;
    }

    /// <summary>
    /// Orders run from 0 just past the start line up to the start chunk's last segment, so a jump
    /// of more than half the course between frames is a crossing of the line.
    /// </summary>
    private void UpdateProgress(TrackSegment segment)
    {
        _Segment = segment;
        if (!_OnTrack)
        {
            _OnTrack = true;
            CurrentSegment = segment.order;
            return;
        }
        if (FinishTime > 0)
            return;

        int count = MainScript.Instance.NumSegments;
        int step = segment.order - CurrentSegment;
        CurrentSegment = segment.order;
        if (step < -count / 2)
            NextLap();
        else if (step > count / 2)
            --RawLap;

        PercentComplete = Mathf.Clamp01(((RawLap - 1) * count + CurrentSegment) / (float)(count * MainScript.Instance.TotalLaps));
    }

    private void NextLap()
    {
        ++RawLap;

        TrackChunk chunk = MainScript.StartChunk;
        if (_IsMe)
        {
            chunk.SetAllChunkAlphas(1);
        }
        else if (IsAI)
        {
            do
            {
                if (chunk.GivesItem)
                    chunk.SetGlowAlphaForBot(BotID, 1);
                chunk = chunk.Next;
            } while (chunk != MainScript.StartChunk);
        }

        if (RawLap > MainScript.Instance.TotalLaps)
        {
            FinishTime = MainScript.Instance.RaceTime;
            if (_IsMe)
            {
                if (PhotonNetwork.connected)
                {
                    ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
                    properties["RaceFinishTime"] = (double)FinishTime;
                    photonView.owner.SetCustomProperties(properties);
                }
                MainScript.Instance.OnFinish();
            }
        }
    }

    /// <summary>
    /// Items build up while the racer drives a run of item chunks that still glows for it; the run
    /// goes dark for it once it leaves, until its next lap.
    /// </summary>
    private void UpdateItems(float dt)
    {
        TrackChunk chunk = MainScript.Instance.GetChunk(_Segment.ChunkX, _Segment.ChunkY);
        if (_ItemChunk != null && (!chunk.GivesItem || chunk.EndSegmentIndex != _ItemChunk.EndSegmentIndex))
        {
            if (_IsMe)
                _ItemChunk.GlowAlpha = 0;
            else
                _ItemChunk.SetGlowAlphaForBot(BotID, 0);
            _ItemChunk = null;
        }

        if (chunk.GivesItem && (_IsMe ? chunk.GlowAlpha : chunk.GetGlowAlphaForBot(BotID)) > 0)
        {
            ItemPower += ItemRate * dt;
            _ItemChunk = chunk;
        }
    }
}
