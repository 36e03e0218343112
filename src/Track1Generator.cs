/*
 * Builds one procedurally generated, closed race circuit from a seed and returns that seed.
 * GenerateTrack resets scene and MainScript state and seeds UnityEngine.Random. It then runs a
 * self-avoiding random walk on an integer grid, where a shortest-distance flood fill keeps every
 * step able to get back to the cell behind the start, and records each step as forward (-1), right
 * (-2) or left (-3). Each move, or run of moves, then becomes a chunk: GenerateStartLine makes the
 * first one, and each later generator reads the previous chunk's last segment, links a new
 * TrackChunk after it and registers it with MainScript.AddChunk. Straights draw their variant from
 * per-track bags held in the Sequence fields, and the last chunk is linked back to the start chunk
 * before MainScript processes the ring.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The generator keeps state: the three variant bags and their read positions live on the object,
/// so calls to GenerateTrack on the same instance share them. The static Instance is one such
/// object, and the public constructor can make independent ones.
/// </summary>
public class Track1Generator
{
    public const float TrackSegmentWidth = 4.5f;
    /// <summary>
    /// Along-track length of one segment. In this code only GenerateStartLine reads this constant;
    /// the other generators write the literal 4.5 in their spacing and 4.5f * 10 for the 45-unit
    /// width, so changing it here alone would only alter the start line.
    /// </summary>
    public const float TrackSegmentLength = 4.5f;
    /// <summary>
    /// Lane count. Segments are built with TrackDefaultLanes + 1 = 11 edge vertices each, and the
    /// pattern-driven generators use 11-entry arrays to match. Several lane tests below, such as
    /// TrackDefaultLanes - 1 - Difficulty, are written against this value.
    /// </summary>
    public const int TrackDefaultLanes = 10;
    /// <summary>
    /// AITargetPercent given to every start-line segment. The straight generators use p' = 0.25 + p
    /// / 2, whose fixed point is also 0.5, so a run of straights drifts back to this value after a
    /// turn has pulled it aside.
    /// </summary>
    public const float SmoothPercent = .5f;

    /// <summary>
    /// Created once by the static constructor and returned by Instance.
    /// </summary>
    private static readonly Track1Generator _instance;
    //random destination variables
    private int[] ShortSequence = null;
    /// <summary>
    /// Each Sequence array is one bag of variant numbers for its length class, and the matching
    /// index points at the next entry to consume. A null array means no bag has been drawn for the
    /// current track yet. GenerateTrack nulls all three and zeroes the indices, so the picks for a
    /// seed do not depend on an earlier track.
    /// </summary>
    private int _ShortIndex = 0;
    private int[] MidSequence = null;
    private int _MidIndex = 0;
    private int[] LongSequence = null;
    private int _LongIndex = 0;

    public Track1Generator() { }

    /// <summary>
    /// A static constructor runs before the type is first used, so Instance is already set on its
    /// first read.
    /// </summary>
    static Track1Generator()
    {
        _instance = new Track1Generator();
    }

    public static Track1Generator Instance
    {
        get
        {
            return _instance;
        }
    }


    /// <summary>
    /// Generates the track for the given seed (-1 picks a random seed) and returns the seed used.
    /// </summary>
    public int GenerateTrack(int seed)
    {
        //reset before everything
        MainScript.Instance.SunLight.transform.rotation = Quaternion.Euler(new Vector3(35, 183, 247));
        // Sun angle and colour are set to fixed daytime values, together with the water,
        // headlights and skybox below. This way the track starts from the same lighting state
        // whatever an earlier track left behind.
        MainScript.Instance.SunLight.GetComponent<Light>().color = new Color(1, 1, 1);

        MainScript.Instance.NightWater.SetActive(false);
        MainScript.Instance.DayWater.SetActive(true);
        MainScript.Instance.HeadlightsOn = false;

        // Below, GridChunkSize is set to 67.5. That equals 15 × 4.5, the length of the 15-segment
        // start-line and short chunks, and is twice the 33.75 radius at which the middle lane runs
        // through the 90-degree turns.
        RenderSettings.skybox = MainScript.Instance.Track1Skybox;
        //set grid
        MainScript.GridChunkSize = 67.5f;

        // ClearTrack runs before Random is seeded, so any random draws it makes cannot shift the
        // sequence that the seed controls below.
        MainScript.Instance.ClearTrack();

        // -1 means no seed was requested. The generated value is what this method returns, so a
        // caller can pass it back later to rebuild the same circuit.
        if (seed == -1)
        {//generate a seed as usual.
            seed = MainScript.GenerateRandomSeed();
        }
        // The Random.Range draws in the grid walk and in the chunk choices below all follow from
        // this seed.
        UnityEngine.Random.seed = seed;
        //clear chunk grid
        MainScript.TrackChunkGrid = new TrackChunk[MainScript.TrackGridSize, MainScript.TrackGridSize];
        MainScript.StartChunk = null;
        // Bags are reset per track. Without this, bag entries left over from the previous track
        // would change which straight variants this seed produces.
        LongSequence = MidSequence = ShortSequence = null;
        _LongIndex = _MidIndex = _ShortIndex = 0;

        {//track 1 generation
            // Walk grid cell values: 0 is free and unreached, and a positive value is the
            // flood-fill distance to current, where current itself is 1. Negative values are taken
            // cells: -1 for the start cell, -4 for the walk's head, and -1, -2 or -3 for a cell
            // the walk left by a forward, right or left move.
            int[,] grid = new int[30, 30];
            // maxSize 21 bounds three things at once: the square that SetGridToValue clears per
            // attempt, the move count the inner loop allows, and the distance budget that
            // ValidMove enforces.
            int maxSize = 21;
            List<int> moves = new List<int>();
            // counter counts fallback steps in the move search. Its final value also tells the
            // closing step and the outer do-while whether the attempt dead-ended (4).
            int counter = 0;
            // Reused three-slot buffer holding the forward, right and left candidates of the
            // current step, in that order. A move's slot is therefore also its code: slot k is
            // recorded as -1 - k.
            GridCoord[] neighbors = new GridCoord[3];

            // Each pass is one attempt at a closed loop. The do-while repeats while the attempt
            // neither dead-ended nor reached maxSize moves. A loop that closes in fewer than 21
            // moves is discarded and walked again, with Random continuing its sequence rather than
            // restarting.
            do
            {
                // Moves and the grid are reset per attempt. numMoves is also redeclared per
                // attempt, so inside the inner loop it equals moves.Count.
                moves.Clear();
                SetGridToValue(ref grid, 0, maxSize);
                //setup start variables
                GridCoord start = new GridCoord(maxSize / 2, maxSize / 2);
                // Three cells in a column fix the shape: current (10, 9), start (10, 10) and next
                // (10, 11) for maxSize 21. The walk starts at next, heading +y away from start,
                // and must end on current, so that current → start → next closes the circuit. No
                // move is recorded for the start cell itself.
                GridCoord current = new GridCoord(maxSize / 2, maxSize / 2 - 1);
                GridCoord next = new GridCoord(maxSize / 2, maxSize / 2 + 1);
                GridCoord last = start;
                // Marking start as taken keeps both the flood fill and ValidMove from routing
                // through it.
                grid[start.x, start.y] = -1;

                int numMoves = 0;

                // The walk ends when the head reaches current, which closes the loop, or when the
                // move count passes maxSize.
                while ((next.x != current.x || next.y != current.y) && moves.Count <= maxSize)
                {
                    // The head is marked -4 before the flood fill, so distances back to current
                    // are measured around it. A candidate is then accepted only if it can still
                    // reach current without crossing the cell the walk is leaving.
                    grid[next.x, next.y] = -1 - 3;

                    // Distances are rebuilt every step because the path grew. Clearing only
                    // positive cells keeps every negative path mark in place.
                    ClearGridDistances(ref grid, 30);
                    ComputeGridDistances(ref grid, 30, current);
                    // The heading is the step from last to next. Right turns it with (dx, dy) →
                    // (dy, -dx) and left with (-dy, dx): heading +y, that is (0, 1), gives right =
                    // (x + 1, y) and left = (x - 1, y).
                    int deltaY = next.y - last.y;
                    int deltaX = next.x - last.x;
                    GridCoord forward = new GridCoord(next.x + deltaX, next.y + deltaY);
                    GridCoord right = new GridCoord(next.x + deltaY, next.y - deltaX);
                    GridCoord left = new GridCoord(next.x - deltaY, next.y + deltaX);
                    neighbors[0] = forward;
                    neighbors[1] = right;
                    neighbors[2] = left;
                    // The int overload of Random.Range excludes its upper bound, so this yields 0
                    // to 4.
                    int index = UnityEngine.Random.Range(0, 5);

                    //out of range picks fall back to forward, so forward is chosen ~3/5ths of the time
                    if (index >= (neighbors.Length))
                    {
                        index = 0;
                    }

                    counter = 0;
                    // When the pick is invalid, the search cycles forward → right → left → forward
                    // starting from it. Checks at counter 0 to 2 already cover all three
                    // candidates, so reaching counter 4 means none was valid. For example, a pick
                    // of right (1) tests 1, 2, 0, 1 and 2 again before stopping.
                    while (!ValidMove(ref grid, 30, neighbors[index], numMoves, maxSize) && counter < 4)
                    {
                        index++;
                        index %= neighbors.Length;
                        counter++;
                    }

                    // Dead end: the attempt stops here. Because counter stays 4, the closing step
                    // below is skipped and the outer do-while ends too, so the moves gathered so
                    // far are what gets built.
                    if (counter == 4)
                    {
                        Debug.Log("SAFTEY!");
                        break;
                    }
                    // The head's temporary -4 is replaced by the chosen move code. The cell stays
                    // blocked for later flood fills and records how the walk left it.
                    grid[next.x, next.y] = -1 - index;
                    moves.Add(-1 - index);
                    last = next;
                    next = neighbors[index];
                    numMoves++;
                }

                //lets make last one nice.
                if (counter < 4)
                {
                    // At this point next is normally current, and last is the cell before it. Of
                    // the three candidates from there, the one that lands on start is appended as
                    // the final move into the start line. The heading from current into start is
                    // +y, so this final move can be a turn or a straight, depending on how the
                    // walk arrived. If no candidate is start, nothing is appended.
                    int lastDeltaY = next.y - last.y;
                    int lastDeltaX = next.x - last.x;
                    GridCoord lastForward = new GridCoord(next.x + lastDeltaX, next.y + lastDeltaY);
                    GridCoord lastRight = new GridCoord(next.x + lastDeltaY, next.y - lastDeltaX);
                    GridCoord lastLeft = new GridCoord(next.x - lastDeltaY, next.y + lastDeltaX);

                    if (lastForward.x == start.x && lastForward.y == start.y)
                    {
                        moves.Add(-1); //forward
                    }
                    if (lastRight.x == start.x && lastRight.y == start.y)
                    {
                        moves.Add(-2); //right
                    }
                    if (lastLeft.x == start.x && lastLeft.y == start.y)
                    {
                        moves.Add(-3); //left
                    }
                }

            } while (counter != 4 && moves.Count < maxSize);

            // The start line is built and stored as StartChunk before any move is converted,
            // because every other generator begins from LastChunk.LastSegment.
            TrackChunk lastChunk = MainScript.StartChunk = GenerateStartLine();
            // Difficulty follows the move index, not the chunk count: moves 0 to 6 give 0, 7 to 13
            // give 1, and 14 onward give 2. A 180 or a mid or long straight consumes two or three
            // moves, so the number of chunks at each level varies.
            int difficulty = 0;
            for (int i = 0; i < moves.Count; i++) {
                if (i >= 7) { difficulty = 1; }
                if (i >= 14) { difficulty = 2; }
                // Two consecutive lefts become one 180 chunk pair, boosted or plain with even
                // odds, and i++ skips the second move. A single left becomes a plain or sandbar 90
                // with even odds. For example, moves -3, -3, -3 give a 180 and then a 90.
                if (moves[i] == -3)
                {
                    if (i + 1 < moves.Count && moves[i + 1] == -3)
                    {
                        if (UnityEngine.Random.Range(0, 2) == 0)
                        {
                            lastChunk = GenerateLeftBoost180(difficulty, lastChunk);
                        }
                        else
                        {
                            lastChunk = GenerateLeft180(difficulty, lastChunk);
                        }
                        i++;
                    }
                    else if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        lastChunk = GenerateLeft90(difficulty, lastChunk);
                    }
                    else
                    {
                        lastChunk = GenerateLeft90Sandbar(difficulty, lastChunk);
                    }
                }
                else if (moves[i] == -2)
                {
                    // Rights are handled exactly like lefts, including pairing two rights into one
                    // 180.
                    if (i + 1 < moves.Count && moves[i + 1] == -2)
                    {
                        if (UnityEngine.Random.Range(0, 2) == 0)
                        {
                            lastChunk = GenerateRightBoost180(difficulty, lastChunk);
                        }
                        else
                        {
                            lastChunk = GenerateRight180(difficulty, lastChunk);
                        }
                        i++;
                    }
                    else if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        lastChunk = GenerateRight90(difficulty, lastChunk);
                    }
                    else
                    {
                        lastChunk = GenerateRight90Sandbar(difficulty, lastChunk);
                    }
                }
                else if (moves[i] == -1)
                {
                    //go forward
                    if (i + 2 < moves.Count && moves[i + 1] == -1 && moves[i + 2] == -1)
                    {
                        // Three forwards in a row, with each outcome of Range(0, 3) equally
                        // likely. 2 builds a long straight covering all three moves and 1 a mid
                        // straight covering two. 0 builds a short one covering only this move, and
                        // the next iteration may group the remaining forwards again.
                        int chunkType = UnityEngine.Random.Range(0, 3);
                        if (chunkType == 2)
                        {
                            lastChunk = GenerateRandomLong(difficulty, lastChunk);
                            i = i + 2;// gotta skip next 2 cells
                        }
                        else if (chunkType == 1)
                        {
                            lastChunk = GenerateRandomMid(difficulty, lastChunk);
                            // This +1, on top of the loop's own increment, skips the second
                            // forward that the mid straight covers.
                            i = i + 1;
                        }
                        else
                        {
                            lastChunk = GenerateRandomShort(difficulty, lastChunk);
                        }
                    }
                    else if (i + 1 < moves.Count && moves[i + 1] == -1)
                    {
                        // Two forwards: the mid straight covers both moves; otherwise a short
                        // straight covers this one and the next forward is handled on its own
                        // pass.
                        int chunkType = UnityEngine.Random.Range(0, 2);
                        if (chunkType == 1)
                        {
                            lastChunk = GenerateRandomMid(difficulty, lastChunk);
                            i = i + 1;
                        }
                        else
                        {
                            lastChunk = GenerateRandomShort(difficulty, lastChunk);
                        }
                    }
                    else
                    {
                        // A lone forward, or one followed by a turn, becomes a short straight.
                        lastChunk = GenerateRandomShort(difficulty, lastChunk);
                    }
                }
            }

            //connect last to first
            lastChunk.Next = MainScript.StartChunk;
            // The Previous link completes the ring in both directions; GenerateStartLine leaves
            // the start chunk without a Previous, and this is the line that sets it.
            MainScript.StartChunk.Previous = lastChunk;
        }

        // ProcessTrackSegments is called only after the ring is closed, so MainScript receives the
        // complete circular list.
        MainScript.ProcessTrackSegments(7);

        // The returned seed is the one actually used; it differs from the argument only when -1
        // was passed.
        return seed;
    }

    /// <summary>
    /// A candidate cell is valid when three things hold: it lies inside the size × size grid, it
    /// has a positive flood distance (so it is free and still connected to current), and the walk
    /// stays under maxDist. The grid value minus 1 is the step count from the candidate to current.
    /// With currentDist 15, a candidate at distance 6 gives 15 + 6 - 1 = 20 and passes, while
    /// distance 7 gives 21 and fails for maxDist 21.
    /// </summary>
    private bool ValidMove(ref int[,] grid, int size, GridCoord move, int currentDist, int maxDist)
    {
        if (move.x < 0 || move.x >= size || move.y < 0 || move.y >= size)
            return false;
        if (grid[move.x, move.y] <= 0)
            return false;
        if ((currentDist + grid[move.x, move.y] - 1) >= maxDist)
            return false;
        return true;
    }

    /// <summary>
    /// Flood fill from start that labels every free cell reachable through free cells with its step
    /// distance plus one; start itself gets 1. Each round takes the queued cell with the smallest
    /// label, found by a linear scan, and labels its unlabelled neighbours. Every step costs one
    /// and a cell is labelled only when first reached, so labels are shortest distances. Negative
    /// cells act as walls, and free cells cut off from start keep 0, which ValidMove rejects.
    /// </summary>
    private void ComputeGridDistances(ref int[,] grid, int size, GridCoord start)
    {
        grid[start.x, start.y] = 1;

        List<GridCoord> toVisit = new List<GridCoord> { start };
        while (toVisit.Count > 0)
        {
            int min_dist = 0;
            // int.MaxValue is a sentinel. Every queued cell carries a label of at least 1, so the
            // scan finds one on each round.
            int nextDist = int.MaxValue;
            for (int i = 0; i < toVisit.Count; i++)
            {
                if (grid[toVisit[i].x, toVisit[i].y] > 0 && grid[toVisit[i].x, toVisit[i].y] < nextDist)
                {
                    min_dist = i;
                    nextDist = grid[toVisit[i].x, toVisit[i].y];
                }
            }

            List<GridCoord> neighbors = toVisit[min_dist].Neighbors(ref grid, size);
            for (int i = 0; i < neighbors.Count; i++)
            {
                // Neighbors returns only cells equal to 0, so a cell is labelled once and is never
                // queued twice.
                grid[neighbors[i].x, neighbors[i].y] = nextDist + 1;
            }
            toVisit.RemoveAt(min_dist);
            toVisit.AddRange(neighbors);
        }
    }

    /// <summary>
    /// Resets flood labels (positive values) to 0 across the size × size area and leaves the
    /// negative path marks, so the next flood fill sees only the current path as walls.
    /// </summary>
    private void ClearGridDistances(ref int[,] grid, int size)
    {
        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                //remove distance
                if (grid[i, j] > 0)
                {
                    grid[i, j] = 0;
                }
            }
        }
    }

    /// <summary>
    /// Fills the size × size square starting at (0, 0) with value; cells outside that square are
    /// left as they are.
    /// </summary>
    private void SetGridToValue(ref int[,] grid, int value, int size)
    {
        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                grid[i, j] = value;
            }
        }
    }

    /// <summary>
    /// Integer cell on the walk grid. Being a struct, it is copied on assignment, so statements
    /// like last = next or neighbors[0] = forward store independent values.
    /// </summary>
    private struct GridCoord
    {
        public int x, y;
        public GridCoord(int newX, int newY)
        {
            x = newX;
            y = newY;
        }

        /// <summary>
        /// Returns the up to four orthogonal neighbours that are in range and exactly 0. Both
        /// labelled cells and path cells are excluded, which lets ComputeGridDistances treat the
        /// path as walls and label each cell once.
        /// </summary>
        public List<GridCoord> Neighbors(ref int[,] grid, int size)
        {
            List<GridCoord> neighbors = new List<GridCoord>();
            if (x - 1 >= 0 && grid[x - 1, y] == 0)
            {
                neighbors.Add(new GridCoord(x - 1, y));
            }
            if (x + 1 < size && grid[x + 1, y] == 0)
            {
                neighbors.Add(new GridCoord(x + 1, y));
            }
            if (y - 1 >= 0 && grid[x, y - 1] == 0)
            {
                neighbors.Add(new GridCoord(x, y - 1));
            }
            if (y + 1 < size && grid[x, y + 1] == 0)
            {
                neighbors.Add(new GridCoord(x, y + 1));
            }
            return neighbors;
        }
    }

    /// <summary>
    /// Builds the next short straight from a bag of three variants. When the bag is missing or used
    /// up, it is refilled and passed to ShuffleArray until its first entry differs from the
    /// previous bag's last, so the same variant cannot repeat across a refill. For example, after a
    /// bag ending in 1, a new order starting with 1 is drawn again.
    /// </summary>
    private TrackChunk GenerateRandomShort(int Difficulty, TrackChunk LastChunk)
    {
        if (ShortSequence == null || _ShortIndex >= ShortSequence.Length)
        {
            int lastLast = -1;
            if (ShortSequence != null)
            {
                // lastLast remembers the final entry of the finished bag. On the first fill it
                // stays -1, which matches no entry, so the first order is accepted at once.
                lastLast = ShortSequence[ShortSequence.Length - 1];
            }
            else
            {
                ShortSequence = new int[3];
            }

            // Entries are rewritten as 0 to n - 1 before each shuffle, so the bag's content does
            // not depend on earlier shuffles.
            for (int i = 0; i < ShortSequence.Length; i++)
            {
                ShortSequence[i] = i;
            }

            do
            {
                BRIVETOMath.ShuffleArray(ref ShortSequence);
            } while (lastLast == ShortSequence[0]);
            _ShortIndex = 0;
        }

        int val = ShortSequence[_ShortIndex];
        _ShortIndex++;

        // 0, 1 and 2 select the thin, beach and sand-boost chunks, and whatever that generator
        // returns becomes the new tail.
        if (val == 0)
        {
            LastChunk = GenerateShortThin(Difficulty, LastChunk);
        }
        else if (val == 1)
        {
            LastChunk = GenerateShortBeach(Difficulty, LastChunk);
        }
        else if (val == 2)
        {
            LastChunk = GenerateShortSandBoost(Difficulty, LastChunk);
        }

        return LastChunk;
    }

    /// <summary>
    /// Same bag scheme as the short straights, with three mid variants: 0 for three bumps, 1 for
    /// the jump and 2 for the blocks.
    /// </summary>
    private TrackChunk GenerateRandomMid(int Difficulty, TrackChunk LastChunk)
    {
        if (MidSequence == null || _MidIndex >= MidSequence.Length)
        {
            int lastLast = -1;
            if (MidSequence != null)
            {
                lastLast = MidSequence[MidSequence.Length - 1];
            }
            else
            {
                MidSequence = new int[3];
            }

            for (int i = 0; i < MidSequence.Length; i++)
            {
                MidSequence[i] = i;
            }

            do
            {
                BRIVETOMath.ShuffleArray(ref MidSequence);
            } while (lastLast == MidSequence[0]);
            _MidIndex = 0;
        }

        int val = MidSequence[_MidIndex];
        _MidIndex++;

        if (val == 0)
        {
            LastChunk = GenerateMid3Bumps(Difficulty, LastChunk);
        }
        else if (val == 1)
        {
            LastChunk = GenerateMidJump(Difficulty, LastChunk);
        }
        else if (val == 2) {
            LastChunk = GenerateMidBlocks(Difficulty, LastChunk);
        }

        return LastChunk;
    }

    /// <summary>
    /// Same bag scheme with only two long variants. A refill must not start with the previous bag's
    /// last entry, so a bag ending in 1 is followed by 0, 1, and one ending in 0 by 1, 0. Long
    /// straights therefore strictly alternate between wavy hills and the wavy tube.
    /// </summary>
    private TrackChunk GenerateRandomLong(int Difficulty, TrackChunk LastChunk)
    {
        if (LongSequence == null || _LongIndex >= LongSequence.Length)
        {
            int lastLast = -1;
            if (LongSequence != null)
            {
                lastLast = LongSequence[LongSequence.Length - 1];
            }
            else
            {
                LongSequence = new int[2];
            }

            for (int i = 0; i < LongSequence.Length; i++)
            {
                LongSequence[i] = i;
            }

            do
            {
                BRIVETOMath.ShuffleArray(ref LongSequence);
            } while (lastLast == LongSequence[0]);
            _LongIndex = 0;
        }

        int val = LongSequence[_LongIndex];
        _LongIndex++;

        if (val == 0)
        {
            LastChunk = GenerateLongWavyHills(Difficulty, LastChunk);
        }
        else if (val == 1)
        {
            LastChunk = GenerateLongWavyTube(Difficulty, LastChunk);
        }

        return LastChunk;
    }

    /// <summary>
    /// Builds the first chunk: 15 flat straight segments centred on the world origin and running
    /// along +z, whose last segment carries the checker surface. It reads no previous chunk, which
    /// is why it is the generator used first. It leaves the chunk's links for the next generator
    /// and GenerateTrack to set.
    /// </summary>
    public TrackChunk GenerateStartLine()
    {
        //first generate the start line extremely simply
        int SegmentCount = 15;
        // 45 units across: 10 lanes of 4.5.
        float Width = 4.5f * 10;
        float Height = 0.3f; //make it flat

        // The flat start height is stored on MainScript as TrackStartHeight.
        MainScript.Instance.TrackStartHeight = Height;

        // 15 × TrackSegmentLength = 67.5 units.
        float Length = SegmentCount * TrackSegmentLength;
        TrackChunk returnChunk = new TrackChunk();

        bool altCheckers = false;
        for (int i = 0; i < SegmentCount; i++)
        {
            // The colour is reset from the index parity on each pass: even segments get red walls
            // and odd ones white. Segment 14 therefore ends red, and the next generator starts
            // with white.
            altCheckers = true;
            if (i % 2 == 1)
            {
                altCheckers = false;
            }


            // The length is split evenly and shifted by half, so the chunk is centred on z = 0:
            // segment 0 runs from z = -33.75 to -29.25 and segment 14 from 29.25 to 33.75.
            float bezierStart = i / (float)SegmentCount;
            float bezierEnd = (i + 1) / (float)SegmentCount;

            Vector3 StartLinePositionStart = (new Vector3(0, 0, Length * bezierStart - Length / 2));
            Vector3 StartLinePositionEnd = (new Vector3(0, 0, Length * bezierEnd - Length / 2));
           
            Vector3 StartPosHeight = Vector3.up*Height;
            TrackSegment currentSegment = new TrackSegment();
            currentSegment.AITargetPercent = SmoothPercent;
            currentSegment.Type = TrackSegment.TS_START;
            // SegmentStart and SegmentEnd mark the first and last segment of the chunk, a pattern
            // every generator repeats.
            currentSegment.SegmentStart = i == 0;
            currentSegment.SegmentEnd = (i + 1) == SegmentCount;
            currentSegment.Difficulty = 0;
            // Orders run from -15 to -1, so the following chunk, which numbers from LS.order + 1,
            // starts at 0.
            currentSegment.order = i - SegmentCount;

            for (int j = 0; j < TrackDefaultLanes + 1; j++)
            {
                // Lane edges sit at x = -22.5 + 4.5·j: j = 0 at -22.5, j = 5 on the centre line
                // and j = 10 at +22.5, all raised to the 0.3 height.
                float lanePercent = j / (float)TrackDefaultLanes;
                Vector3 TrackVertStart = StartLinePositionStart + (new Vector3(-Width / 2 + Width * lanePercent, 0, 0))+ StartPosHeight;
                Vector3 TrackVertEnd = StartLinePositionEnd + (new Vector3(-Width / 2 + Width * lanePercent, 0, 0)) + StartPosHeight;

                TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
                info._PositionStart = TrackVertStart;
                info._PositionEnd = TrackVertEnd;
                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;
                info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                // Only the final segment, order -1, is checkered, and on every lane.
                if (currentSegment.order == -1)
                {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_CHECKER;
                }
                currentSegment.AddSegment(info);
            }

            //the key to always important anyway is the first and last segment
            if (altCheckers == true)
            {
                currentSegment._WallLeft._Type = Wall.WT_SOLID_RED;
                currentSegment._WallRight._Type = Wall.WT_SOLID_RED;
            }
            else
            {
                currentSegment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                currentSegment._WallRight._Type = Wall.WT_SOLID_WHITE;
            }


            // Caps close the walls at both ends of the chunk. The left wall takes StartCap where
            // the right takes EndCap, and the reverse at the far end; the other generators use the
            // same pairing.
            if (i == 0)
            {
                currentSegment._WallLeft.StartCap = true;
                currentSegment._WallRight.EndCap = true;
            }

            if (i == SegmentCount - 1)
            {
                currentSegment._WallLeft.EndCap = true;
                currentSegment._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(currentSegment);
        }

        // Registers the chunk with MainScript. The turn and straight generators do the same for
        // every chunk they create, including the first half of a split chunk.
        MainScript.AddChunk(returnChunk);

        return returnChunk;
    }

    /// <summary>
    /// Builds a 90-degree turn of 20 segments by rotating a radius vector negatively about the up
    /// axis around a pivot beside the previous segment's end. The pivot is placed 56.25 from the
    /// (1, 1) surface point. With a 45-wide previous segment, lane j = 0 sweeps the inner radius
    /// 11.25 from the (0, 1) side and j = 10 the outer radius 56.25 from StartPos.
    /// </summary>
    public TrackChunk GenerateLeft90(int Difficulty, TrackChunk LastChunk)
    {
        // LS is the tail segment of the previous chunk; its end edge is where this chunk begins.
        TrackSegment LS = LastChunk.LastSegment;

        float LastPercent = LS.AITargetPercent;

        //generate our first chunk
        TrackChunk returnChunk = new TrackChunk();
        // Previous and Next are linked here rather than by the caller; GenerateTrack only keeps
        // the returned tail.
        returnChunk.Previous = LastChunk;
        LastChunk.Next = returnChunk;

        // 20 segments of 4.5 degrees each make the 90-degree sweep.
        int SegmentCount = 20;
        float outerRadius = 56.25f;

        Vector3 StartPos = LS.GetBeziSurface(new Vector2(1, 1));
        Vector3 dir = StartPos - LS.GetBeziSurface(new Vector2(0, 1));
        Vector3 forward = dir.normalized;
        Vector3 center = StartPos - forward * outerRadius;

        // deriv is the radius vector from the pivot to StartPos; rotating and scaling it places
        // every lane vertex.
        Vector3 deriv = forward * outerRadius;

        // The first wall colour is the opposite of the previous segment's left wall: a red or blue
        // bumper wall there gives white here, and anything else gives red. Toggling per segment
        // then keeps the colours alternating across the seam.
        bool altCheckers = true;
        if (LS._WallLeft._Type == Wall.WT_SOLID_RED || LS._WallLeft._Type == Wall.WT_BUMPER_BLUE)
        {
            altCheckers = false;
        }

        for (int i = 0; i < SegmentCount; i++)
        {
            TrackSegment segment = new TrackSegment();
            // The AI target relaxes by p' = 0.075 + p / 2, halving its distance to the fixed point
            // 0.15 each segment: from 0.5 it goes 0.325, 0.2375, 0.19375 and on.
            LastPercent = segment.AITargetPercent = ((0.75f / 10f) + LastPercent * .5f);
            segment.Type = TrackSegment.TS_90;
            segment.SegmentStart = i == 0;
            segment.SegmentEnd = (i + 1) == SegmentCount;
            segment.Difficulty = Difficulty;
            // Orders continue from the previous tail: after the start line (order -1), this chunk
            // holds 0 to 19.
            segment.order = LS.order + 1 + i;
            float bezierstart = i / (float)SegmentCount;
            float bezierend = (i + 1) / (float)SegmentCount;

            // Segment i spans the angles -4.5·i to -4.5·(i + 1) degrees. In Unity's left-handed
            // frame, a negative angle about Vector3.up turns the vector counter-clockwise as seen
            // from above.
            Vector3 curveStart = Quaternion.AngleAxis(-bezierstart * 90f, Vector3.up) * deriv;
            Vector3 curveEnd = Quaternion.AngleAxis(-bezierend * 90f, Vector3.up) * deriv;

            for (int j = 0; j < (TrackDefaultLanes+1); j++)
            {
                // perc first runs 1 → 0 across the lanes and is then turned into a scale on deriv:
                // scale = 1 - 45·perc / 56.25. j = 0 gives 0.2 (radius 11.25), j = 5 gives 0.6
                // (33.75, half of 67.5), and j = 10 gives 1 (56.25, at StartPos).
                float perc = 1 - j / (float) TrackDefaultLanes;
				float radius = perc * (45);
                perc = 1 - radius / (outerRadius);
                TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
                info._PositionStart = curveStart * perc + center;
                info._PositionEnd = curveEnd * perc + center;
                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;
                info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                segment.AddSegment(info);
            }

            //the key to always important anyway is the first and last segment
            if (altCheckers == true)
            {
                segment._WallLeft._Type = Wall.WT_SOLID_RED;
                segment._WallRight._Type = Wall.WT_SOLID_RED;
            }
            else
            {
                segment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                segment._WallRight._Type = Wall.WT_SOLID_WHITE;
            }
            // The colour flips after every segment, starting from the seam colour chosen above.
            altCheckers = !altCheckers;


            if (i == 0)
            {
                segment._WallLeft.StartCap = true;
                segment._WallRight.EndCap = true;
            }

            if (i == SegmentCount - 1)
            {
                segment._WallLeft.EndCap = true;
                segment._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(segment);
        }

        MainScript.AddChunk(returnChunk);

        return returnChunk;
    }

    /// <summary>
    /// Same 90-degree left turn geometry as GenerateLeft90, with sand bands along both edges over
    /// the middle segments. As Difficulty rises, the bands widen and the sand section shortens.
    /// </summary>
    public TrackChunk GenerateLeft90Sandbar(int Difficulty, TrackChunk LastChunk)
    {
        TrackSegment LS = LastChunk.LastSegment;

        float LastPercent = LS.AITargetPercent;

        //generate our first chunk
        TrackChunk returnChunk = new TrackChunk();
        returnChunk.Previous = LastChunk;
        LastChunk.Next = returnChunk;

        int SegmentCount = 20;
        float outerRadius = 56.25f;

        Vector3 StartPos = LS.GetBeziSurface(new Vector2(1, 1));
        Vector3 dir = StartPos - LS.GetBeziSurface(new Vector2(0, 1));
        Vector3 forward = dir.normalized;
        Vector3 center = StartPos - forward * outerRadius;

        Vector3 deriv = forward * outerRadius;

        bool altCheckers = true;
        if (LS._WallLeft._Type == Wall.WT_SOLID_RED || LS._WallLeft._Type == Wall.WT_BUMPER_BLUE)
        {
            altCheckers = false;
        }

        for (int i = 0; i < SegmentCount; i++)
        {
            TrackSegment segment = new TrackSegment();
            // Relaxes toward 0.35, the fixed point of 0.175 + p / 2, instead of the plain turn's
            // 0.15: from 0.5 it goes 0.425, 0.3875 and on.
            LastPercent = segment.AITargetPercent = (0.175f + LastPercent * .5f);
            segment.Type = TrackSegment.TS_90_SAND;
            segment.NoOffset = true;
            segment.SegmentStart = i == 0;
            segment.SegmentEnd = (i + 1) == SegmentCount;
            segment.Difficulty = Difficulty;
            segment.order = LS.order + 1 + i;
            float bezierstart = i / (float)SegmentCount;
            float bezierend = (i + 1) / (float)SegmentCount;

            Vector3 curveStart = Quaternion.AngleAxis(-bezierstart * 90f, Vector3.up) * deriv;
            Vector3 curveEnd = Quaternion.AngleAxis(-bezierend * 90f, Vector3.up) * deriv;

            for (int j = 0; j < (TrackDefaultLanes+1); j++)
            {
                float perc = 1 - j / (float)TrackDefaultLanes;
                float radius = perc * (45);
                perc = 1 - radius / (outerRadius);
                TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
                info._PositionStart = curveStart * perc + center;
                info._PositionEnd = curveEnd * perc + center;
                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;
                // Sand covers lanes j < 1 + Difficulty and j >= 9 - Difficulty on segments 3 +
                // Difficulty to 17 - Difficulty. Difficulty 0 gives lanes 0, 9 and 10 on segments
                // 3 to 17. Difficulty 2 gives lanes 0 to 2 and 7 to 10 on segments 5 to 15.
                if (j < 1+Difficulty || j >= (TrackDefaultLanes - 1 - Difficulty))
                {
                    if (i > 2+Difficulty && i < 18-Difficulty)
                    {
                        // The first and last sand rows use edge types on the band's inner lane:
                        // SAND_LEFT at j = 9 - Difficulty and SAND_RIGHT at j = Difficulty. Only
                        // the closing row sets _FlipTextureY.
                        if (i == 3 + Difficulty || i == 17 - Difficulty)
                        {
                            info._Type = TrackSegment.SegmentVertexInfo.TS_SAND;
                            if (j == TrackDefaultLanes-1 - Difficulty)
                            {
                                info._Type = TrackSegment.SegmentVertexInfo.TS_SAND_LEFT;
                            }
                            else if (j == 0 + Difficulty)
                            {
                                info._Type = TrackSegment.SegmentVertexInfo.TS_SAND_RIGHT;
                            }

                            if (i == 17 - Difficulty)
                            {
                                info._FlipTextureY = true;
                            }
                        }
                        else {
                            info._Type = TrackSegment.SegmentVertexInfo.TS_SAND;
                        }
                    }
                    else
                    {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                    }
                }
                else {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                }
                segment.AddSegment(info);
            }

            //the key to always important anyway is the first and last segment
            if (altCheckers == true)
            {
                segment._WallLeft._Type = Wall.WT_SOLID_RED;
                segment._WallRight._Type = Wall.WT_SOLID_RED;
            }
            else
            {
                segment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                segment._WallRight._Type = Wall.WT_SOLID_WHITE;
            }
            altCheckers = !altCheckers;


            if (i == 0)
            {
                segment._WallLeft.StartCap = true;
                segment._WallRight.EndCap = true;
            }

            if (i == SegmentCount - 1)
            {
                segment._WallLeft.EndCap = true;
                segment._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(segment);
        }

        MainScript.AddChunk(returnChunk);

        return returnChunk;
    }

    /// <summary>
    /// Mirror of GenerateLeft90. The pivot sits beyond the (1, 1) edge, rotation is positive, and
    /// lane j = 0 now runs the outer radius while j = 10 runs the inner one.
    /// </summary>
    public TrackChunk GenerateRight90(int Difficulty, TrackChunk LastChunk)
    {
        TrackSegment LS = LastChunk.LastSegment;

        float LastPercent = LS.AITargetPercent;

        //generate our first chunk
        TrackChunk returnChunk = new TrackChunk();
        returnChunk.Previous = LastChunk;
        LastChunk.Next = returnChunk;

        int SegmentCount = 20;
        float outerRadius = 56.25f;

        // The sampling order is swapped, so dir points from the (1, 1) point toward (0, 1) and the
        // pivot lands 11.25 beyond the (1, 1) edge of a 45-wide track.
        Vector3 StartPos = LS.GetBeziSurface(new Vector2(0, 1));
        Vector3 dir = StartPos - LS.GetBeziSurface(new Vector2(1, 1));
        Vector3 forward = dir.normalized;
        Vector3 center = StartPos - forward * outerRadius;
        Vector3 deriv = forward * outerRadius;

        bool altCheckers = true;
        if (LS._WallLeft._Type == Wall.WT_SOLID_RED || LS._WallLeft._Type == Wall.WT_BUMPER_BLUE)
        {
            altCheckers = false;
        }

        for (int i = 0; i < SegmentCount; i++)
        {
            TrackSegment segment = new TrackSegment();
            // Relaxes toward 0.85, the fixed point of 0.425 + p / 2: from 0.5 it goes 0.675,
            // 0.7625 and on.
            LastPercent = segment.AITargetPercent = (0.425f + LastPercent * .5f);
            segment.Type = TrackSegment.TS_90;
            segment.SegmentStart = i == 0;
            segment.SegmentEnd = (i + 1) == SegmentCount;
            segment.Difficulty = Difficulty;
            segment.order = LS.order + 1 + i;
            float bezierstart = i / (float)SegmentCount;
            float bezierend = (i + 1) / (float)SegmentCount;

            Vector3 curveStart = Quaternion.AngleAxis(bezierstart * 90f, Vector3.up) * deriv;
            Vector3 curveEnd = Quaternion.AngleAxis(bezierend * 90f, Vector3.up) * deriv;

            for (int j = 0; j < (TrackDefaultLanes+1); j++)
            {
                // Here perc runs 0 → 1 over the lanes. j = 0 gets scale 1 (56.25, exactly
                // StartPos) and j = 10 gets 0.2 (11.25), so each lane index stays on the same side
                // of the seam as in the previous segment.
                float perc = j / (float) TrackDefaultLanes;
                float radius = perc * (45);
				perc = 1 - radius / (outerRadius);
                TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
                info._PositionStart = curveStart * perc + center;
                info._PositionEnd = curveEnd * perc + center;
                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;
                info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                segment.AddSegment(info);
            }

            //the key to always important anyway is the first and last segment
            if (altCheckers == true)
            {
                segment._WallLeft._Type = Wall.WT_SOLID_RED;
                segment._WallRight._Type = Wall.WT_SOLID_RED;
            }
            else
            {
                segment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                segment._WallRight._Type = Wall.WT_SOLID_WHITE;
            }
            altCheckers = !altCheckers;


            if (i == 0)
            {
                segment._WallLeft.StartCap = true;
                segment._WallRight.EndCap = true;
            }

            if (i == SegmentCount - 1)
            {
                segment._WallLeft.EndCap = true;
                segment._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(segment);
        }

        MainScript.AddChunk(returnChunk);

        return returnChunk;
    }

    /// <summary>
    /// GenerateRight90 geometry with the sandbar lane rules of GenerateLeft90Sandbar. Lane j = 0 is
    /// on the outer radius here, so the j &lt; 1 + Difficulty band lies on the outside of the turn
    /// and the j &gt;= 9 - Difficulty band on the inside.
    /// </summary>
    public TrackChunk GenerateRight90Sandbar(int Difficulty, TrackChunk LastChunk)
    {
        TrackSegment LS = LastChunk.LastSegment;

        float LastPercent = LS.AITargetPercent;

        //generate our first chunk
        TrackChunk returnChunk = new TrackChunk();
        returnChunk.Previous = LastChunk;
        LastChunk.Next = returnChunk;

        int SegmentCount = 20;
        float outerRadius = 56.25f;

        Vector3 StartPos = LS.GetBeziSurface(new Vector2(0, 1));
        Vector3 dir = StartPos - LS.GetBeziSurface(new Vector2(1, 1));
        Vector3 forward = dir.normalized;
        Vector3 center = StartPos - forward * outerRadius;
        Vector3 deriv = forward * outerRadius;

        bool altCheckers = true;
        if (LS._WallLeft._Type == Wall.WT_SOLID_RED || LS._WallLeft._Type == Wall.WT_BUMPER_BLUE)
        {
            altCheckers = false;
        }

        for (int i = 0; i < SegmentCount; i++)
        {
            TrackSegment segment = new TrackSegment();
            // Relaxes toward 0.65, the fixed point of 0.325 + p / 2: from 0.5 it goes 0.575,
            // 0.6125 and on.
            LastPercent = segment.AITargetPercent = (0.325f + LastPercent * .5f);
            segment.NoOffset = true;
            segment.Type = TrackSegment.TS_90_SAND;
            segment.SegmentStart = i == 0;
            segment.SegmentEnd = (i + 1) == SegmentCount;
            segment.Difficulty = Difficulty;
            segment.order = LS.order + 1 + i;
            float bezierstart = i / (float)SegmentCount;
            float bezierend = (i + 1) / (float)SegmentCount;

            Vector3 curveStart = Quaternion.AngleAxis(bezierstart * 90f, Vector3.up) * deriv;
            Vector3 curveEnd = Quaternion.AngleAxis(bezierend * 90f, Vector3.up) * deriv;

            for (int j = 0; j < (TrackDefaultLanes+1); j++)
            {
                float perc = j / (float) TrackDefaultLanes;
                float radius = perc * (45);
                perc = 1 - radius / (outerRadius);
                TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
                info._PositionStart = curveStart * perc + center;
                info._PositionEnd = curveEnd * perc + center;
                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;
                // Worked example for Difficulty 1: lanes 0, 1 and 8 to 10 are sand on segments 4
                // to 16. Rows 4 and 16 carry SAND_RIGHT at j = 1 and SAND_LEFT at j = 8, and row
                // 16 is flipped.
                if (j < 1 + Difficulty || j >= (TrackDefaultLanes - 1 - Difficulty))
                {
                    if (i > 2 + Difficulty && i < 18 - Difficulty)
                    {
                        if (i == 3 + Difficulty || i == 17 - Difficulty)
                        {
                            info._Type = TrackSegment.SegmentVertexInfo.TS_SAND;
                            if (j == TrackDefaultLanes - 1 - Difficulty)
                            {
                                info._Type = TrackSegment.SegmentVertexInfo.TS_SAND_LEFT;
                            }
                            else if (j == 0 + Difficulty)
                            {
                                info._Type = TrackSegment.SegmentVertexInfo.TS_SAND_RIGHT;
                            }

                            if (i == 17 - Difficulty)
                            {
                                info._FlipTextureY = true;
                            }
                        }
                        else
                        {
                            info._Type = TrackSegment.SegmentVertexInfo.TS_SAND;
                        }
                    }
                    else
                    {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                    }
                }
                else
                {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                }
                segment.AddSegment(info);
            }

            //the key to always important anyway is the first and last segment
            if (altCheckers == true)
            {
                segment._WallLeft._Type = Wall.WT_SOLID_RED;
                segment._WallRight._Type = Wall.WT_SOLID_RED;
            }
            else
            {
                segment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                segment._WallRight._Type = Wall.WT_SOLID_WHITE;
            }
            altCheckers = !altCheckers;


            if (i == 0)
            {
                segment._WallLeft.StartCap = true;
                segment._WallRight.EndCap = true;
            }

            if (i == SegmentCount - 1)
            {
                segment._WallLeft.EndCap = true;
                segment._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(segment);
        }

        MainScript.AddChunk(returnChunk);

        return returnChunk;
    }

    /// <summary>
    /// Builds a 180-degree right hairpin of 40 segments at 4.5 degrees each, around the same kind
    /// of pivot as GenerateRight90, with the outer lanes lifted into a bank. The turn is split into
    /// two chunks of 20 segments at i == 20. Both are registered with AddChunk, and the second half
    /// is returned as the new tail.
    /// </summary>
    public TrackChunk GenerateRight180(int Difficulty, TrackChunk LastChunk)
    {
        TrackSegment LS = LastChunk.LastSegment;

        float LastPercent = LS.AITargetPercent;

        //generate our first chunk
        TrackChunk returnChunk = new TrackChunk();
        returnChunk.Previous = LastChunk;
        LastChunk.Next = returnChunk;


        int SegmentCount = 40;
        float outerRadius = 56.25f;

        Vector3 StartPos = LS.GetBeziSurface(new Vector2(0, 1));
        Vector3 dir = StartPos - LS.GetBeziSurface(new Vector2(1, 1));
        Vector3 forward = dir.normalized;
        Vector3 center = StartPos - forward * outerRadius;
        Vector3 deriv = forward * outerRadius;

        bool altCheckers = true;
        if (LS._WallLeft._Type == Wall.WT_SOLID_RED || LS._WallLeft._Type == Wall.WT_BUMPER_BLUE)
        {
            altCheckers = false;
        }

        for (int i = 0; i < SegmentCount; i++)
        {
            // At the halfway point, the first 20 segments are registered as their own chunk and a
            // fresh chunk is linked after it. Order numbering continues unbroken across the split.
            if (i == 20)
            {
                MainScript.AddChunk(returnChunk);
                TrackChunk newChunk = new TrackChunk();
                newChunk.Previous = returnChunk;
                returnChunk.Next = newChunk;
                returnChunk = newChunk;
            }
            TrackSegment segment = new TrackSegment();
            LastPercent = segment.AITargetPercent = (0.425f + LastPercent * .5f);
            segment.Type = TrackSegment.TS_180;
            segment.SegmentStart = i == 0;
            segment.SegmentEnd = (i + 1) == SegmentCount;
            segment.Difficulty = Difficulty;
            segment.order = LS.order + 1 + i;
            float bezierstart = i / (float)SegmentCount;
            float bezierend = (i + 1) / (float)SegmentCount;
            Vector3 curveStart = Quaternion.AngleAxis(bezierstart * 180f, Vector3.up) * deriv;
            Vector3 curveEnd = Quaternion.AngleAxis(bezierend * 180f, Vector3.up) * deriv;
            // Per-lane lift in units, halving per lane from the outer edge: j = 0 (radius 56.25
            // here) gets 16, j = 4 gets 1, j = 8 gets 0.0625, and the two inner lanes get 0.
            float[] BezierOffsets = new float[] {2*2*2*2, 2*2*2, 2*2, 2, 1, .5f, .25f, .125f, .0625f, 0, 0};

            for (int j = 0; j < (TrackDefaultLanes+1); j++)
            {
                float perc = j / (float) TrackDefaultLanes;
                float radius = perc * (45);
                perc = 1 - radius / (outerRadius);
                TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
				// The lift is scaled by Tween.gaussian of the position along the turn, evaluated
				// at each segment end. Segment i's end and segment i + 1's start both use (i + 1)
				// / 40, so neighbouring segments share their edge heights.
				info._PositionStart = curveStart * perc + center + new Vector3 (0, BezierOffsets[j] * Tween.gaussian(bezierstart), 0);
				info._PositionEnd = curveEnd * perc + center + new Vector3 (0, BezierOffsets[j] * Tween.gaussian(bezierend), 0);
                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;
                info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                segment.AddSegment(info);
            }

            //the key to always important anyway is the first and last segment
            if (altCheckers == true)
            {
                segment._WallLeft._Type = Wall.WT_SOLID_RED;
                segment._WallRight._Type = Wall.WT_SOLID_RED;
            }
            else
            {
                segment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                segment._WallRight._Type = Wall.WT_SOLID_WHITE;
            }
            altCheckers = !altCheckers;


            if (i == 0)
            {
                segment._WallLeft.StartCap = true;
                segment._WallRight.EndCap = true;
            }

            if (i == SegmentCount - 1)
            {
                segment._WallLeft.EndCap = true;
                segment._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(segment);
        }

        MainScript.AddChunk(returnChunk);

        return returnChunk;
    }

    /// <summary>
    /// Same hairpin as GenerateRight180, but the bank follows Tween.sigmoidGaussian with 0.4, lane
    /// 4 is flagged as a crease, and boost strips are laid on the outer lanes at a fixed interval.
    /// </summary>
    public TrackChunk GenerateRightBoost180(int Difficulty, TrackChunk LastChunk)
    {
        TrackSegment LS = LastChunk.LastSegment;

        float LastPercent = LS.AITargetPercent;

        //generate our first chunk
        TrackChunk returnChunk = new TrackChunk();
        returnChunk.Previous = LastChunk;
        LastChunk.Next = returnChunk;


        int SegmentCount = 40;
        float outerRadius = 56.25f;

        Vector3 StartPos = LS.GetBeziSurface(new Vector2(0, 1));
        Vector3 dir = StartPos - LS.GetBeziSurface(new Vector2(1, 1));
        Vector3 forward = dir.normalized;
        Vector3 center = StartPos - forward * outerRadius;
        Vector3 deriv = forward * outerRadius;

        bool altCheckers = true;
        if (LS._WallLeft._Type == Wall.WT_SOLID_RED || LS._WallLeft._Type == Wall.WT_BUMPER_BLUE)
        {
            altCheckers = false;
        }

        for (int i = 0; i < SegmentCount; i++)
        {
            if (i == 20)
            {
                MainScript.AddChunk(returnChunk);
                TrackChunk newChunk = new TrackChunk();
                newChunk.Previous = returnChunk;
                returnChunk.Next = newChunk;
                returnChunk = newChunk;
            }
            TrackSegment segment = new TrackSegment();
            LastPercent = segment.AITargetPercent = (0.425f + LastPercent * .5f);
            segment.Type = TrackSegment.TS_180_BOOST;
            segment.SegmentStart = i == 0;
            segment.SegmentEnd = (i + 1) == SegmentCount;
            segment.Difficulty = Difficulty;
            segment.order = LS.order + 1 + i;
            float bezierstart = i / (float)SegmentCount;
            float bezierend = (i + 1) / (float)SegmentCount;

            Vector3 curveStart = Quaternion.AngleAxis(bezierstart * 180f, Vector3.up) * deriv;
            Vector3 curveEnd = Quaternion.AngleAxis(bezierend * 180f, Vector3.up) * deriv;
            float[] BezierOffsets = new float[] { 2 * 2 * 2 * 2, 2 * 2 * 2, 2 * 2, 2, 1, .5f, .25f, .125f, .0625f, 0, 0 };

            for (int j = 0; j < (TrackDefaultLanes+1); j++)
            {
                float perc = j / (float) TrackDefaultLanes;
                float radius = perc * (45);
                perc = 1 - radius / (outerRadius);
                TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
                info._PositionStart = curveStart * perc + center + new Vector3(0, BezierOffsets[j] * Tween.sigmoidGaussian(bezierstart, .4f), 0);
                info._PositionEnd = curveEnd * perc + center + new Vector3(0, BezierOffsets[j] * Tween.sigmoidGaussian(bezierend, .4f), 0);
                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;
                info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;

                // _Crease is set on lane j = 4 only, the lane whose lift factor is 1.
                info._Crease = j == 4;
                // i % TrackDefaultLanes == 5 picks segments 5, 15, 25 and 35, and j < 4 limits the
                // boost to lanes 0 to 3, the most raised part of the bank.
                if (i % TrackDefaultLanes == 5 && j < 4)
                {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
                }
                segment.AddSegment(info);
            }

            //the key to always important anyway is the first and last segment
            if (altCheckers == true)
            {
                segment._WallLeft._Type = Wall.WT_SOLID_RED;
                segment._WallRight._Type = Wall.WT_SOLID_RED;
            }
            else
            {
                segment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                segment._WallRight._Type = Wall.WT_SOLID_WHITE;
            }
            altCheckers = !altCheckers;


            if (i == 0)
            {
                segment._WallLeft.StartCap = true;
                segment._WallRight.EndCap = true;
            }

            if (i == SegmentCount - 1)
            {
                segment._WallLeft.EndCap = true;
                segment._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(segment);
        }

        MainScript.AddChunk(returnChunk);

        return returnChunk;
    }

    /// <summary>
    /// Mirror of GenerateRight180 using GenerateLeft90's pivot and negative rotation. Since j = 10
    /// is the outer lane here, the lift table is read as BezierOffsets[10 - j], so the bank is
    /// again on the outside: j = 10 gets 16 and j = 0 and 1 get 0.
    /// </summary>
    public TrackChunk GenerateLeft180(int Difficulty, TrackChunk LastChunk)
    {
        TrackSegment LS = LastChunk.LastSegment;

        float LastPercent = LS.AITargetPercent;

        //generate our first chunk
        TrackChunk returnChunk = new TrackChunk();
        returnChunk.Previous = LastChunk;
        LastChunk.Next = returnChunk;


        int SegmentCount = 40;
        float outerRadius = 56.25f;

        Vector3 StartPos = LS.GetBeziSurface(new Vector2(1, 1));
        Vector3 dir = StartPos - LS.GetBeziSurface(new Vector2(0, 1));
        Vector3 forward = dir.normalized;
        Vector3 center = StartPos - forward * outerRadius;
        Vector3 deriv = forward * outerRadius;

        bool altCheckers = true;
        if (LS._WallLeft._Type == Wall.WT_SOLID_RED || LS._WallLeft._Type == Wall.WT_BUMPER_BLUE)
        {
            altCheckers = false;
        }

        for (int i = 0; i < SegmentCount; i++)
        {
            if (i == 20)
            {
                MainScript.AddChunk(returnChunk);
                TrackChunk newChunk = new TrackChunk();
                newChunk.Previous = returnChunk;
                returnChunk.Next = newChunk;
                returnChunk = newChunk;
            }
            TrackSegment segment = new TrackSegment();
            // Same 0.15 target as GenerateLeft90, carried across both halves of the hairpin.
            LastPercent = segment.AITargetPercent = ((0.75f / 10f) + LastPercent * .5f);
            segment.Type = TrackSegment.TS_180;
            segment.SegmentStart = i == 0;
            segment.SegmentEnd = (i + 1) == SegmentCount;
            segment.Difficulty = Difficulty;
            segment.order = LS.order + 1 + i;
            float bezierstart = i / (float)SegmentCount;
            float bezierend = (i + 1) / (float)SegmentCount;
            Vector3 curveStart = Quaternion.AngleAxis(-bezierstart * 180f, Vector3.up) * deriv;
            Vector3 curveEnd = Quaternion.AngleAxis(-bezierend * 180f, Vector3.up) * deriv;
            float[] BezierOffsets = new float[] { 2 * 2 * 2 * 2, 2 * 2 * 2, 2 * 2, 2, 1, .5f, .25f, .125f, .0625f, 0, 0 };
            for (int j = 0; j < (TrackDefaultLanes+1); j++)
            {
                float perc = 1 - j / (float) TrackDefaultLanes;
                float radius = perc * (45);
                perc = 1 - radius / (outerRadius);
                TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
                info._PositionStart = curveStart * perc + center + new Vector3(0, BezierOffsets[TrackDefaultLanes-j] * Tween.gaussian(bezierstart), 0);
                info._PositionEnd = curveEnd * perc + center + new Vector3(0, BezierOffsets[TrackDefaultLanes - j] * Tween.gaussian(bezierend), 0);
                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;
                info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                segment.AddSegment(info);
            }

            //the key to always important anyway is the first and last segment
            if (altCheckers == true)
            {
                segment._WallLeft._Type = Wall.WT_SOLID_RED;
                segment._WallRight._Type = Wall.WT_SOLID_RED;
            }
            else
            {
                segment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                segment._WallRight._Type = Wall.WT_SOLID_WHITE;
            }
            altCheckers = !altCheckers;


            if (i == 0)
            {
                segment._WallLeft.StartCap = true;
                segment._WallRight.EndCap = true;
            }

            if (i == SegmentCount - 1)
            {
                segment._WallLeft.EndCap = true;
                segment._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(segment);
        }

        MainScript.AddChunk(returnChunk);

        return returnChunk;
    }

    /// <summary>
    /// Left hairpin with the sigmoidGaussian bank of GenerateRightBoost180. Boost strips use the
    /// mirrored lane test j &gt; 5, covering lanes 6 to 10 on the outer side at segments 5, 15, 25
    /// and 35.
    /// </summary>
    public TrackChunk GenerateLeftBoost180(int Difficulty, TrackChunk LastChunk)
    {
        TrackSegment LS = LastChunk.LastSegment;

        float LastPercent = LS.AITargetPercent;

        //generate our first chunk
        TrackChunk returnChunk = new TrackChunk();
        returnChunk.Previous = LastChunk;
        LastChunk.Next = returnChunk;


        int SegmentCount = 40;
        float outerRadius = 56.25f;

        Vector3 StartPos = LS.GetBeziSurface(new Vector2(1, 1));
        Vector3 dir = StartPos - LS.GetBeziSurface(new Vector2(0, 1));
        Vector3 forward = dir.normalized;
        Vector3 center = StartPos - forward * outerRadius;
        Vector3 deriv = forward * outerRadius;

        bool altCheckers = true;
        if (LS._WallLeft._Type == Wall.WT_SOLID_RED || LS._WallLeft._Type == Wall.WT_BUMPER_BLUE)
        {
            altCheckers = false;
        }

        for (int i = 0; i < SegmentCount; i++)
        {
            if (i == 20)
            {
                MainScript.AddChunk(returnChunk);
                TrackChunk newChunk = new TrackChunk();
                newChunk.Previous = returnChunk;
                returnChunk.Next = newChunk;
                returnChunk = newChunk;
            }
            TrackSegment segment = new TrackSegment();
            LastPercent = segment.AITargetPercent = ((0.75f / 10f) + LastPercent * .5f);
            segment.Type = TrackSegment.TS_180_BOOST;
            segment.SegmentStart = i == 0;
            segment.SegmentEnd = (i + 1) == SegmentCount;
            segment.Difficulty = Difficulty;
            segment.order = LS.order + 1 + i;
            float bezierstart = i / (float)SegmentCount;
            float bezierend = (i + 1) / (float)SegmentCount;

            Vector3 curveStart = Quaternion.AngleAxis(-bezierstart * 180f, Vector3.up) * deriv;
            Vector3 curveEnd = Quaternion.AngleAxis(-bezierend * 180f, Vector3.up) * deriv;
            float[] BezierOffsets = new float[] { 2 * 2 * 2 * 2, 2 * 2 * 2, 2 * 2, 2, 1, .5f, .25f, .125f, .0625f, 0, 0 };
            for (int j = 0; j < (TrackDefaultLanes+1); j++)
            {
                float perc = 1 - j / (float) TrackDefaultLanes;
                float radius = perc * (45);
                perc = 1 - radius / (outerRadius);
                TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
                info._PositionStart = curveStart * perc + center + new Vector3(0, BezierOffsets[TrackDefaultLanes - j] * Tween.sigmoidGaussian(bezierstart, .4f), 0);
                info._PositionEnd = curveEnd * perc + center + new Vector3(0, BezierOffsets[TrackDefaultLanes - j] * Tween.sigmoidGaussian(bezierend, .4f), 0);
                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;
                info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;

                if (j > 5 && i % TrackDefaultLanes == 5)
                {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
                }
                segment.AddSegment(info);
            }

            //the key to always important anyway is the first and last segment
            if (altCheckers == true)
            {
                segment._WallLeft._Type = Wall.WT_SOLID_RED;
                segment._WallRight._Type = Wall.WT_SOLID_RED;
            }
            else
            {
                segment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                segment._WallRight._Type = Wall.WT_SOLID_WHITE;
            }
            altCheckers = !altCheckers;


            if (i == 0)
            {
                segment._WallLeft.StartCap = true;
                segment._WallRight.EndCap = true;
            }

            if (i == SegmentCount - 1)
            {
                segment._WallLeft.EndCap = true;
                segment._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(segment);
        }

        MainScript.AddChunk(returnChunk);

        return returnChunk;
    }

    /// <summary>
    /// Short straight of 15 segments (67.5 units) continuing from the previous end, with full-width
    /// sand rows separating three boost strips whose lanes shift with Difficulty.
    /// </summary>
    public TrackChunk GenerateShortSandBoost(int Difficulty, TrackChunk LastChunk)
    {
        TrackSegment LS = LastChunk.LastSegment;

        float LastPercent = LS.AITargetPercent;

        //generate our first chunk
        TrackChunk returnChunk = new TrackChunk();
        returnChunk.Previous = LastChunk;
        LastChunk.Next = returnChunk;

        bool altCheckers = true;
        if (LS._WallLeft._Type == Wall.WT_SOLID_RED || LS._WallLeft._Type == Wall.WT_BUMPER_BLUE)
        {
            altCheckers = false;
        }


        //first locate the end point for interpolation
        //then locate the forward direction based on the angle
        Vector3 Point = LS.GetBeziSurface(new Vector2(0, 1));
        // Point, the (0, 1) surface point of the previous end, anchors lane 0. disp gives the
        // lateral axis toward (1, 1), and back, from LS.GetForward(), is the axis the segments
        // advance along.
        Vector3 disp = LS.GetBeziSurface(new Vector2(1, 1)) - Point;
        Vector3 forward = disp.normalized;
        Vector3 back = LS.GetForward();
        int ChunkCount = 15;

        //start by putting down equally space segments
        for (int i = 0; i < ChunkCount; i++)
        {
            float perc1 = i / (float)ChunkCount;
            float perc2 = (i + 1) / (float)ChunkCount;

            // Segment i runs from i·4.5 to (i + 1)·4.5 along back from Point, since perc ×
            // ChunkCount cancels back to the index.
            Vector3 StartD = Point + back * (perc1 * (float)ChunkCount * 4.5f);
            Vector3 EndD = Point + back * (perc2 * (float)ChunkCount * 4.5f);

            //accumulate and deploy next chunk
            TrackSegment segment = new TrackSegment();
            segment.order = i + 1 + LS.order;
            LastPercent = segment.AITargetPercent = (0.25f + LastPercent * .5f);
            segment.Type = TrackSegment.TS_SHORT_SAND_BOOST;
            segment.SegmentStart = i == 0;
            segment.SegmentEnd = (i + 1) == ChunkCount;
            segment.Difficulty = Difficulty;

            TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
            //now for each segment brush out 11 vertices of its surface
            for (int j = 0; j < (TrackDefaultLanes+1); j++)
            {
                float lanePercent = j / (float) TrackDefaultLanes;

                // Lane j sits 4.5·j across from the segment start, 45 units for j = 10.
                Vector3 A = StartD + 4.5f * 10 * lanePercent * forward;
                Vector3 B = EndD + 4.5f * 10 * lanePercent * forward;

                info._PositionStart = A;
                info._PositionEnd = B;

                info._NormalStart = info._NormalEnd = Vector3.up;

                info._FlipTextureY = false;
                // Rows 1–2, 6–8 and 12–14 are sand across every lane. Rows 0, 5 and 11 may carry
                // boost, and rows 3, 4, 9 and 10 are plain asphalt.
                if (i == 1 || i == 2 || i == 6 || i == 7 || i == 8 || i == 12 || i == 13 || i == 14)
                {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_SAND;
                }
                else
                {
                    // Row 0 boost covers lanes 3 to 6 at Difficulty 0, where mod 1 raises the
                    // upper bound to 7, and lanes 3 to 5 otherwise.
                    if (i == 0)
                    {
                        int mod = 0;
                        if (Difficulty == 0)
                        {
                            mod = 1;
                        }
                        if (j > 2 && j < 6 + mod)
                        {
                            info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
                        }
                        else
                        {
                            info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                        }
                           
                    }
                    else if (i == 5)
                    {
                        // Row 5 boost moves toward higher lanes as Difficulty rises. Difficulty 0
                        // tests j > 2 and j < 7 (lanes 3–6), 1 tests j > 4 and j < 8 (lanes 5–7),
                        // and 2 tests j > 5 and j < 9 (lanes 6–8).
                        int mod = 5;
                        if (Difficulty == 0)
                        {
                            mod -= 1;
                        }
                        if (j > mod - (2 - Difficulty) && j < 9 - (2 - Difficulty))
                        {
                            info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
                        }
                        else
                        {
                            info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                        }
                    }
                    else if (i == 11)
                    {
                        // Row 11 boost uses start = max(1, 2 - Difficulty). Difficulty 0 gives
                        // start 2, mod 0 and lanes 3–6. Difficulty 1 and 2 both give start 1, mod
                        // 1 and lanes 3–5.
                        int mod = 1;
                        if (Difficulty == 0)
                        {
                            mod -= 1;
                        }
                        int start = 2 - Difficulty;
                        if (start < 1)
                        {
                            start = 1;
                        }
                        if (j > mod + start && j < 5 + start)
                        {
                            info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
                        }
                        else
                        {
                            info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                        }
                    }
                    else {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                    }
                }


                segment.AddSegment(info);
            }

            ////also put on walls.
            if (altCheckers == true)
            {
                segment._WallLeft._Type = Wall.WT_SOLID_RED;
                segment._WallRight._Type = Wall.WT_SOLID_RED;
            }
            else
            {
                segment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                segment._WallRight._Type = Wall.WT_SOLID_WHITE;
            }
            altCheckers = !altCheckers;

            //end caps if needed
            if (i == 0)
            {
                //first one has start cap
                segment._WallLeft.StartCap = true;
                segment._WallRight.EndCap = true;
            }

            if (i == ChunkCount - 1)
            {
                //last one has end cap
                segment._WallLeft.EndCap = true;
                segment._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(segment);
        }

        MainScript.AddChunk(returnChunk);
        return returnChunk;
    }

    /// <summary>
    /// Short straight whose two edges carry sand bands that grow and shrink along the chunk.
    /// pattern gives the width of the band on the low-j side for each segment, and pattern2 gives
    /// the first lane of the band on the high-j side.
    /// </summary>
    public TrackChunk GenerateShortBeach(int Difficulty, TrackChunk LastChunk)
    {
        TrackSegment LS = LastChunk.LastSegment;

        float LastPercent = LS.AITargetPercent;

        //generate our first chunk
        TrackChunk returnChunk = new TrackChunk();
        returnChunk.Previous = LastChunk;
        LastChunk.Next = returnChunk;

        bool altCheckers = true;
        if (LS._WallLeft._Type == Wall.WT_SOLID_RED || LS._WallLeft._Type == Wall.WT_BUMPER_BLUE)
        {
            altCheckers = false;
        }


        //first locate the end point for interpolation
        //then locate the forward direction based on the angle
        Vector3 Point = LS.GetBeziSurface(new Vector2(0, 1));
        Vector3 disp = LS.GetBeziSurface(new Vector2(1, 1)) - Point;
        Vector3 forward = disp.normalized;
        Vector3 back = LS.GetForward();
        int ChunkCount = 15;

        // Entry i is how many lanes from j = 0 are sand on segment i; with Difficulty 1 the first
        // 15 are 0, 1, 3, 3, 4, 4, 2, 2, 3, 3, 2, 2, 1, 0, 0. Entry 0 is 0, so the band test never
        // fires on segment 0 and pattern[i - 1] is not read there. The array runs past 15 entries,
        // so pattern[i + 1] stays in range.
        int[] pattern = new int[] {0, 0 + Difficulty, 2+Difficulty, 2 + Difficulty, 3 + Difficulty, 3 + Difficulty, 1 + Difficulty, 1 + Difficulty, 2 + Difficulty, 2 + Difficulty,  1 + Difficulty, 1 + Difficulty, Difficulty, 0, 0, 0, 0 };
        // Lanes j >= pattern2[i] are sand. 11 lies past the last lane, j = 10, so those rows have
        // no band; that includes row 0, which keeps pattern2[i - 1] from being read there. With
        // Difficulty 1, rows 10 to 14 start the band at lanes 9, 7, 7, 8 and 9.
        int[] pattern2 = new int[] { 11, 11, 11, 11, 11, 11, 11, 11, 11, 11, 10-Difficulty, 8 - Difficulty, 8 - Difficulty, 9 - Difficulty, 10 - Difficulty, 11, 11, 11, 11 };


        //start by putting down equally space segments
        for (int i = 0; i < ChunkCount; i++)
        {
            float perc1 = i / (float)ChunkCount;
            float perc2 = (i + 1) / (float)ChunkCount;

            Vector3 StartD = Point + back * (perc1 * (float)ChunkCount * 4.5f);
            Vector3 EndD = Point + back * (perc2 * (float)ChunkCount * 4.5f);

            //accumulate and deploy next chunk
            TrackSegment segment = new TrackSegment();
            segment.order = i+1 + LS.order;
            LastPercent = segment.AITargetPercent = (0.25f + LastPercent * .5f);
            segment.Type = TrackSegment.TS_SHORT_SAND_EDGE;
            segment.SegmentStart = i == 0;
            segment.SegmentEnd = (i + 1) == ChunkCount;
            segment.Difficulty = Difficulty;

            TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
            //now for each segment brush out 11 vertices of its surface
            for (int j = 0; j < (TrackDefaultLanes+1); j++)
            {

                float lanePercent = j / (float) TrackDefaultLanes;

                Vector3 A = StartD + 4.5f * 10 * lanePercent * forward;
                Vector3 B = EndD + 4.5f * 10 * lanePercent * forward;

                info._PositionStart = A;
                info._PositionEnd = B;

                info._NormalStart = info._NormalEnd = Vector3.up;

                info._FlipTextureY = false;

                if ( j < pattern[i])
                {
                    //shallow water
                    if ((j+1) == pattern[i] && pattern[i-1] < pattern[i])
                    {
                        // The band's last lane, j = pattern[i] - 1, gets an edge texture. It is
                        // SAND_RIGHT where the band is wider than in the previous row, and the
                        // same texture flipped in Y where the next row is narrower. With
                        // Difficulty 1, row 2 (band 3 after 1) sets lane 2 to SAND_RIGHT.
                        info._Type = TrackSegment.SegmentVertexInfo.TS_SAND_RIGHT;
                    }
                    else if ((j + 1) == pattern[i] && pattern[i + 1] < pattern[i])
                    {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_SAND_RIGHT;
                        info._FlipTextureY = true;
                    }
                    else {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_SAND;
                    }
                }else if (j >= pattern2[i]) {
                    //mountain
                    if ((j - 1) < pattern2[i] && pattern2[i - 1] > pattern2[i])
                    {
                        // (j - 1) < pattern2[i] holds only for j = pattern2[i], the band's first
                        // lane. It gets SAND_LEFT where the band is wider than in the previous
                        // row, and flipped SAND_LEFT where the next row is narrower. With
                        // Difficulty 1, row 11 (7 after 9) gets plain SAND_LEFT at lane 7, and row
                        // 12 (7 before 8) the flipped one.
                        info._Type = TrackSegment.SegmentVertexInfo.TS_SAND_LEFT;
                    }
                    else if ((j - 1) < pattern2[i] && pattern2[i + 1] > pattern2[i])
                    {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_SAND_LEFT;
                        info._FlipTextureY = true;
                    }
                    else
                    {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_SAND;
                    }
                }
                else
                {
                    //regular track
                    info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                }

                segment.AddSegment(info);
            }

            ////also put on walls.
            if (altCheckers == true)
            {
                segment._WallLeft._Type = Wall.WT_SOLID_RED;
                segment._WallRight._Type = Wall.WT_SOLID_RED;
            }
            else
            {
                segment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                segment._WallRight._Type = Wall.WT_SOLID_WHITE;
            }
            altCheckers = !altCheckers;

            //end caps if needed
            if (i == 0)
            {
                //first one has start cap
                segment._WallLeft.StartCap = true;
                segment._WallRight.EndCap = true;
            }

            if (i == ChunkCount - 1)
            {
                //last one has end cap
                segment._WallLeft.EndCap = true;
                segment._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(segment);
        }

        MainScript.AddChunk(returnChunk);
        return returnChunk;
    }

    /// <summary>
    /// Short straight that narrows into a channel with raised edges in its middle. An envelope,
    /// min, ramps in over the first 45% of the chunk and out over the last 45%, and both the track
    /// width and the edge height follow it.
    /// </summary>
    public TrackChunk GenerateShortThin(int Difficulty, TrackChunk LastChunk)
    {
        TrackSegment LS = LastChunk.LastSegment;

        float LastPercent = LS.AITargetPercent;

        //generate our first chunk
        TrackChunk returnChunk = new TrackChunk();
        returnChunk.Previous = LastChunk;
        LastChunk.Next = returnChunk;

        bool altCheckers = true;
        if (LS._WallLeft._Type == Wall.WT_SOLID_RED || LS._WallLeft._Type == Wall.WT_BUMPER_BLUE)
        {
            altCheckers = false;
        }


        //first locate the end point for interpolation
        //then locate the forward direction based on the angle
        Vector3 Point = LS.GetBeziSurface(new Vector2(0, 1));
        Vector3 disp = LS.GetBeziSurface(new Vector2(1, 1)) - Point;
        Vector3 forward = disp.normalized;
        Vector3 back = LS.GetForward();
        int ChunkCount = 15;

        //start by putting down equally space segments
        for (int i = 0; i < ChunkCount; i++)
        {
            float perc1 = i / (float)ChunkCount;
            float perc2 = (i + 1) / (float)ChunkCount;

            float min1 = 1;
            float min2 = 1;

            // With 15 segments, perc1 ≤ 0.45 holds for i ≤ 6 and perc1 ≥ 0.55 for i ≥ 9, so the
            // starts of segments 7 and 8 keep min1 = 1. The ramps use Tween.sigmoid of the
            // fraction through each 45% stretch.
            if (perc1 <= .45f)
            {
                min1 *= Tween.sigmoid(perc1 / .45f);
            }
            if (perc1 >= .55f)
            {
                min1 *= Tween.sigmoid((1f - perc1) / .45f);
            }
            if (perc2 <= .45f)
            {
                min2 *= Tween.sigmoid(perc2 / .45f);
            }
            if (perc2 >= .55f)
            {
                min2 *= Tween.sigmoid((1f - perc2) / .45f);
            }

            Vector3 StartD = Point + back * (perc1 * (float)ChunkCount * 4.5f);
            Vector3 EndD = Point + back * (perc2 * (float)ChunkCount * 4.5f);

            //accumulate and deploy next chunk
            TrackSegment segment = new TrackSegment();
            segment.order = i+1 + LS.order;
            LastPercent = segment.AITargetPercent = (0.25f + LastPercent * .5f);
            segment.NoOffset = true;
            segment.Type = TrackSegment.TS_SHORT_THIN;
            segment.SegmentStart = i == 0;
            segment.SegmentEnd = (i + 1) == ChunkCount;
            segment.Difficulty = Difficulty;

            // Per-lane height factor: the outer lanes get 1, halving inward to 0 for lanes 4 to 6,
            // which gives a trough across the track.
            float[] pattern = new float[] { 1, .5f, .25f, .125f, 0, 0, 0, .125f, .25f, .5f, 1 };

            TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
            float range1 = 45;
            float range2 = 45;
            // Width shrinks by min × (0.56 + 0.1·Difficulty). Where min is 1, Difficulty 0 leaves
            // 45 × 0.44 = 19.8 and Difficulty 2 leaves 45 × 0.24 = 10.8.
            range1 *= (1 - min1 * (.56f + .1f * Difficulty));
            range2 *= (1 - min2 * (.56f + .1f * Difficulty));
            //now for each segment brush out 11 vertices of its surface
            for (int j = 0; j < pattern.Length; j++)
            {
                float lanePercent = j / (float)(pattern.Length-1);

                // (45 - range) / 2 centres the narrowed lanes within the original 45-unit width,
                // so with range 19.8 lane 0 starts 12.6 from Point.
                Vector3 A = StartD + forward * range1 * lanePercent + forward*(45-range1)/2;
                Vector3 B = EndD + forward * range2 * lanePercent + forward * (45 - range2) / 2;

                //damping
                A.y = 3*min1*pattern[j] + Point.y;
                // Both heights are set absolutely as Point.y plus up to 3 × min at the edges, so
                // the chunk stays level with the previous end whatever vertical component back
                // has.
                B.y = 3*min2*pattern[j] + Point.y;
                info._PositionStart = A;
                info._PositionEnd = B;

                info._NormalStart = info._NormalEnd = Vector3.up;

                info._FlipTextureY = false;

                info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;

                segment.AddSegment(info);
            }

            ////also put on walls.
            if (altCheckers == true)
            {
                segment._WallLeft._Type = Wall.WT_SOLID_RED;
                segment._WallRight._Type = Wall.WT_SOLID_RED;
            }
            else
            {
                segment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                segment._WallRight._Type = Wall.WT_SOLID_WHITE;
            }
            altCheckers = !altCheckers;

            //end caps if needed
            if (i == 0)
            {
                //first one has start cap
                segment._WallLeft.StartCap = true;
                segment._WallRight.EndCap = true;
            }

            if (i == ChunkCount - 1)
            {
                //last one has end cap
                segment._WallLeft.EndCap = true;
                segment._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(segment);
        }

        MainScript.AddChunk(returnChunk);
        return returnChunk;
    }

    /// <summary>
    /// Mid straight of 30 segments, split into two chunks at 15. Its height is a 6-unit profile
    /// built piecewise from Tween curves, with a boost row at segment 4 and a hole across every
    /// lane from segment 6 to 23.
    /// </summary>
    public TrackChunk GenerateMidJump(int Difficulty, TrackChunk LastChunk)
    {
        TrackSegment LS = LastChunk.LastSegment;

        float LastPercent = LS.AITargetPercent;

        //generate our first chunk
        TrackChunk returnChunk = new TrackChunk();
        returnChunk.Previous = LastChunk;
        LastChunk.Next = returnChunk;

        bool altCheckers = true;
        if (LS._WallLeft._Type == Wall.WT_SOLID_RED || LS._WallLeft._Type == Wall.WT_BUMPER_BLUE)
        {
            altCheckers = false;
        }

        //first locate the end point for interpolation
        //then locate the forward direction based on the angle
        int ChunkCount = 30;

        Vector3 Point = LS.GetBeziSurface(new Vector2(0, 1));
        Vector3 disp = LS.GetBeziSurface(new Vector2(1, 1)) - Point;


        Vector3 forward = disp.normalized;
        Vector3 back = LS.GetForward();
               // 30 more segments
        //lets start htis segment out at 4 high, at 4 it stays still for a while, then it goes down, then it goes up to a height, there is a bend which leads to a jump down
        for (int i = 0; i < ChunkCount; i++)
        {
            if (i == 15)
            {
                MainScript.AddChunk(returnChunk);
                TrackChunk newChunk = new TrackChunk();
                newChunk.Previous = returnChunk;
                returnChunk.Next = newChunk;
                returnChunk = newChunk;
            }
            float perc1 = i / (float)ChunkCount;
            float perc2 = (i + 1) / (float)ChunkCount;

            //bezier height of each boi

            float height1 = 6f;
            // Each segment end takes its height from the piece its index falls in, always
            // multiplied by 6. Segments 0–5 use Tween.square of perc·6, and 6–10 use Tween.square
            // of 1 - (perc - 1/6)·6. Segments 11–25 use Tween.sigmoid of (perc - 1/3)·1.5, and
            // 26–29 use Tween.gaussian of (perc - 2/3)·3.
            float height2 = 6f;
            if (i < 6)
            {
                height1 *= Tween.square(perc1 / (1f / 6f));
            }
            else if (i < 11)
            {
                height1 *= Tween.square(1 - (perc1 - (1f / 6f)) / (1f / 6f));
            }
            else if (i < 26)
            {
                height1 *= Tween.sigmoid((perc1 - (2f / 6f)) / (4f / 6f));
            }
            else
            {
                height1 *= Tween.gaussian((perc1 - (4f / 6f)) / (2f / 6f));
            }

            // The end height is chosen by i + 1, so a segment's end uses the same piece and value
            // as the next segment's start, and the two meet at one height.
            if (i + 1 < 6)
            {
                height2 *= Tween.square((perc2) / (1f / 6f));
            }
            else if (i + 1 < 11)
            {
                height2 *= Tween.square(1 - ((perc2) - (1f / 6f)) / (1 / 6f));
            }
            else if (i + 1 < 26)
            {
                height2 *= Tween.sigmoid(((perc2) - (2f / 6f)) / (4f / 6f));
            }
            else
            {
                height2 *= Tween.gaussian((perc2 - (4f / 6f)) / (2f / 6f));
            }

            //accumulate and deploy next chunk
            TrackSegment ramp = new TrackSegment();
            ramp.NoOffset = true;
            // Fixed at 0.5 instead of relaxed, so every segment of the jump carries the same
            // target.
            LastPercent = ramp.AITargetPercent = 0.5f;
            ramp.Type = TrackSegment.TS_MID_SAND_JUMP;
            ramp.SegmentStart = i == 0;
            ramp.SegmentEnd = (i + 1) == ChunkCount;
            ramp.Difficulty = Difficulty;

            if (altCheckers == true)
            {
                ramp._WallLeft._Type = Wall.WT_SOLID_RED;
                ramp._WallRight._Type = Wall.WT_SOLID_RED;
            }
            else
            {
                ramp._WallLeft._Type = Wall.WT_SOLID_WHITE;
                ramp._WallRight._Type = Wall.WT_SOLID_WHITE;
            }

            ramp.order = LS.order + i + 1;
            // _NoSmoothEnd is set on segment 4, the boost row two segments before the hole begins.
            if (i == 4)
            {
                ramp._NoSmoothEnd = true;
            }

            TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();

            Vector3 StartD = Point + back * (perc1 * (float)ChunkCount * 4.5f);
            Vector3 EndD = Point + back * (perc2 * (float)ChunkCount * 4.5f);

            //now for each segment brush out 11 vertices of its surface
            for (int j = 0; j < (TrackDefaultLanes+1); j++)
            {
                float lanePercent = j / (float) TrackDefaultLanes;

                Vector3 A = StartD + forward * 4.5f * 10 * lanePercent + new Vector3(0, height1, 0);
                Vector3 B = EndD + forward * 4.5f * 10 * lanePercent + new Vector3(0, height2, 0);

                info._PositionStart = A;
                info._PositionEnd = B;

                info._NormalStart = info._NormalEnd = Vector3.up;

                info._FlipTextureY = false;
                if (i == 4)
                {
                    // Boost lanes narrow with Difficulty: j > 1 + D and j < 8 - D gives lanes 2–7
                    // at 0, 3–6 at 1 and 4–5 at 2.
                    if ( j > (1+Difficulty) && j < (8-Difficulty))
                    {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
                    }
                    else
                    {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                    }
                    
                }else if (i >= 6 && i < 24)
                {
                    // Segments 6 to 23 are hole: 6 is the start edge, 23 the end edge, and the 16
                    // rows between lose both walls.
                    info._Type = TrackSegment.SegmentVertexInfo.TS_HOLE;
                    if (i == 6)
                    {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_HOLE_START;
                    }
                    else if (i == 23)
                    {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_HOLE_END;
                    }
                    else
                    {
                        ramp._WallLeft._Type = Wall.WT_NONE;
                        ramp._WallRight._Type = Wall.WT_NONE;
                    }
                    
                }
                else
                {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                }

                ramp.AddSegment(info);
            }

            altCheckers = !altCheckers;

            // Caps frame the gap: segments 0 and 23 get start caps and segments 6 and 29 get end
            // caps, so the walls run from 0 to 6 and from 23 to 29.
            if (i == 0 || i == 23)
            {
                ramp._WallLeft.StartCap = true;
                ramp._WallRight.EndCap = true;
            }

            if (i == ChunkCount - 1 || i == 6)
            {
                ramp._WallLeft.EndCap = true;
                ramp._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(ramp);
        }

        MainScript.AddChunk(returnChunk);
        return returnChunk;
    }

    /// <summary>
    /// Mid straight of 30 segments, split at 15, that bulges wider in the middle. It places
    /// obstacles instantiated from MainScript.BlockPrefab in both halves, with more of them at
    /// higher Difficulty.
    /// </summary>
    public TrackChunk GenerateMidBlocks(int Difficulty, TrackChunk LastChunk)
    {
        TrackSegment LS = LastChunk.LastSegment;

        float LastPercent = LS.AITargetPercent;

        //generate our first chunk
        TrackChunk returnChunk = new TrackChunk();
        returnChunk.Previous = LastChunk;
        LastChunk.Next = returnChunk;

        // The initial colour is inverted compared with the other generators because this loop
        // toggles before painting. The first segment still ends up opposite the previous left
        // wall.
        bool altCheckers = false;
        if (LS._WallLeft._Type == Wall.WT_SOLID_RED || LS._WallLeft._Type == Wall.WT_BUMPER_BLUE)
        {
            altCheckers = true;
        }

        //first locate the end point for interpolation
        //then locate the forward direction based on the angle
        int ChunkCount = 30;
        // 135 units, the chunk's full length; block positions are fractions of it.
        float ChunkLength = ChunkCount * 4.5f;
        Vector3 Point = LS.GetBeziSurface(new Vector2(0, 1));
        Vector3 disp = LS.GetBeziSurface(new Vector2(1, 1)) - Point;


        Vector3 forward = disp.normalized;
        Vector3 back = LS.GetForward();

        float LaneSize = 45f;

        for (int i = 0; i < ChunkCount; i++)
        {
            if (i == 15)
            {
                // At the split, blocks for the first half are placed relative to Point. This one
                // sits 0.2 × 45 = 9 across, 0.2 × 135 = 27 along and 2 up, turned 45 degrees.
                // AddBlock attaches each block to the chunk that is current at that moment.
                GameObject block = (GameObject)GameObject.Instantiate(MainScript.Instance.BlockPrefab);
                block.transform.position = Point + forward * LaneSize * .2f + back * ChunkLength * .2f + Vector3.up*2;
                block.transform.Rotate(Vector3.up, 45f);
                returnChunk.AddBlock(block);

                block = (GameObject)GameObject.Instantiate(MainScript.Instance.BlockPrefab);
                block.transform.position = Point + forward * LaneSize * .9f + back * ChunkLength * .3f + Vector3.up*2;
                block.transform.Rotate(Vector3.up, 45f);
                returnChunk.AddBlock(block);

                // Difficulty 1 adds a third block at 0.5 across and 0.6 along. Difficulty 2 also
                // adds a fourth at 0.6 across and 0.2 along, with no lift and no rotation.
                if (Difficulty > 0)
                {
                    block = (GameObject)GameObject.Instantiate(MainScript.Instance.BlockPrefab);
                    block.transform.position = Point + forward * LaneSize * .5f + back * ChunkLength * .6f + Vector3.up*2;
                    returnChunk.AddBlock(block);
                }

                if (Difficulty > 1)
                {
                    block = (GameObject)GameObject.Instantiate(MainScript.Instance.BlockPrefab);
                    block.transform.position = Point + forward * LaneSize * .6f + back * ChunkLength * .2f;
                    returnChunk.AddBlock(block);
                }

                //next chunk
                MainScript.AddChunk(returnChunk);
                // Once the first half is registered, the new chunk becomes current, so the two
                // blocks below, at 0.8 and 0.7 along, belong to the second half.
                TrackChunk newChunk = new TrackChunk();
                newChunk.Previous = returnChunk;
                returnChunk.Next = newChunk;
                returnChunk = newChunk;

                block = (GameObject)GameObject.Instantiate(MainScript.Instance.BlockPrefab);
                block.transform.position = Point + forward * LaneSize * .8f + back * ChunkLength * .8f + Vector3.up*2;
                block.transform.Rotate(Vector3.up, 45f);
                returnChunk.AddBlock(block);

                block = (GameObject)GameObject.Instantiate(MainScript.Instance.BlockPrefab);
                block.transform.position = Point + forward * LaneSize * .1f + back * ChunkLength * .7f + Vector3.up*2;
                block.transform.Rotate(Vector3.up, 45f);
                returnChunk.AddBlock(block);
            }

            altCheckers = !altCheckers;

            float perc1 = i / (float)ChunkCount;
            float perc2 = (i + 1) / (float)ChunkCount;

            // Width is 45 plus 16 × Tween.sigmoidGaussian(perc, 0.25), evaluated at each segment
            // end, so adjacent segments share their width at the seam.
            float radius1 = LaneSize + 16 * Tween.sigmoidGaussian(perc1, .25f);
            float radius2 = LaneSize + 16 * Tween.sigmoidGaussian(perc2, .25f);


            Vector3 StartD = Point + back * (perc1 * (float)ChunkCount * 4.5f) + forward * LaneSize / 2;
            Vector3 EndD = Point + back * (perc2 * (float)ChunkCount * 4.5f) + forward * LaneSize / 2;
            //accumulate and deploy next chunk
            TrackSegment segment = new TrackSegment();
            LastPercent = segment.AITargetPercent = 0.25f + LastPercent * .5f;
            segment.Type = TrackSegment.TS_MID_BLOCKS;
            segment.SegmentStart = i == 0;
            segment.SegmentEnd = (i + 1) == ChunkCount;
            segment.Difficulty = Difficulty;
            segment.order = LS.order + i + 1;
            TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
            //now for each segment brush out 11 vertices of its surface
            for (int j = 0; j < (TrackDefaultLanes+1); j++)
            {
                float lanePercent = j / (float) TrackDefaultLanes;

                Vector3 A = StartD + forward * (-radius1 / 2f + radius1 * lanePercent);
                Vector3 B = EndD + forward * (-radius2 / 2f + radius2 * lanePercent);


                info._PositionStart = A;
                info._PositionEnd = B;

                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;

                info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                if (segment.order == -1)
                {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_CHECKER;
                }

                segment.AddSegment(info);
            }

            ////also put on walls.
            if (altCheckers == true)
            {
                segment._WallLeft._Type = Wall.WT_SOLID_RED;
                segment._WallRight._Type = Wall.WT_SOLID_RED;
            }
            else
            {
                segment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                segment._WallRight._Type = Wall.WT_SOLID_WHITE;
            }

            //end caps if needed
            if (i == 0)
            {
                //first one has start cap
                segment._WallLeft.StartCap = true;
                segment._WallRight.EndCap = true;
            }

            if (i == ChunkCount - 1)
            {
                //last one has end cap
                segment._WallLeft.EndCap = true;
                segment._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(segment);
        }

        MainScript.AddChunk(returnChunk);

        return returnChunk;
    }

    /// <summary>
    /// Mid straight of 30 segments, split at 15. Over the middle, the edges rise up to 3 units with
    /// sand on their inner lanes. The centre lanes are lifted by a cosine or sine wave whose number
    /// of bumps depends on Difficulty.
    /// </summary>
    public TrackChunk GenerateMid3Bumps(int Difficulty, TrackChunk LastChunk)
    {
        TrackSegment LS = LastChunk.LastSegment;

        float LastPercent = LS.AITargetPercent;

        //generate our first chunk
        TrackChunk returnChunk = new TrackChunk();
        returnChunk.Previous = LastChunk;
        LastChunk.Next = returnChunk;

        bool altCheckers = true;
        if (LS._WallLeft._Type == Wall.WT_SOLID_RED || LS._WallLeft._Type == Wall.WT_BUMPER_BLUE)
        {
            altCheckers = false;
        }

        //first locate the end point for interpolation
        //then locate the forward direction based on the angle
        int ChunkCount = 30;

        Vector3 Point = LS.GetBeziSurface(new Vector2(0, 1));
        Vector3 disp = LS.GetBeziSurface(new Vector2(1, 1)) - Point;


        Vector3 forward = disp.normalized;
        Vector3 back = LS.GetForward();
        // 30 more segments

        for (int i = 0; i < ChunkCount; i++)
        {
            if (i == 15)
            {
                MainScript.AddChunk(returnChunk);
                TrackChunk newChunk = new TrackChunk();
                newChunk.Previous = returnChunk;
                returnChunk.Next = newChunk;
                returnChunk = newChunk;
            }
            float perc1 = i / (float)ChunkCount;
            float perc2 = (i + 1) / (float)ChunkCount;

            //bezier height of each boi

            float height1 = 3f;
            // The base edge height is 3, ramped by Tween.sigmoid over the first and last quarter;
            // segment ends inside 0.25–0.75 keep the full 3.
            float height2 = 3f;
            if (perc1 <= .25f)
            {
                height1 *= Tween.sigmoid(perc1 / .25f);
            }
            if (perc1 >= .75f)
            {
                height1 *= Tween.sigmoid((1f-perc1) / .25f);
            }
            if (perc2 <= .25f)
            {
                height2 *= Tween.sigmoid(perc2 / .25f);
            }
            if (perc2 >= .75f)
            {
                height2 *= Tween.sigmoid((1f - perc2) / .25f);
            }

            //shift by the start height
            height1 += Point.y;
            // Edge heights are made absolute by adding Point.y, because the lane blend below mixes
            // them with positions that already include Point's height.
            height2 += Point.y;

            // The centre lift ranges from 0 to 5. Difficulty 2 uses cos(12πp): six periods over
            // the chunk and three inside 0.25–0.75, with zero lift at both 0.25 and 0.75.
            // Difficulty 1 halves that frequency, and Difficulty 0 uses -sin(3πp).
            float offset1 = Mathf.Cos(  perc1 * 12*Mathf.PI ) * 2.5f + 2.5f;
            float offset2 = Mathf.Cos(perc2 * 12*Mathf.PI) * 2.5f + 2.5f;

            if (Difficulty == 1)
            {
                offset1 = Mathf.Cos(perc1 * 6 * Mathf.PI) * 2.5f + 2.5f;
                offset2 = Mathf.Cos(perc2 * 6 * Mathf.PI) * 2.5f + 2.5f;
            }

            if (Difficulty == 0)
            {
                offset1 = -Mathf.Sin(perc1 * 3 * Mathf.PI) * 2.5f + 2.5f;
                offset2 = -Mathf.Sin(perc2 * 3 * Mathf.PI) * 2.5f + 2.5f;
            }

            //smooth off the offsets
            if (perc1 < (0.25f) || perc1 > (0.75f))
            {
                // Outside 0.25–0.75 the lift is forced to 0, so the first and last quarters stay
                // unbumped.
                offset1 = 0;
            }
            if (perc2 < (0.25f) || perc2 > (0.75f))
            {
                offset2 = 0;
            }


            Vector3 StartD = Point + back * (perc1 * (float)ChunkCount * 4.5f);
            Vector3 EndD = Point + back * (perc2 * (float)ChunkCount * 4.5f);
            //accumulate and deploy next chunk
            TrackSegment segment = new TrackSegment();
            LastPercent = segment.AITargetPercent = 0.25f + LastPercent * .5f;
            segment.Type = TrackSegment.TS_MID_THREE_HILLS;
            segment.SegmentStart = i == 0;
            segment.SegmentEnd = (i + 1) == ChunkCount;
            segment.Difficulty = Difficulty;
            segment.order = LS.order + i + 1;

            Vector3 offset1V = Vector3.up * offset1;
            Vector3 offset2V = Vector3.up * offset2;
            // Lane blend weights: 1 keeps the lifted centre height, 0 takes the edge height, and
            // 0.75 and 0.075 ease between them. Lanes 3 to 7 are fully centre.
            float[] heights = new float[] { 0, .075f, .75f, 1, 1, 1, 1, 1, .75f, .075f, 0 };

            TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
            //now for each segment brush out 11 vertices of its surface
            for (int j = 0; j < heights.Length; j++)
            {
                float lanePercent = j / (float)(heights.Length-1);

                Vector3 A = StartD + forward * 4.5f * 10 * lanePercent + offset1V;
                // Example: for lane 2 (weight 0.75), y = 0.75 × the lifted centre y + 0.25 × the
                // edge height.
                A.y = A.y * heights[j] + height1 * (1 - heights[j]);
                Vector3 B = EndD + forward * 4.5f * 10 * lanePercent + offset2V;
                B.y = B.y * heights[j] + height2 * (1 - heights[j]);

                info._PositionStart = A;
                info._PositionEnd = B;

                info._NormalStart = info._NormalEnd = Vector3.up;

                info._FlipTextureY = false;
                // Sand goes on lanes 0 and 9 of segments whose start lies strictly inside
                // 0.25–0.75, which with 30 segments are segments 8 to 22.
                if (j == 0 || j == 9)
                {
                    if (perc1 > .25f && perc1 < .75)
                    {
                        // Row 22 is the last sand row (22/30 + 1/30 ≥ 0.75) and gets flipped edge
                        // textures. Row 8 is the first (8/30 - 1/30 ≤ 0.25) and gets unflipped
                        // ones. Rows 9 to 21 are plain sand, with lane 0 taking SAND_RIGHT and
                        // lane 9 SAND_LEFT on the edge rows.
                        if (perc1 + (1f/ChunkCount) >= .75f)
                        {
                            if (j == 0)
                            {
                                info._FlipTextureY = true;
                                info._Type = TrackSegment.SegmentVertexInfo.TS_SAND_RIGHT;
                            }
                            else
                            {
                                info._FlipTextureY = true;
                                info._Type = TrackSegment.SegmentVertexInfo.TS_SAND_LEFT;
                            }
                        }
                        else if ((perc1 - (1f / ChunkCount)) <= .25f)
                        {
                            if (j == 0)
                            {
                                info._Type = TrackSegment.SegmentVertexInfo.TS_SAND_RIGHT;
                            }
                            else
                            {
                                info._Type = TrackSegment.SegmentVertexInfo.TS_SAND_LEFT;
                            }
                        }
                        else
                        {
                            info._Type = TrackSegment.SegmentVertexInfo.TS_SAND;
                        }
                    }
                    else
                    {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                    }
                }
                else
                {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                }
                segment.AddSegment(info);
            }

            ////also put on walls.
            if (altCheckers == true)
            {
                segment._WallLeft._Type = Wall.WT_SOLID_RED;
                segment._WallRight._Type = Wall.WT_SOLID_RED;
            }
            else
            {
                segment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                segment._WallRight._Type = Wall.WT_SOLID_WHITE;
            }
            altCheckers = !altCheckers;

            //end caps if needed
            if (i == 0)
            {
                //first one has start cap
                segment._WallLeft.StartCap = true;
                segment._WallRight.EndCap = true;
            }

            if (i == ChunkCount - 1)
            {
                //last one has end cap
                segment._WallLeft.EndCap = true;
                segment._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(segment);
        }

        MainScript.AddChunk(returnChunk);

        return returnChunk;
    }

    /// <summary>
    /// Long straight of 45 segments, split into three chunks of 15. Its two edges swell into cosine
    /// hills that pass from one side to the other, and hill height grows with Difficulty and tapers
    /// to zero at both ends of the chunk.
    /// </summary>
    public TrackChunk GenerateLongWavyHills(int Difficulty, TrackChunk LastChunk)
    {
        TrackSegment LS = LastChunk.LastSegment;

        float LastPercent = LS.AITargetPercent;

        //generate our first chunk
        TrackChunk returnChunk = new TrackChunk();
        returnChunk.Previous = LastChunk;
        LastChunk.Next = returnChunk;

        bool altCheckers = true;
        if (LS._WallLeft._Type == Wall.WT_SOLID_RED || LS._WallLeft._Type == Wall.WT_BUMPER_BLUE)
        {
            altCheckers = false;
        }

        //first locate the end point for interpolation
        //then locate the forward direction based on the angle
        Vector3 Point = LS.GetBeziSurface(new Vector2(0, 1));
        Vector3 disp = LS.GetBeziSurface(new Vector2(1, 1)) - Point;

        Vector3 forward = disp.normalized;
        Vector3 back = LS.GetForward();
        int ChunkCount = 45;

        for (int i = 0; i < ChunkCount; i++)
        {
            // Splits at 15 and 30 give three chunks; only the last is returned.
            if (i == 15 || i == 30)
            {
                MainScript.AddChunk(returnChunk);
                TrackChunk newChunk = new TrackChunk();
                newChunk.Previous = returnChunk;
                returnChunk.Next = newChunk;
                returnChunk = newChunk;
            }
            // scaler is 3, 4.5 or 6 for Difficulty 0, 1 or 2.
            float scaler = 6f - (2f - Difficulty)*1.5f;
            // Hill height = (s·cos(8πp) + s) · 2 · (0.5 - |p - 0.5|): four cosine periods ranging
            // 0 to 2s, times a tent that is 0 at both ends and 1 in the middle. For example, at
            // Difficulty 2 and segment 22 (p ≈ 0.489), cos ≈ 0.962, so (5.77 + 6) · 2 · 0.489 ≈
            // 11.5.
            float oneHeight1 = ((scaler) * Mathf.Cos(2 * 4f * Mathf.PI * (i / (float)ChunkCount)) + scaler)*2f * (.5f - Mathf.Abs((((float)i)/ChunkCount) - .5f));
            float oneHeight2 = ((scaler) * Mathf.Cos(2 * 4f * Mathf.PI * ((i + 1) / (float)ChunkCount)) + scaler)*2f * (.5f - Mathf.Abs((((float)i + 1) / ChunkCount) - .5f));

            float twoHeight1 = oneHeight1;
            float twoHeight2 = oneHeight2;

            // Within each half of the chunk, p mod 0.5 between 0.125 and 0.375 cuts side one (lane
            // 0) to 10% and leaves side two high; otherwise side two is cut to 10%. At segment 22,
            // p mod 0.5 ≈ 0.489, so side one stays near 11.5 and side two drops to about 1.15.
            if ((i / (float)ChunkCount) % .5f > .125f && (i / (float)ChunkCount) % .5f < .375f)
            {
                oneHeight1 *= .1f;
            }
            else
            {
                twoHeight1 *= .1f;
            }

            if (((i + 1) / (float)ChunkCount) % .5f > .125f && ((i + 1) / (float)ChunkCount) % .5f < .375f)
            {
                oneHeight2 *= .1f;
            }
            else
            {
                twoHeight2 *= .1f;
            }

            float perc1 = (i / (float)ChunkCount);
            float perc2 = ((i + 1) / (float)ChunkCount);


            Vector3 StartD = Point + back * (perc1 * (float)ChunkCount * 4.5f);
            Vector3 EndD = Point + back * (perc2 * (float)ChunkCount * 4.5f);

            // The far edge is lifted by back's vertical component on top of its hill height.
            Vector3 offset = Vector3.up * back.y;
            //accumulate and deploy next chunk
            TrackSegment segment = new TrackSegment();
            segment.order = i + 1 + LS.order;
            LastPercent = segment.AITargetPercent = 0.25f + LastPercent * .5f;
            segment.Type = TrackSegment.TS_LONG_HILLS;
            segment.SegmentStart = i == 0;
            segment.SegmentEnd = (i + 1) == ChunkCount;
            segment.Difficulty = Difficulty;
            segment.order = LS.order + i+1;

            //one side is just above the height of another
            Vector3 Start1 = StartD + Vector3.up * oneHeight1;
            Vector3 End1 = EndD + Vector3.up * oneHeight2;
            // Lane 0 rises by oneHeight, and lane 10 sits 45 across and rises by twoHeight. The
            // lanes between are linear blends, so each end of a segment is a straight line across.
            Vector3 Start2 = StartD + forward * 4.5f * 10 + offset + Vector3.up * twoHeight1;
            Vector3 End2 = EndD + forward * 4.5f * 10 + offset + Vector3.up * twoHeight2;

            TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
            //now for each segment brush out 11 vertices of its surface
            for (int j = 0; j <= (TrackDefaultLanes); j++)
            {
                float lanePercent = j / ((float) TrackDefaultLanes);

                info._PositionStart = Vector3.Lerp(Start1, Start2, lanePercent);
                info._PositionEnd = Vector3.Lerp(End1, End2, lanePercent);

                info._NormalEnd = info._NormalStart = Vector3.up;

                if (((i == 30 && j > 5) || (i == 19 && j < 4) || (i == 7 && j > 5)))
                {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                }
                else
                {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                }

                segment.AddSegment(info);
            }

            ////also put on walls.
            if (altCheckers == true)
            {
                segment._WallLeft._Type = Wall.WT_SOLID_RED;
                segment._WallRight._Type = Wall.WT_SOLID_RED;
            }
            else
            {
                segment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                segment._WallRight._Type = Wall.WT_SOLID_WHITE;
            }
            altCheckers = !altCheckers;

            //end caps if needed
            if (i == 0)
            {
                //first one has start cap
                segment._WallLeft.StartCap = true;
                segment._WallRight.EndCap = true;
            }

            if (i == ChunkCount - 1)
            {
                //last one has end cap
                segment._WallLeft.EndCap = true;
                segment._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(segment);
        }

        MainScript.AddChunk(returnChunk);

        return returnChunk;
    }

    /// <summary>
    /// Long straight of 45 segments, split at 15 and 30. Its cross-section curls into an arc
    /// hanging below a raised centre line and sways sideways twice along its length. The first and
    /// last quarters blend back toward the flat profile of a plain straight.
    /// </summary>
    public TrackChunk GenerateLongWavyTube(int Difficulty, TrackChunk LastChunk)
    {
        TrackSegment LS = LastChunk.LastSegment;

        float LastPercent = LS.AITargetPercent;

        //generate our first chunk
        TrackChunk returnChunk = new TrackChunk();
        returnChunk.Previous = LastChunk;
        LastChunk.Next = returnChunk;

        bool altCheckers = true;
        if (LS._WallLeft._Type == Wall.WT_SOLID_RED || LS._WallLeft._Type == Wall.WT_BUMPER_BLUE)
        {
            altCheckers = false;
        }

        //first locate the end point for interpolation
        //then locate the forward direction based on the angle
        Vector3 Point = LS.GetBeziSurface(new Vector2(0, 1));
        Vector3 disp = LS.GetBeziSurface(new Vector2(1, 1)) - Point;


        Vector3 forward = disp.normalized;
        Vector3 back = LS.GetForward();
        //45 segments, 15 segments per 360 up and down on left and right wall.
        float height = 17.188734f;
        //first gen center line
        Vector3 Center = Point + (forward * 4.5F * 10) / 2 + new Vector3(0, height, 0);
        // Center, defined above, is the arc's axis: 22.5 across from Point and height above it.
        // Every lane vertex hangs that distance from it before blending.
        int ChunkCount = 45;
        for (int i = 0; i < ChunkCount; i++)
        {
            if (i == 15 || i == 30)
            {
                MainScript.AddChunk(returnChunk);
                TrackChunk newChunk = new TrackChunk();
                newChunk.Previous = returnChunk;
                returnChunk.Next = newChunk;
                returnChunk = newChunk;
            }
            float perc1 = i / (float)ChunkCount;
            float perc2 = (i + 1) / (float)ChunkCount;

            // left1 = sin(4πp) completes two sway periods over the chunk. It drives the arc's roll
            // (9 degrees), its lateral shift (7 units) and the AI target.
            float left1 = Mathf.Sin(4 * perc1 * Mathf.PI);
            float left2 = Mathf.Sin(4 * perc2 * Mathf.PI);
            float min1 = 1;
            float min2 = 1;

            // The blend weight min is 1 for segment ends inside 0.25–0.75 and is ramped by
            // Tween.sigmoid in the first and last quarter. With 45 segments, starts up to segment
            // 11 and from segment 34 on are ramped.
            if (perc1 <= .25f)
            {
                min1 *= Tween.sigmoid(perc1 / .25f);
            }
            if (perc1 >= .75f)
            {
                min1 *= Tween.sigmoid((1f - perc1) / .25f);
            }
            if (perc2 <= .25f)
            {
                min2 *= Tween.sigmoid(perc2 / .25f);
            }
            if (perc2 >= .75f)
            {
                min2 *= Tween.sigmoid((1f - perc2) / .25f);
            }

            Vector3 StartD = Point + back * (perc1 * (float)ChunkCount * 4.5f);
            Vector3 EndD = Point + back * (perc2 * (float)ChunkCount * 4.5f);

            Vector3 Start = Center + back * (perc1 * (float)ChunkCount * 4.5f);
            Vector3 End = Center + back * (perc2 * (float)ChunkCount * 4.5f);

            TrackSegment segment = new TrackSegment();
            segment.order = i+1 + LS.order;
            // The AI target follows the sway; in the middle section it is 0.5 - 0.25·sin(4πp).
            // Segment 17 (p ≈ 0.378, sin ≈ -0.999) gets about 0.75.
            LastPercent = segment.AITargetPercent = 0.5f - left1 * .25f * min2 * min1;
            segment.NoOffset = (Difficulty == 2);
            segment.Type = TrackSegment.TS_LONG_WAVY_TUBE;
            segment.SegmentStart = i == 0;
            segment.SegmentEnd = (i + 1) == ChunkCount;
            segment.Difficulty = Difficulty;

            TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();

            for (int j = 0; j <= TrackDefaultLanes; j++)
            {
                float lanePercent = j / ((float)TrackDefaultLanes);

                info = new TrackSegment.SegmentVertexInfo();

                float get1 = 1;
                float get2 = 1;
                // For Difficulty above 0, get shrinks from 1 at the start to 0.5 at the end,
                // narrowing the lane spread from 90 to 45 degrees along the chunk.
                if (Difficulty > 0)
                {
                    get1 = (1 - perc1) * .5f + .5f;
                    get2 = (1 - perc2) * .5f + .5f;
                }
                // The vector (0, -height, 0) is rotated about back by the roll plus a lane angle
                // from -45 degrees (j = 0) to +45 degrees (j = 10). It is then hung from the
                // centre line and shifted across by 7·sway.
                info._PositionStart = Quaternion.AngleAxis(left1 * 9 + (lanePercent * 90 - 45) * get1, back) * new Vector3(0, -height, 0) + Start + forward * left1 * 7;
                info._PositionEnd = Quaternion.AngleAxis(left2 * 9 + (lanePercent * 90 - 45) * get2, back) * new Vector3(0, -height, 0) + End + forward * left2 * 7; ;

                // Each lane is blended from its flat straight position to its tube position by
                // min, so a smaller min keeps the lane closer to a plain straight and min 1 gives
                // the full curl.
                info._PositionStart = Vector3.Lerp(StartD + forward*lanePercent*(4.5f*10),info._PositionStart, min1);
                info._PositionEnd = Vector3.Lerp(EndD + forward * lanePercent * (4.5f * 10), info._PositionEnd, min2);

                info._NormalEnd = info._NormalStart = Vector3.up;

                // Lanes 0 and 9 of every inner segment are open edges; the first and last segments
                // keep ordinary types.
                if ((j == 0 || j == (TrackDefaultLanes - 1)) && i != 0 && i != (ChunkCount - 1))
                {
                    //walls it is!
                    info._Type = TrackSegment.SegmentVertexInfo.TS_OPEN_EDGE;
                }
                else
                {
                    if (Difficulty == 2)
                    {
                        // At Difficulty 2, a single boost tile is placed on lane 5 of segments 7,
                        // 17, 27 and 37.
                        if (i % TrackDefaultLanes == 7 && j == 5)
                        {
                            info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
                        }
                        else
                        {
                            info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                        }
                    }
                    else
                    {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                    }

                }

                segment.AddSegment(info);
            }

            // Only the first and last segments get solid, coloured walls; the inner ones use the
            // open wall types.
            if (i == 0 || i == (ChunkCount - 1))
            {
                if (altCheckers == true)
                {
                    segment._WallRight._Type = segment._WallLeft._Type = Wall.WT_SOLID_RED;
                }
                else
                {
                    segment._WallRight._Type = segment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                }
            }
            else
            {
                segment._WallRight._Type = Wall.WT_OPEN_RIGHT;
                segment._WallLeft._Type = Wall.WT_OPEN_LEFT;
            }
            
            altCheckers = !altCheckers;

            //end caps if needed
            if (i == 0 || i == (ChunkCount-1))
            {
                //first and last ones have caps on both ends
                segment._WallLeft.StartCap = segment._WallLeft.EndCap = true;
                // The solid wall on the first and last segment is one segment long, so both of its
                // ends are capped on each side.
                segment._WallRight.EndCap = segment._WallRight.StartCap = true;
            }

            returnChunk.AddTrackSegment(segment);
        }

        MainScript.AddChunk(returnChunk);
        return returnChunk;
    }
}
