/*
 * TrackChunk holds a run of consecutive track segments, their combined bounding box and grid cell,
 * and links to neighbouring chunks through Next and Previous. Segments arrive through
 * AddTrackSegment; StitchTrackSegments, GenerateWalls and GenerateMeshes then build normals, walls
 * and scene objects, and DestroyMeshes removes them. The item and glow setters walk Previous and
 * Next out to the chunks whose first segment has SegmentStart and whose last has SegmentEnd, so
 * one call updates the whole marked span. Lookups use each segment's order, a track-wide index, to
 * move between chunks, and SetAllChunkAlphas expects Next to lead back round to this chunk.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackChunk : System.IComparable<TrackChunk> {

    // Stores which tiles are walls
    private List<GameObject> _Blocks = new List<GameObject>();

    // String of track pieces that make up this chunk
    private List<TrackSegment> trackSegments = new List<TrackSegment>();

    // Bounding box
    private Vector2 _Min = new Vector2(float.MaxValue, float.MaxValue);
    private Vector2 _Max = new Vector2(float.MinValue, float.MinValue);
    private bool _GivesItem;

    // Cache distance from start to help sorting
    public int ChunkOrder;
    private GameObject _WallMesh;
    private GameObject _TrackMesh;
    private GameObject _GlowMesh;
    public TrackChunk Next;
    public TrackChunk Previous;

    private int _GridX;
    private int _GridY;

    /// <summary>
    /// Example: if B's first segment has SegmentStart, D's last has SegmentEnd and C lies between,
    /// setting this on C also sets B and then D.
    /// </summary>
    public bool GivesItem {
        get { return _GivesItem; }
        set {
            _GivesItem = value;

            TrackChunk nextChunk = this;
            while (!nextChunk.FirstSegment.SegmentStart) {
                // Track the start
                nextChunk = nextChunk.Previous;
                nextChunk._GivesItem = value;
            }

            nextChunk = this;
            while (!nextChunk.LastSegment.SegmentEnd) {
                // Track the End
                nextChunk = nextChunk.Next;
                nextChunk._GivesItem = value;
            }
        }
    }

    /// <summary>
    /// Starts from Next and stops on returning to this chunk; chunks without an item have no glow
    /// mesh, so they are skipped.
    /// </summary>
    public void SetAllChunkAlphas(float alpha) {
        var nextChunk = Next;
        if (GivesItem)
        {
            _GlowMesh.GetComponent<Glow>().Alpha = alpha;
        }
        while (nextChunk != this) {
            if (nextChunk.GivesItem)
            {
                nextChunk._GlowMesh.GetComponent<Glow>().Alpha = alpha;
            }
            nextChunk = nextChunk.Next;
        }
    }

    /// <summary>
    /// GenerateMeshes only creates a glow mesh when GivesItem is true, so GivesItem must be set
    /// before meshes are built for this span walk to find a mesh on every chunk.
    /// </summary>
    public float GoodPercent {
        set {
            if (!GivesItem) {
                return;
            }

            _GlowMesh.GetComponent<Glow>().GoodPercent = value;

            TrackChunk nextChunk = this;
            while (!nextChunk.FirstSegment.SegmentStart) {
                // Track the start
                nextChunk = nextChunk.Previous;
                nextChunk._GlowMesh.GetComponent<Glow>().GoodPercent = value;
            }

            nextChunk = this;
            while (!nextChunk.LastSegment.SegmentEnd) {
                // Track the End
                nextChunk = nextChunk.Next;
                nextChunk._GlowMesh.GetComponent<Glow>().GoodPercent = value;
            }
        }
    }

    /// <summary>
    /// Reads only this chunk's glow, since the setter keeps every chunk of the span in step.
    /// </summary>
    public float GetGlowAlphaForBot(int BotID) {
        if (!GivesItem) {
            return 0;
        }
        return _GlowMesh.GetComponent<Glow>().BotAlpha(BotID);
    }

    /// <summary>
    /// Same span walk as GivesItem, applied to one bot's alpha on each chunk's glow.
    /// </summary>
    public void SetGlowAlphaForBot(int BotID, float alpha) {
        if (!GivesItem) {
            return;
        }

        _GlowMesh.GetComponent<Glow>().SetBotAlpha(BotID, alpha);

        TrackChunk nextChunk = this;
        while (!nextChunk.FirstSegment.SegmentStart) {
            // Track the start
            nextChunk = nextChunk.Previous;
            nextChunk._GlowMesh.GetComponent<Glow>().SetBotAlpha(BotID, alpha);
        }

        nextChunk = this;
        while (!nextChunk.LastSegment.SegmentEnd) {
            // Track the End
            nextChunk = nextChunk.Next;
            nextChunk._GlowMesh.GetComponent<Glow>().SetBotAlpha(BotID, alpha);
        }
    }

    /// <summary>
    /// Reads 0 for chunks without an item; the setter pushes the value across the whole span.
    /// </summary>
    public float GlowAlpha {
        get {
            if (!GivesItem) {
                return 0;
            }
            return _GlowMesh.GetComponent<Glow>().Alpha;
        }
        set {
            if (!GivesItem) {
                return;
            }
            _GlowMesh.GetComponent<Glow>().Alpha = value;

            TrackChunk nextChunk = this;
            while (!nextChunk.FirstSegment.SegmentStart) {
                // Track the start
                nextChunk = nextChunk.Previous;
                nextChunk._GlowMesh.GetComponent<Glow>().Alpha = value;
            }

            nextChunk = this;
            while (!nextChunk.LastSegment.SegmentEnd) {
                // Track the End
                nextChunk = nextChunk.Next;
                nextChunk._GlowMesh.GetComponent<Glow>().Alpha = value;
            }
        }
    }

    /// <summary>
    /// Follows Next to the chunk that closes the span and returns that last segment's track-wide
    /// order.
    /// </summary>
    public int EndSegmentIndex {
        get {
            var chunk = this;

            while (!chunk.LastSegment.SegmentEnd) {
                chunk = chunk.Next;
            }

            return chunk.LastSegment.order;
        }
    }

    public Vector2 Min {
        get {
            return _Min;
        }
    }

    public Vector2 Max {
        get {
            return _Max;
        }
    }

    /// <summary>
    /// Each segment is read out, changed and written back, so the list entry carries the new chunk
    /// cell.
    /// </summary>
    public int GridX {
        get { return _GridX; }
        set {
            _GridX = value;
            for (int i = 0; i < trackSegments.Count; i++) {
                TrackSegment t = trackSegments[i];
                t.ChunkX = _GridX;
                trackSegments[i] = t;
            }
        }
    }
    public int GridY {
        get { return _GridY; }
        set {
            _GridY = value;
            for (int i = 0; i < trackSegments.Count; i++) {
                TrackSegment t = trackSegments[i];
                t.ChunkY = _GridY;
                trackSegments[i] = t;
            }
        }
    }

    /// <summary>
    /// Sorts ascending by ChunkOrder; a null other throws.
    /// </summary>
    public int CompareTo(TrackChunk other) {
        return ChunkOrder.CompareTo(other.ChunkOrder);
    }

    /// <summary>
    /// Example with NumSegments 100: order 98, offset 5 gives 103, wrapped to 3; the search moves
    /// Previous while 3 is below a chunk's first order, then Next while it is above its last, and
    /// returns index 3 minus that chunk's first order. This assumes orders within a chunk are
    /// contiguous and increasing.
    /// </summary>
    public TrackSegment GetOffsetSegment(TrackSegment current, int offset) {
        if (current.order < 0) {
            return trackSegments[0];
        }

        var adjustedOrder = current.order;
        adjustedOrder += offset;

        // Repeated adding covers offsets beyond one lap: order 2, offset -250 gives -248, -148,
        // -48, then 52.
        while (adjustedOrder < 0) {
            adjustedOrder += MainScript.Instance.NumSegments;
        }

        adjustedOrder %= MainScript.Instance.NumSegments;


        var chunk = this;

        while (adjustedOrder < chunk.FirstSegment.order) {
            chunk = chunk.Previous;
        }

        while (adjustedOrder > chunk.LastSegment.order) {
            chunk = chunk.Next;
        }

        adjustedOrder -= chunk.FirstSegment.order;


        return chunk.trackSegments[adjustedOrder];
    }

    /// <summary>
    /// Example: box (0,0)-(10,10) plus a segment spanning (-2,3)-(12,8) grows to (-2,0)-(12,10).
    /// </summary>
    public void AddTrackSegment(TrackSegment ts) {
        ts.ChunkX = GridX;
        ts.ChunkY = GridY;

        trackSegments.Add(ts);
        var min = ts.Min;
        var max = ts.Max;
        if (min.x < Min.x) {
            _Min.x = min.x;
        }
        if (min.y < Min.y) {
            _Min.y = min.y;
        }
        if (max.x > Max.x) {
            _Max.x = max.x;
        }
        if (max.y > Max.y) {
            _Max.y = max.y;
        }
    }

    /// <summary>
    /// Throws on an empty chunk; the setter replaces the stored entry in place.
    /// </summary>
    public TrackSegment LastSegment {
        get { return trackSegments[trackSegments.Count - 1]; }
        set { trackSegments[trackSegments.Count - 1] = value; }
    }

    public TrackSegment FirstSegment {
        get { return trackSegments[0]; }
        set { trackSegments[0] = value; }
    }

    /// <summary>
    /// Each segment is stitched to its predecessor, which for the first one is Previous's last
    /// segment, so Previous must be linked and filled first. Both sides are written back because
    /// StitchNormals runs on a copy of prev and changes cur by reference.
    /// </summary>
    public void StitchTrackSegments() {
        for (int i = 0; i < trackSegments.Count; i++) {
            TrackSegment prev;
            if (i == 0) {
                prev = Previous.LastSegment;
            }
            else {
                prev = trackSegments[i - 1];
            }
            var cur = trackSegments[i];
            prev.StitchNormals(ref cur);
            trackSegments[i] = cur;
            if (i == 0) {
                Previous.LastSegment = prev;
            }
            else {
                trackSegments[i - 1] = prev;
            }
        }
    }

    public void GenerateWalls() {
        for (int i = 0; i < trackSegments.Count; i++) {
            var ts = trackSegments[i];
            ts.GenerateAndAddWalls();
            trackSegments[i] = ts;
        }
    }

    /// <summary>
    /// The order hint becomes a local index clamped into range. Example: hint 57 with first order
    /// 50 gives 7, clamped to 4 in a chunk of 5 segments.
    /// </summary>
    public TrackSegment GetSegment(Vector3 position, int current) {
        current -= FirstSegment.order;
        if (current < 0) {
            current = 0;
        }

        if (current >= trackSegments.Count) {
            current = trackSegments.Count - 1;
        }

        var result = trackSegments[current].Contains(position);
        var wrapped = false;
        var saftey = trackSegments.Count + 1;

        // Inside, left and right end the search; start steps back one segment and end steps forward
        // one. Other values match none of the branches and only use up the safety count.
        while (result != TrackSegment.TSC_INSIDE &&
            result != TrackSegment.TSC_LEFT &&
            result != TrackSegment.TSC_RIGHT)
        {
            // After Count + 1 lookups without a match, gives up and returns the first segment.
            if (saftey < 0)
            {
                Debug.LogError("GetSegment Saftey");
                return trackSegments[0];
            }
            if (result == TrackSegment.TSC_START) {
                current--;
            }

            if (result == TrackSegment.TSC_END) {
                current++;
            }

            // One wrap round the chunk is allowed; a second wrap means no segment matched, so the
            // first is returned.
            if (current < 0) {
                if (wrapped) {
                    return trackSegments[0];
                }
                wrapped = true;
                current += trackSegments.Count;
            }

            if (current >= trackSegments.Count) {
                if (wrapped) {
                    return trackSegments[0];
                }
                wrapped = true;
                current -= trackSegments.Count;
            }

            result = trackSegments[current].Contains(position);
            saftey--;
        }
        return trackSegments[current];
    }

    /// <summary>
    /// Wall and track meshes are always built; the glow mesh only when GivesItem is set, which the
    /// glow setters depend on.
    /// </summary>
    public void GenerateMeshes(GameObject TrackPrefab, GameObject WallPrefab, GameObject GlowPrefab) {
        _WallMesh = (GameObject)Object.Instantiate(WallPrefab);
        _WallMesh.GetComponent<Walls>().GenerateWalls(trackSegments);

        _TrackMesh = (GameObject)Object.Instantiate(TrackPrefab);
        _TrackMesh.GetComponent<Track>().GenerateGeometryFromSegments(trackSegments);

        if (GivesItem) {
            _GlowMesh = (GameObject)Object.Instantiate(GlowPrefab);
            _GlowMesh.GetComponent<Glow>().GenerateGeometryFromSegments(trackSegments);
        }
    }

    /// <summary>
    /// _WallMesh stands in for all three meshes, since GenerateMeshes creates them together.
    /// </summary>
    public void DestroyMeshes() {
        if (_WallMesh) {
            Object.Destroy(_WallMesh);
            Object.Destroy(_TrackMesh);
            Object.Destroy(_GlowMesh);

            _WallMesh = _TrackMesh = _GlowMesh = null;
        }


        // Blocks are destroyed whether or not meshes exist, and the list is cleared so a repeat
        // call does not destroy them again.
        for (int i = 0; i < _Blocks.Count; i++) {
            Object.Destroy(_Blocks[i]);
        }
        _Blocks.Clear();
    }

    /// <summary>
    /// The chunk takes the block to destroy it later in DestroyMeshes.
    /// </summary>
    public void AddBlock(GameObject block) {
        _Blocks.Add(block);
    }

    /// <summary>
    /// Scans every segment rather than trusting the last one; returns -1 for an empty chunk.
    /// </summary>
    public int HighestOrder() {
        var o = -1;
        for (int i = 0; i < trackSegments.Count; i++) {
            if (trackSegments[i].order > o) {
                o = trackSegments[i].order;
            }
        }

        return o;
    }
}
