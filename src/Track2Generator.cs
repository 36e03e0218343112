/*
 * Builds a closed racing circuit in two stages. First it plans a loop as a walk over a 30 by 30
 * integer grid. Then it turns each planned cell into a chunk of mesh segments chained onto the
 * previous chunk. GenerateTrack drives both stages and hands each move to a dispatcher (straight,
 * end straight, right or left), which picks a concrete piece builder from a lateral offset passed
 * by reference from piece to piece. Every builder starts from the previous chunk's last segment,
 * links both chunks and registers the new one with MainScript.AddChunk. UnityEngine.Random is
 * seeded once, so one seed fixes both the layout and the lateral shifts.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stateless apart from the shared singleton: every builder works only on its arguments, MainScript
/// globals and Unity's random sequence, so the same instance can be reused for every rebuild.
/// </summary>
public class Track2Generator {

	public const float TrackSegmentWidth = 4.5f;
	/// <summary>
	/// A straight chunk has 45 segments of this length, giving 45 × 4.5 = 202.5 units, which equals
	/// the GridChunkSize that GenerateTrack sets; one straight therefore spans exactly one cell of
	/// the planning grid.
	/// </summary>
	public const float TrackSegmentLength = 4.5f;
	/// <summary>
	/// The curve builders loop z from 0 to this value inclusive, giving 11 vertices across. Left
	/// curves also mirror heightmap columns as TrackDefaultLanes - z.
	/// </summary>
	public const int TrackDefaultLanes = 10;
	/// <summary>
	/// Roll angle in degrees applied over the length of an R1 chunk (positive) or an L1 chunk
	/// (negative); the two-step variants use 40 directly.
	/// </summary>
	public const float TrackBend = 20f;

	/// <summary>
	/// Created once in the static initializer and exposed through Instance; GenerateTrack calls the
	/// dispatchers through it as well.
	/// </summary>
	private static readonly Track2Generator _instance = new Track2Generator ();

	public static Track2Generator Instance { get { return _instance; } }

	/// <summary>
	/// A value type, so assignments such as origCoord = start or next = allMoves[i] copy the two
	/// coordinates rather than sharing them.
	/// </summary>
	private struct GridCoord {
		public int x;
		public int y;
		public GridCoord(int newX, int newY) {
			x = newX;
			y = newY;
		}

		/// <summary>
		/// Returns the in-bounds 4-neighbours whose value is exactly 0. Track cells (negative) and
		/// cells already numbered by the fill (positive) are left out, which is what keeps
		/// ComputeGridDistances from queueing a cell twice.
		/// </summary>
		public List<GridCoord> Neighbors(ref int[,] grid, int size) {
			List<GridCoord> L = new List<GridCoord> ();
			if (x - 1 >= 0 && grid[x - 1, y] == 0) {
				L.Add(new GridCoord(x - 1, y));
			}
			if (x + 1 < size && grid[x + 1, y] == 0) {
				L.Add(new GridCoord(x + 1, y));
			}
			if (y - 1 >= 0 && grid[x, y - 1] == 0) {
				L.Add(new GridCoord(x, y - 1));
			}
			if (y + 1 < size && grid[x, y + 1] == 0) {
				L.Add(new GridCoord(x, y + 1));
			}
			return L;
		}
	}

	/**
	 * Generates a new track
	 */ 
	public int GenerateTrack(int seed) {

		// Sets scene-wide state on MainScript and RenderSettings (sun, water, headlights, skybox)
		// before any chunk is built; nothing in this file restores it.
		MainScript.Instance.SunLight.transform.rotation = Quaternion.Euler(new Vector3(20f, 254f, 290f));
		MainScript.Instance.SunLight.GetComponent<Light>().color = new Color32(255, 254, 152, 255);
		MainScript.Instance.NightWater.SetActive(true);
		MainScript.Instance.DayWater.SetActive(false);
		MainScript.Instance.HeadlightsOn = true;
		RenderSettings.skybox = MainScript.Instance.Track2Skybox;

		// Set track chunk size to specific value
		MainScript.GridChunkSize = 202.5f;

		// Clear old track
		MainScript.Instance.ClearTrack ();

		// -1 asks for a fresh seed; the seed actually used is returned at the end, so passing it
		// back in rebuilds the same layout and lateral shifts.
		if (seed == -1) {
			seed = MainScript.GenerateRandomSeed();
		}

		// Seed generator
		UnityEngine.Random.seed = seed;

		// Set new track chunk grid size
		MainScript.TrackChunkGrid = new TrackChunk[MainScript.TrackGridSize, MainScript.TrackGridSize];

		// Reset starting chunk
		MainScript.StartChunk = null;

		// Generate new track
		// Start with blocked out grid
		int size = 30;
		// Grid encoding used by every planner method. 0 is free. A positive value is the
		// flood-fill distance to current, with current itself at 1. -1 is the start cell. -1, -2
		// and -3 are planned forward, right and left moves. -4 marks the cell being left during
		// one step.
		int[,] grid = new int[size, size];
		// Serves three roles: the move budget passed to ValidMove as maxDist, the minimum plan
		// length the outer loop accepts, and, halved, the start coordinate 6.
		int maxStraitwayTrackLength = 12;

		// Safe-generate track
		List<int> move;
		// Counts rejected candidates for the cell being decided; reaching 4 means a dead end. It
		// is declared outside the do loop because the outer condition and the finish-line check
		// both read it.
		int safety = 0;
		// Indexed like lastMove, so slot i holds the cell for move code -1 - i (0 forward, 1
		// right, 2 left).
		GridCoord[] allMoves = new GridCoord[3];
		// Retries the plan while it ran into a dead end or came out shorter than 12 moves.
		do {
			// Clear list
			move = new List<int>();

			// Every attempt starts from an all-zero grid, wiping the previous attempt's track and
			// distances.
			SetGridToValue(ref grid, 0, size);

			// Init grid and track
			GridCoord start = new GridCoord(maxStraitwayTrackLength/2, maxStraitwayTrackLength/2);
			// current is the cell just behind start, and the walk is closed when next reaches it;
			// next is the cell in front. With the value 12 this gives start (6,6), current (6,5)
			// and next (6,7), so the walk begins heading +y.
			GridCoord current = new GridCoord(maxStraitwayTrackLength/2, maxStraitwayTrackLength/2 - 1);
			GridCoord next = new GridCoord(maxStraitwayTrackLength/2, maxStraitwayTrackLength/2 + 1);
			GridCoord origCoord = start;
			// Marking start as track stops the flood fill from passing through it, so distances to
			// current must run around the far side of the loop.
			grid[start.x, start.y] = -1;
			// Counts moves made so far; ValidMove receives it as currentDist.
			int carDirection = 0;
			// Generator so we know what direction the track is heading
			while ((next.x != current.x || next.y != current.y) && move.Count <= maxStraitwayTrackLength) {
				// Set next to be blocked temporarily
				grid[next.x, next.y] = -4;

				// Get all possiable moves
				ClearGridDistances(ref grid, 30);
				// Clearing first resets last step's distances to 0 so Neighbors treats those cells
				// as free again. The fill then numbers each free cell reachable from current as 1
				// plus its step count to current. The -4 on next keeps the route from running back
				// through the cell being left.
				ComputeGridDistances(ref grid, 30, current);

				// Compute possiable moves
				int dy = next.y - origCoord.y;
				// (dx, dy) is the unit heading from the previous cell into next. right rotates it
				// one way and left the other: for heading (0,1), right is (x+1, y) and left is
				// (x-1, y).
				int dx = next.x - origCoord.x;
				GridCoord forward = new GridCoord(next.x + dx, next.y + dy);
				GridCoord right = new GridCoord(next.x + dy, next.y - dx);
				GridCoord left = new GridCoord(next.x - dy, next.y + dx);
				allMoves[0] = forward;
				allMoves[1] = right;
				allMoves[2] = left;

				// Randomly pick direction, favouring forward
				int lastMove = UnityEngine.Random.Range(0, 5);
				if (lastMove >= 3) {
					lastMove = 0;
				}

				// Ensure next move is valid
				safety = 0;
				// Candidates are tried in cyclic order from the random pick. A pick of 1 checks
				// right, left, forward, then right again. Four failed checks leave safety at 4.
				while (!ValidMove(ref grid, size, allMoves[lastMove], carDirection, maxStraitwayTrackLength) && safety < 4) {
					lastMove++;
					lastMove %= 3;
					safety++;
				}

				// Check for possiable dead end
				if (safety == 4) {
					Debug.Log ("SAFTEY!");
					break;
				}

				// Update grid and check for loop
				grid[next.x, next.y] = -1 - lastMove;
				move.Add(-1 - lastMove);
				// Update
				origCoord = next;
				// The chosen cell becomes next and the cell just decided becomes origCoord, so the
				// next heading is recomputed from these two.
				next = allMoves[lastMove];
				carDirection++;
			}

			// After a normal exit, next is normally the closing cell. Its three onward cells are
			// compared with start, and the code of the one that enters start is appended as the
			// piece for the closing cell. If none matches, nothing is added.
			if (safety < 4) {
				// Look for finish line crossing
				int urdl_y = next.y - origCoord.y;
				int urdl_x = next.x - origCoord.x;
				GridCoord urdl_forward = new GridCoord(next.x + urdl_x, next.y + urdl_y);
				GridCoord urdl_right = new GridCoord(next.x + urdl_y, next.y - urdl_x);
				GridCoord urdl_left = new GridCoord(next.x - urdl_y, next.y + urdl_x);

				if (urdl_forward.x == start.x && urdl_forward.y == start.y) {
					move.Add(-1);
				}
				if (urdl_right.x == start.x && urdl_right.y == start.y) {
					move.Add(-2);
				}
				if (urdl_left.x == start.x && urdl_left.y == start.y) {
					move.Add(-3);
				}
			}

		} while (safety == 4 || move.Count < maxStraitwayTrackLength);

		// Generate new start chunk
		TrackChunk currentChunk = MainScript.StartChunk = GenerateStartLine();
		// Passed to each builder as its Difficulty argument.
		int lastSegment = 0;

		// Look for end straightaway
		int EndPosition = 0;
		// Walks back from the last move to the last forward move. For moves ending -1, -2, -3, the
		// loop steps back twice and end lands on the -1. If the last move is -1, end stays at
		// Count - 1.
		int end = move.Count - 1;
		for (int i = move.Count - 1; i > 0 && move[i] != -1; --i) {
			// Move backwards until we find a straight
			end = i - 1;
		}

		// Add all chunks (-1 forward, -2 right, -3 left)
		for (int i = 0; i < move.Count; ++i) {
			// The chosen forward piece is built by GenerateEndStraight, which brings the offset
			// back to 0. Only turns follow it, and turns keep the offset, so the loop rejoins the
			// centred start line.
			if (i == end) {
				currentChunk = GenerateEndStraight(lastSegment, currentChunk, ref EndPosition);
			} else if (move[i] == -3) {
				// A turn followed by the same turn gets Difficulty 0 and any other turn gets 1. In
				// the tightest curves only Difficulty above 0 lets boost vertices appear.
				if (i < move.Count-1 && move[i+1] == -3) {
					lastSegment = 0;
				} else {
					lastSegment = 1;
				}
				currentChunk = Track2Generator.Instance.GenerateRandomLeft(lastSegment, currentChunk, ref EndPosition);
			} else if (move[i] == -2) {
				if (i < move.Count-1 && move[i+1] == -2) {
					lastSegment = 0;
				} else {
					lastSegment = 1;
				}
				currentChunk = Track2Generator.Instance.GenerateRandomRight(lastSegment, currentChunk, ref EndPosition);
			} else if (move[i] == -1) {
				// Straights always get Difficulty 0; the straight builders store 0 on their
				// segments regardless.
				lastSegment = 0;
				currentChunk = Track2Generator.Instance.GenerateRandomStraight(lastSegment, currentChunk, ref EndPosition);
			}
		}

		// Closes the ring both ways, so the chunk list has no ends after this.
		currentChunk.Next = MainScript.StartChunk;
		MainScript.StartChunk.Previous = currentChunk;

		// Runs only after the ring is closed, so it sees the complete linked loop.
		MainScript.ProcessTrackSegments(4);
		return seed;
	}

	/// <summary>
	/// A candidate cell is accepted only if it is in bounds, still numbered by the fill, and close
	/// enough to current to finish within the budget. currentDist is the number of moves made and
	/// maxDist the budget.
	/// </summary>
	bool ValidMove(ref int[,] grid, int size, GridCoord move, int currentDist, int maxDist) {
		if (move.x < 0 || move.x >= size || move.y < 0 || move.y >= size) {
			return false;
		}
		// A value of 0 or less rejects track cells, the reserved -4 cell, and free cells the fill
		// could not reach, which would be cut off from current.
		if (grid [move.x, move.y] <= 0) {
			return false;
		}
		// The value minus 1 is the step count from the candidate back to current. With 5 moves
		// made, a cell valued 4 gives 5 + 3 = 8, which is accepted; a cell valued 8 gives 12 >=
		// 12, which is rejected. The cell current itself has value 1 and passes while fewer than
		// 12 moves are made.
		if (currentDist + grid[move.x, move.y] - 1 >= maxDist) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Fills distances outward from start in order of smallest value first. Each cell is numbered
	/// once, when first found, because Neighbors only returns zero cells. Start becomes 1, its free
	/// neighbours 2, theirs 3. Each pass scans the whole queue, so the cost grows with the square
	/// of the reachable area.
	/// </summary>
	void ComputeGridDistances(ref int[,] grid, int size, GridCoord start) {
		grid [start.x, start.y] = 1;
		List<GridCoord> q = new List<GridCoord> ();
		q.Add(start);

		while (q.Count > 0) {
			// Get node with lowest distance
			int minidx = 0;
			int min = int.MaxValue;
			for (int i = 0; i < q.Count; ++i) {
				// Every queued cell already holds a positive number; the scan picks the smallest,
				// and ties go to the earliest queued.
				if (grid[q[i].x, q[i].y] > 0) {
					if (grid[q[i].x, q[i].y] < min) {
						minidx = i;
						min = grid[q[i].x, q[i].y];
					}
				}
			}

			// Update list
			List<GridCoord> L = q[minidx].Neighbors(ref grid, size);
			for (int i = 0; i < L.Count; ++i) {
				// Neighbours are numbered as soon as they are found, which stops any other queued
				// cell from returning them again.
				grid[L[i].x, L[i].y] = min + 1;
			}

			// The processed cell leaves the queue; its newly numbered neighbours are appended for
			// later passes.
			q.RemoveAt(minidx);
			q.AddRange(L);
		}
	}

	/// <summary>
	/// Resets only positive cells, leaving every negative track or reserved mark in place for the
	/// next fill.
	/// </summary>
	void ClearGridDistances(ref int[,] grid, int size) {
		for (int x = 0; x < size; ++x) {
			for (int y = 0; y < size; ++y) {
				if (grid[x, y] > 0) {
					grid[x, y] = 0;
				}
			}
		}
	}

	/// <summary>
	/// Overwrites all size × size cells with value; the planner calls it with 0 to reset the grid
	/// between attempts.
	/// </summary>
	void SetGridToValue(ref int[,] grid, int value, int size) {
		for (int x = 0; x < size; ++x) {
			for (int y = 0; y < size; ++y) {
				grid[x, y] = value;
			}
		}
	}

	/** Generates a straight section of track **/
	public TrackChunk GenerateRandomStraight(int Difficulty, TrackChunk LastTrackChunk, ref int EndPosition) {
		int newEndPossition = Random.Range (-1, 2);
		int sub = newEndPossition - EndPosition;
		EndPosition = newEndPossition;
		if (sub == 1) {
			return GenerateStraightR1 (LastTrackChunk, Difficulty);
		} else if (sub == 2) {
			return GenerateStraightR2 (LastTrackChunk, Difficulty);
		} else if (sub == -1) {
			return GenerateStraightL1 (LastTrackChunk, Difficulty);
		} else if (sub == -2) {
			return GenerateStraightL2 (LastTrackChunk, Difficulty);
		} else {
			return GenerateStraight (LastTrackChunk, Difficulty);
		}
	}

	/** Generates a straight section of track **/
	public TrackChunk GenerateEndStraight(int Difficulty, TrackChunk LastTrackChunk, ref int EndPosition) {
		// Same selection as the random version, but the target offset is fixed at 0, so the track
		// centre ends this piece back on the cell's middle line.
		int newEndPossition = 0;
		int sub = newEndPossition - EndPosition;
		EndPosition = newEndPossition;
		if (sub == 1) {
			return GenerateStraightR1 (LastTrackChunk, Difficulty);
		} else if (sub == 2) {
			return GenerateStraightR2 (LastTrackChunk, Difficulty);
		} else if (sub == -1) {
			return GenerateStraightL1 (LastTrackChunk, Difficulty);
		} else if (sub == -2) {
			return GenerateStraightL2 (LastTrackChunk, Difficulty);
		} else {
			return GenerateStraight (LastTrackChunk, Difficulty);
		}
	}

	/** Generates a curved section of track **/
	public TrackChunk GenerateRandomRight(int Difficulty, TrackChunk LastTrackChunk, ref int EndPosition) {
		// Offset 1 picks the tightest right curve (radius 51.25), 0 the middle one (101.25) and -1
		// the widest (151.25). The radii step by 50, matching the 5 + 45 sideways shift of the
		// one-step straights. Curves leave EndPosition unchanged because the track keeps the same
		// side of the cell after turning.
		if (EndPosition == 1) {
			return GenerateRight90_1(Difficulty, LastTrackChunk);
		} else if (EndPosition == 0) {
			return GenerateRight90_2(Difficulty, LastTrackChunk);
		} else {
			return GenerateRight90_3(Difficulty, LastTrackChunk);
		}
	}

	/** Generates a curved section of track **/
	public TrackChunk GenerateRandomLeft(int Difficulty, TrackChunk LastTrackChunk, ref int EndPosition) {
		// Mirror of the right dispatcher: here offset -1 is the inner side of a left turn and gets
		// the tightest curve.
		if (EndPosition == -1) {
			return GenerateLeft90_1(Difficulty, LastTrackChunk);
		} else if (EndPosition == 0) {
			return GenerateLeft90_2(Difficulty, LastTrackChunk);
		} else {
			return GenerateLeft90_3(Difficulty, LastTrackChunk);
		}
	}

	/// <summary>
	/// Lays 45 segments along +z centred on the world origin, so z runs from -101.25 to 101.25.
	/// Each segment has 11 vertices across 45 units at height 5.3, and that height is published in
	/// TrackStartHeight.
	/// </summary>
	public TrackChunk GenerateStartLine() {
		int zs = 45;
		float xs = 45;
		float Height = 5.3f;
		MainScript.Instance.TrackStartHeight = Height;

		float zsl = (float)zs * TrackSegmentLength;

		TrackChunk Chunk = new TrackChunk ();
		bool WallFlip = false;
		for (int z = 0; z < zs; z++) {
			WallFlip = true;
			if(z%2 == 1) {
				WallFlip = false;
			}

			// percentA and percentB are the fractions of the run at the segment's near and far
			// edges; for z = 44 they are 44/45 and 1.
			float percentA = (float)z / (float)zs;
			float percentB = (float)(z + 1) / (float)zs;
			Vector3 FrontStart = new Vector3 (0, 0, (zsl * percentA) - (zsl / 2f));
			Vector3 FrontEnd = new Vector3 (0, 0, (zsl * percentB) - (zsl / 2f));
			Vector3 offset = Vector3.up * Height;
			TrackSegment NewSegment = new TrackSegment ();
			NewSegment.Type = TrackSegment.TS2_START;
			NewSegment.AITargetPercent = 0.5f;
			NewSegment.SegmentStart = (z == 0);
			NewSegment.SegmentEnd = ((z + 1) == zs);
			NewSegment.Difficulty = 0;
			// Orders run from -45 to -1, so the first segment of the next chunk, numbered
			// EndTrackSegment.order + 1, gets 0.
			NewSegment.order = z - zs;
			for (int x = 0; x < 11; x++) {
				float percents = (float)x / 10f;
				Vector3 VertexStart = FrontStart + new Vector3 (-xs / 2f + xs * percents, 0, 0) + offset;
				Vector3 VertexEnd = FrontEnd + new Vector3 (-xs / 2f + xs * percents, 0, 0) + offset;
				TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo (){
					_PositionStart = VertexStart, 
					_PositionEnd = VertexEnd,
					_NormalStart = Vector3.up, 
					_NormalEnd = Vector3.up,
					_Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT
				};
				// Only the last segment, order -1, gets the checker surface on all 11 vertices.
				if (NewSegment.order == -1)
					info._Type = TrackSegment.SegmentVertexInfo.TS_CHECKER;
				NewSegment.AddSegment (info);
			}
			// Even segments are red and odd ones white. The next builder reads the last wall
			// colour to continue the alternation.
			if (WallFlip) {
				NewSegment._WallLeft._Type = Wall.WT_SOLID_RED;
				NewSegment._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				NewSegment._WallLeft._Type = Wall.WT_SOLID_WHITE;
				NewSegment._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			// The first and last segments close the walls at the chunk's ends; the left wall uses
			// StartCap at the first segment and EndCap at the last, the right wall the reverse.
			if (z == 0) {
				NewSegment._WallLeft.StartCap = true;
				NewSegment._WallRight.EndCap = true;
			}
			if (z == zs - 1) {
				NewSegment._WallLeft.EndCap = true;
				NewSegment._WallRight.StartCap = true;
			}
			Chunk.AddTrackSegment (NewSegment);
		}
		MainScript.AddChunk (Chunk);
		return Chunk;
	}

    /// <summary>
    /// Builds a 202.5-unit straight continuing from the previous chunk, with heights taken from the
    /// EggCrate map. The chunk is linked to the previous one and registered before it is returned.
    /// </summary>
    public TrackChunk GenerateStraight(TrackChunk LastChunk, int Difficulty) {
        Texture2D HeightMap = MainScript.Instance.EggCrate;

        TrackSegment EndTrackSegment = LastChunk.LastSegment;

        TrackChunk Chunk = new TrackChunk();
        Chunk.Previous = LastChunk;
        LastChunk.Next = Chunk;

        bool WallFlip = false;
        // A red or blue previous wall sets WallFlip true. The flip at the top of the loop then
        // makes the first segment white, continuing the alternation across chunks.
        if (EndTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || EndTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE) {
            WallFlip = true;
        }
        int zs = 45;
        float xs = 45;
        float zsl = (float)zs * TrackSegmentLength;

        // Find Next Start Point
        Vector3 StartingPoint = EndTrackSegment.GetBeziSurface(new Vector2(0.5f, 1f));
        Vector3 x_line = EndTrackSegment.GetBeziSurface(new Vector2(1.0f, 1f)) - StartingPoint;
        Vector3 x_dir = x_line.normalized;

        // Next Start Direction
        Vector3 z_dir = EndTrackSegment.GetForward();

        for (int z = 0; z < zs; z++) {
            WallFlip = !WallFlip;
            float percentA = (float)z / (float)zs;
            float percentB = (float)(z + 1) / (float)zs;
            // Edges advance 4.5 units per segment along z_dir, so segment z spans 4.5·z to 4.5·(z
            // + 1) from the start point.
            Vector3 FrontStart = StartingPoint + z_dir * (zsl * percentA);
            Vector3 FrontEnd = StartingPoint + z_dir * (zsl * percentB);
            TrackSegment NewSegment = new TrackSegment();
            NewSegment.Type = TrackSegment.TS2_STRAIGHT;
            NewSegment.AITargetPercent = 0.5f;
            NewSegment.SegmentStart = (z == 0);
            NewSegment.SegmentEnd = ((z + 1) == zs);
            NewSegment.Difficulty = 0;
            // Orders continue from the previous chunk's last segment without gaps.
            NewSegment.order = z + EndTrackSegment.order + 1;
            for (int x = 0; x < 11; x++) {
                // Red of pixel (x, z) sets the near edge and red of (x, z + 1) the far edge, each
                // scaled by 5. Adjacent segments read the same texture row at their shared edge,
                // so their heights match.
                Color cA = HeightMap.GetPixel(x, z);
                float hA = cA.r;
                Color cB = HeightMap.GetPixel(x, z + 1);
                float hB = cB.r;
                // percents runs from -0.5 to 0.5 in steps of 0.1, placing vertices from -22.5 to
                // 22.5 units across, 4.5 apart.
                float percents = ((float)x / 10f) - 0.5f;
                Vector3 VertexStart = FrontStart + x_dir * (xs * percents) + (hA * 5 * Vector3.up);
                Vector3 VertexEnd = FrontEnd + x_dir * (xs * percents) + (hB * 5 * Vector3.up);
                NewSegment.AddSegment(new TrackSegment.SegmentVertexInfo() {
                    _PositionStart = VertexStart,
                    _PositionEnd = VertexEnd,
                    _NormalStart = Vector3.up,
                    _NormalEnd = Vector3.up,
                    _Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT
                });
            }
            // Interior segments get the open wall types.
            if (WallFlip) {
                NewSegment._WallLeft._Type = Wall.WT_OPEN_LEFT;
                NewSegment._WallRight._Type = Wall.WT_OPEN_RIGHT;
            } else {
                NewSegment._WallLeft._Type = Wall.WT_OPEN_LEFT;
                NewSegment._WallRight._Type = Wall.WT_OPEN_RIGHT;
            }
            // Only the first and last segments get solid walls, in the alternating colour and
            // capped at both ends.
            if (z == 0 || z == (zs - 1)) {
                if (WallFlip) {
                    NewSegment._WallLeft._Type = Wall.WT_SOLID_RED;
                    NewSegment._WallRight._Type = Wall.WT_SOLID_RED;
                } else {
                    NewSegment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                    NewSegment._WallRight._Type = Wall.WT_SOLID_WHITE;
                }
                NewSegment._WallLeft.StartCap = NewSegment._WallLeft.EndCap = true;
                NewSegment._WallRight.StartCap = NewSegment._WallRight.EndCap = true;
            }
            Chunk.AddTrackSegment(NewSegment);
        }
        MainScript.AddChunk(Chunk);

        return Chunk;
    }

    /// <summary>
    /// Shifts the track one offset step toward the u = 1 side while rolling the cross-section,
    /// using the TrackR1 map for heights, holes and boosts.
    /// </summary>
    public TrackChunk GenerateStraightR1(TrackChunk LastChunk, int Difficulty) {
        Texture2D HeightMap = MainScript.Instance.TrackR1;

        TrackSegment EndTrackSegment = LastChunk.LastSegment;

        TrackChunk Chunk = new TrackChunk();
        Chunk.Previous = LastChunk;
        LastChunk.Next = Chunk;

        bool WallFlip = false;
        if (EndTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || EndTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE) {
            WallFlip = true;
        }
        int zs = 45;
        float xs = 45;
        float Offset = 0.3f;
        float zsl = (float)zs * TrackSegmentLength;

        // Find Next Start Point
        Vector3 StartingPoint = EndTrackSegment.GetBeziSurface(new Vector2(0.5f, 1f));
        Vector3 x_line = EndTrackSegment.GetBeziSurface(new Vector2(1.0f, 1f)) - StartingPoint;
        Vector3 x_dir = x_line.normalized;

        // Next Start Direction
        Vector3 z_dir = EndTrackSegment.GetForward();
        // The cross direction at the far end is x_dir rolled by TrackBend around the forward axis.
        // Lerp between the two blends the roll in across the chunk, reaching the full 20° at the
        // last edge.
        Vector3 x_dir2 = Quaternion.AngleAxis(TrackBend, z_dir) * x_dir;

        // The sideways shift uses a horizontal version of x_dir, so a roll on the previous edge
        // does not push the shift up or down.
        Vector3 x_flat = x_dir;
        x_flat.y = 0;
        x_flat.Normalize();

        for (int z = 0; z < zs; z++) {
            WallFlip = !WallFlip;
            float percentA = (float)z / (float)zs;
            float percentB = (float)(z + 1) / (float)zs;
            Vector3 lineX_dir1 = Vector3.Lerp(x_dir, x_dir2, percentA);
            Vector3 lineX_dir2 = Vector3.Lerp(x_dir, x_dir2, percentB);
            // Each edge moves 50 units (5 + 45) sideways, scaled by Tween.sigmoid of its progress,
            // while still advancing 202.5 units forward over the chunk.
            Vector3 FrontStart = StartingPoint + x_flat * (5f + xs) * Tween.sigmoid(percentA) + z_dir * (zsl * percentA);
            Vector3 FrontEnd = StartingPoint + x_flat * (5f + xs) * Tween.sigmoid(percentB) + z_dir * (zsl * percentB);
            Vector3 offset = Vector3.up * Offset;

            TrackSegment NewSegment = new TrackSegment();
            NewSegment.AITargetPercent = 0.5f;
            NewSegment.Type = TrackSegment.TS2_R1;
            NewSegment.SegmentStart = (z == 0);
            NewSegment.SegmentEnd = ((z + 1) == zs);
            NewSegment.Difficulty = 0;
            NewSegment.order = z + EndTrackSegment.order + 1;

            bool hasSpeedUp = false;
            for (int x = 0; x < 11; x++) {
                Color heightColor = HeightMap.GetPixel(x, z);
                float hightA = heightColor.r;
                Color heightColorNext = HeightMap.GetPixel(x, z + 1);
                float hightB = heightColorNext.r;
                float percents = ((float)x / 10f) - 0.5f;
                // Heights here use red × 3.
                Vector3 VertexStart = FrontStart + lineX_dir1 * (xs * percents) + 3 * hightA * Vector3.up;
                Vector3 VertexEnd = FrontEnd + lineX_dir2 * (xs * percents) + 3 * hightB * Vector3.up;
                TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
                info._PositionStart = VertexStart;
                info._PositionEnd = VertexEnd;
                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;
                // Blue above 0.2 marks a hole vertex: above 0.7 gives HOLE_END, above 0.5 HOLE,
                // otherwise HOLE_START. Otherwise green above 0.2 gives a boost vertex, and any
                // other pixel gives asphalt.
                Color mapColor = HeightMap.GetPixel(x, z);
                if (mapColor.b > 0.2f) {
                    // Speed up
                    Color mapColor2 = HeightMap.GetPixel(x, z);
                    if (mapColor2.b > 0.7f) {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_HOLE_END;
                    } else if (mapColor2.b > 0.5f) {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_HOLE;
                    } else {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_HOLE_START;
                    }
                    hasSpeedUp = true;
                } else {
                    Color mapColor2 = HeightMap.GetPixel(x, z);
                    if (mapColor2.g > 0.2f) {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
                    } else {
                        info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                    }
                }
                NewSegment.AddSegment(info);
            }
            // A segment with any hole vertex gets no walls; otherwise walls alternate red and
            // white as in the other pieces.
            if (hasSpeedUp) {
                NewSegment._WallLeft._Type = Wall.WT_NONE;
                NewSegment._WallRight._Type = Wall.WT_NONE;
            } else if (WallFlip) {
                NewSegment._WallLeft._Type = Wall.WT_SOLID_RED;
                NewSegment._WallRight._Type = Wall.WT_SOLID_RED;
            } else {
                NewSegment._WallLeft._Type = Wall.WT_SOLID_WHITE;
                NewSegment._WallRight._Type = Wall.WT_SOLID_WHITE;
            }
            // Every R1 segment is capped at both ends of both walls, whether or not it is first or
            // last.
            NewSegment._WallLeft.StartCap = NewSegment._WallLeft.EndCap = true;
            NewSegment._WallRight.StartCap = NewSegment._WallRight.EndCap = true;
            if (z == 0) {
                NewSegment._WallLeft.StartCap = true;
                NewSegment._WallRight.EndCap = true;
            }
            if (z == (zs - 1)) {
                NewSegment._WallLeft.EndCap = true;
                NewSegment._WallRight.StartCap = true;
            }
            Chunk.AddTrackSegment(NewSegment);
        }
        MainScript.AddChunk(Chunk);
        return Chunk;
    }

	/// <summary>
	/// The two-step right shift: 100 units sideways (2 × 50), a 40° roll and no height offset, with
	/// boosts where TrackR2's green exceeds 0.4.
	/// </summary>
	public TrackChunk GenerateStraightR2(TrackChunk LastChunk, int Difficulty) {
		Texture2D HeightMap = MainScript.Instance.TrackR2;
		
		TrackSegment EndTrackSegment = LastChunk.LastSegment;
		
		TrackChunk Chunk = new TrackChunk ();
		Chunk.Previous = LastChunk;
		LastChunk.Next = Chunk;
		
		bool WallFlip = false;
		if (EndTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || EndTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE) {
			WallFlip = true;
		}
		int zs = 45;
		float xs = 45;
		float Offset = 5.3f;
		float zsl = (float)zs * TrackSegmentLength;
		
		// Find Next Start Point
		Vector3 StartingPoint = EndTrackSegment.GetBeziSurface(new Vector2(0.5f, 1f));
		Vector3 x_line = EndTrackSegment.GetBeziSurface(new Vector2(1.0f, 1f)) - StartingPoint;
		Vector3 x_dir = x_line.normalized;
		
		// Next Start Direction
		Vector3 z_dir = EndTrackSegment.GetForward();
		Vector3 x_dir2 = Quaternion.AngleAxis(40, z_dir) * x_dir;
		
		Vector3 x_flat = x_dir;
		x_flat.y = 0;
		x_flat.Normalize();
		
		for (int z = 0; z < zs; z++) {
			WallFlip = !WallFlip;
			float percentA = (float)z / (float)zs;
			float percentB = (float)(z+1) / (float)zs;
			Vector3 lineX_dir1 = Vector3.Lerp(x_dir, x_dir2, percentA);
			Vector3 lineX_dir2 = Vector3.Lerp(x_dir, x_dir2, percentB);
			Vector3 FrontStart = StartingPoint + x_flat * 2 * (5f + xs) * Tween.sigmoid(percentA) + z_dir * (zsl * percentA);
			Vector3 FrontEnd = StartingPoint + x_flat * 2 * (5f + xs) * Tween.sigmoid(percentB) + z_dir * (zsl * percentB);
			Vector3 offset = Vector3.up * Offset;

			TrackSegment NewSegment = new TrackSegment();
			// Falls linearly with progress: 0.85 at the first segment and 0.85 - 0.7 × 44/45 ≈
			// 0.166 at the last.
			NewSegment.AITargetPercent = (-0.7f)*percentA + 0.85f;
			NewSegment.Type = TrackSegment.TS2_R2;
			NewSegment.SegmentStart = (z == 0);
			NewSegment.SegmentEnd = ((z+1) == zs);
			NewSegment.Difficulty = 0;
			NewSegment.order = z + EndTrackSegment.order + 1;
			for (int x = 0; x < 11; x++) {
				float percents = ((float)x / 10f) - 0.5f;
				Vector3 VertexStart = FrontStart + lineX_dir1 * (xs * percents);
				Vector3 VertexEnd = FrontEnd + lineX_dir2 * (xs * percents);
				TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
				info._PositionStart = VertexStart;
				info._PositionEnd = VertexEnd;
				info._NormalStart = Vector3.up;
				info._NormalEnd = Vector3.up;
				if (HeightMap.GetPixel(x, z).g > 0.4f) {
					info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
				} else {
					info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				}
				NewSegment.AddSegment(info);
			}
			if (WallFlip) {
				NewSegment._WallLeft._Type = Wall.WT_SOLID_RED;
				NewSegment._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				NewSegment._WallLeft._Type = Wall.WT_SOLID_WHITE;
				NewSegment._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			if (z == 0) {
				NewSegment._WallLeft.StartCap = true;
				NewSegment._WallRight.EndCap = true;
			}
			if (z == (zs - 1)) {
				NewSegment._WallLeft.EndCap = true;
				NewSegment._WallRight.StartCap = true;
			}
			Chunk.AddTrackSegment(NewSegment);
		}
		MainScript.AddChunk(Chunk);
		return Chunk;
	}

	/// <summary>
	/// Mirror of R1: the cross-section rolls by -TrackBend, the 50-unit shift goes toward the u = 0
	/// side, and TrackL1's green above 0.4 marks boosts. No heights are applied.
	/// </summary>
	public TrackChunk GenerateStraightL1(TrackChunk LastChunk, int Difficulty) {
		Texture2D HeightMap = MainScript.Instance.TrackL1;
		
		TrackSegment EndTrackSegment = LastChunk.LastSegment;
		
		TrackChunk Chunk = new TrackChunk ();
		Chunk.Previous = LastChunk;
		LastChunk.Next = Chunk;
		
		bool WallFlip = false;
		if (EndTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || EndTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE) {
			WallFlip = true;
		}
		int zs = 45;
		float xs = 45;
		float Offset = 0.3f;
		float zsl = (float)zs * TrackSegmentLength;
		
		// Find Next Start Point
		Vector3 StartingPoint = EndTrackSegment.GetBeziSurface(new Vector2(0.5f, 1f));
		Vector3 x_line = EndTrackSegment.GetBeziSurface(new Vector2(1.0f, 1f)) - StartingPoint;
		Vector3 x_dir = x_line.normalized;
		
		// Next Start Direction
		Vector3 z_dir = EndTrackSegment.GetForward();
		Vector3 x_dir2 = Quaternion.AngleAxis(-TrackBend, z_dir) * x_dir;
		
		Vector3 x_flat = x_dir;
		x_flat.y = 0;
		x_flat.Normalize();
		
		for (int z = 0; z < zs; z++) {
			WallFlip = !WallFlip;
			float percentA = (float)z / (float)zs;
			float percentB = (float)(z+1) / (float)zs;
			Vector3 lineX_dir1 = Vector3.Lerp(x_dir, x_dir2, percentA);
			Vector3 lineX_dir2 = Vector3.Lerp(x_dir, x_dir2, percentB);
			Vector3 FrontStart = StartingPoint - x_flat * (5f + xs) * Tween.sigmoid(percentA) + z_dir * (zsl * percentA);
			Vector3 FrontEnd = StartingPoint - x_flat * (5f + xs) * Tween.sigmoid(percentB) + z_dir * (zsl * percentB);
			Vector3 offset = Vector3.up * Offset;
			
			TrackSegment NewSegment = new TrackSegment();
			// Rises from 0.25 at the first segment to 0.25 + 0.5 × 44/45 ≈ 0.739 at the last.
			NewSegment.AITargetPercent = 0.5f*percentA + 0.25f;
			NewSegment.Type = TrackSegment.TS2_L1;
			NewSegment.SegmentStart = (z == 0);
			NewSegment.SegmentEnd = ((z+1) == zs);
			NewSegment.Difficulty = 0;
			NewSegment.order = z + EndTrackSegment.order + 1;
			for (int x = 0; x < 11; x++) {
				float percents = ((float)x / 10f) - 0.5f;
				Vector3 VertexStart = FrontStart + lineX_dir1 * (xs * percents);
				Vector3 VertexEnd = FrontEnd + lineX_dir2 * (xs * percents);
				TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
				info._PositionStart = VertexStart;
				info._PositionEnd = VertexEnd;
				info._NormalStart = Vector3.up;
				info._NormalEnd = Vector3.up;
				if (HeightMap.GetPixel(x, z).g > 0.4f) {
					info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
				} else {
					info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				}
				NewSegment.AddSegment(info);
			}
			if (WallFlip) {
				NewSegment._WallLeft._Type = Wall.WT_SOLID_RED;
				NewSegment._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				NewSegment._WallLeft._Type = Wall.WT_SOLID_WHITE;
				NewSegment._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			if (z == 0) {
				NewSegment._WallLeft.StartCap = true;
				NewSegment._WallRight.EndCap = true;
			}
			if (z == (zs - 1)) {
				NewSegment._WallLeft.EndCap = true;
				NewSegment._WallRight.StartCap = true;
			}
			Chunk.AddTrackSegment(NewSegment);
		}
		MainScript.AddChunk(Chunk);
		return Chunk;
	}
	
	/// <summary>
	/// Mirror of R2: a 100-unit shift toward u = 0 and a -40° roll, with boosts from the TrackR2
	/// map read with columns reversed.
	/// </summary>
	public TrackChunk GenerateStraightL2(TrackChunk LastChunk, int Difficulty) {
		Texture2D HeightMap = MainScript.Instance.TrackR2;
		
		TrackSegment EndTrackSegment = LastChunk.LastSegment;
		
		TrackChunk Chunk = new TrackChunk ();
		Chunk.Previous = LastChunk;
		LastChunk.Next = Chunk;
		
		bool WallFlip = false;
		if (EndTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || EndTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE) {
			WallFlip = true;
		}
		int zs = 45;
		float xs = 45;
		float Offset = 0.3f;
		float zsl = (float)zs * TrackSegmentLength;
		
		// Find Next Start Point
		Vector3 StartingPoint = EndTrackSegment.GetBeziSurface(new Vector2(0.5f, 1f));
		Vector3 x_line = EndTrackSegment.GetBeziSurface(new Vector2(1.0f, 1f)) - StartingPoint;
		Vector3 x_dir = x_line.normalized;
		
		// Next Start Direction
		Vector3 z_dir = EndTrackSegment.GetForward();
		Vector3 x_dir2 = Quaternion.AngleAxis(-40, z_dir) * x_dir;
		
		Vector3 x_flat = x_dir;
		x_flat.y = 0;
		x_flat.Normalize();
		
		for (int z = 0; z < zs; z++) {
			WallFlip = !WallFlip;
			float percentA = (float)z / (float)zs;
			float percentB = (float)(z+1) / (float)zs;
			Vector3 lineX_dir1 = Vector3.Lerp(x_dir, x_dir2, percentA);
			Vector3 lineX_dir2 = Vector3.Lerp(x_dir, x_dir2, percentB);
			Vector3 FrontStart = StartingPoint - x_flat * 2 * (5f + xs) * Tween.sigmoid(percentA) + z_dir * (zsl * percentA);
			Vector3 FrontEnd = StartingPoint - x_flat * 2 * (5f + xs) * Tween.sigmoid(percentB) + z_dir * (zsl * percentB);
			Vector3 offset = Vector3.up * Offset;
			
			TrackSegment NewSegment = new TrackSegment();
			// Rises from 0.15 to 0.15 + 0.7 × 44/45 ≈ 0.834 across the chunk.
			NewSegment.AITargetPercent = 0.7f*percentA + 0.15f;
			NewSegment.Type = TrackSegment.TS2_L2;
			NewSegment.SegmentStart = (z == 0);
			NewSegment.SegmentEnd = ((z+1) == zs);
			NewSegment.Difficulty = 0;
			NewSegment.order = z + EndTrackSegment.order + 1;
			for (int x = 0; x < 11; x++) {
				float percents = ((float)x / 10f) - 0.5f;
				Vector3 VertexStart = FrontStart + lineX_dir1 * (xs * percents);
				Vector3 VertexEnd = FrontEnd + lineX_dir2 * (xs * percents);
				TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
				info._PositionStart = VertexStart;
				info._PositionEnd = VertexEnd;
				info._NormalStart = Vector3.up;
				info._NormalEnd = Vector3.up;
				// The column index TrackDefaultLanes - x - 1 mirrors the map across the track; the
				// green threshold here is 0.2.
				if (HeightMap.GetPixel(TrackDefaultLanes-x-1, z).g > 0.2f) {
					info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
				} else {
					info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				}
				NewSegment.AddSegment(info);
			}
			if (WallFlip) {
				NewSegment._WallLeft._Type = Wall.WT_SOLID_RED;
				NewSegment._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				NewSegment._WallLeft._Type = Wall.WT_SOLID_WHITE;
				NewSegment._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			if (z == 0) {
				NewSegment._WallLeft.StartCap = true;
				NewSegment._WallRight.EndCap = true;
			}
			if (z == (zs - 1)) {
				NewSegment._WallLeft.EndCap = true;
				NewSegment._WallRight.StartCap = true;
			}
			Chunk.AddTrackSegment(NewSegment);
		}
		MainScript.AddChunk(Chunk);
		return Chunk;
	}

    /// <summary>
    /// The tightest right curve: a 90° arc of 20 segments around a pivot 51.25 units toward the u =
    /// 1 side, with heights and boosts from the TrackRight90_2 map.
    /// </summary>
    public TrackChunk GenerateRight90_1(int Difficulty, TrackChunk LastChunk) {
        Texture2D HeightMap = MainScript.Instance.TrackRight90_2;

        TrackSegment EndTrackSegment = LastChunk.LastSegment;

        TrackChunk Chunk = new TrackChunk();
        Chunk.Previous = LastChunk;
        LastChunk.Next = Chunk;
        int xs = 20;
        float Offset = 45f;

        // 202.5 / 2 - 45 - 5 = 51.25, which is 50 less than the middle curve's 101.25 and matches
        // an offset of +1.
        float segmentOffset = (MainScript.GridChunkSize / 2f) - Offset - 5f;

        Vector3 StartingPoint = EndTrackSegment.GetBeziSurface(new Vector2(0.5f, 1f));
        // Line points from the u = 1 edge to the centre. Flattened, it puts the pivot
        // segmentOffset units toward u = 1. segmentLine1 is the vector from the pivot back to the
        // start point.
        Vector3 Line = (StartingPoint - EndTrackSegment.GetBeziSurface(new Vector2(1f, 1f))).normalized;
        Vector3 xLine = Line;
        xLine.y = 0;
        xLine.Normalize();
        Vector3 segmentStart = StartingPoint - xLine * segmentOffset;

        Vector3 segmentLine1 = xLine * segmentOffset;

        // Starts true and turns false after a red or blue wall. Here the flag is used before it
        // flips, so a red or blue previous wall still leads to a white first segment.
        bool WallFlip = true;
        if (EndTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || EndTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE) {
            WallFlip = false;
        }
        for (int x = 0; x < xs; x++) {
            TrackSegment NewSegment = new TrackSegment();
            NewSegment.Type = TrackSegment.TS2_90_1;
            NewSegment.AITargetPercent = 0.75f;
            NewSegment.SegmentStart = (x == 0);
            NewSegment.SegmentEnd = ((x + 1) == xs);
            NewSegment.Difficulty = Difficulty;
            NewSegment.order = EndTrackSegment.order + 1 + x;

            // Start Points
            float percentA = (float)x / (float)xs;
            float percentB = ((float)x + 1) / (float)xs;

            // The radius vector and the cross direction are rotated by the same angle, keeping
            // each cross-section pointing at the pivot. At progress 0, segmentStart + newLine1 is
            // exactly the start point.
            Vector3 newLine1 = Quaternion.AngleAxis(percentA * 90f, Vector3.up) * segmentLine1;
            Vector3 newLine2 = Quaternion.AngleAxis(percentB * 90f, Vector3.up) * segmentLine1;

            Vector3 cLine1 = Quaternion.AngleAxis(percentA * 90f, Vector3.up) * -Line;
            Vector3 cLine2 = Quaternion.AngleAxis(percentB * 90f, Vector3.up) * -Line;

            for (int z = 0; z <= TrackDefaultLanes; z++) {
                float newHeight1 = HeightMap.GetPixel(z, x).r;
                float newHeight2 = HeightMap.GetPixel(z, x + 1).r;
                // angle is computed but not used in the vertex positions below.
                float angle = ((float)z / 10f) * Offset;
                float percentz = ((float)z / 10f) - 0.5f;
                TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
                // Each vertex is the point on the arc, plus the cross offset (45 × percentz, from
                // -22.5 to 22.5), plus the map's red × 1.5 as height.
                info._PositionStart = newLine1 + segmentStart + cLine1 * Offset * percentz + newHeight1 * 1.5f * Vector3.up;
                info._PositionEnd = newLine2 + segmentStart + cLine2 * Offset * percentz + newHeight2 * 1.5f * Vector3.up;
                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;
                // Boosts are allowed only when Difficulty is above 0, so a tight right turn
                // followed by another right turn has none. Any boost vertex marks the segment
                // _NoSmoothEnd.
                if (HeightMap.GetPixel(z, x).g > 0.2f && Difficulty > 0) {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
                    NewSegment._NoSmoothEnd = true;
                } else {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                }
                NewSegment.AddSegment(info);
            }
            if (WallFlip) {
                NewSegment._WallLeft._Type = Wall.WT_BUMPER_BLUE;
                NewSegment._WallRight._Type = Wall.WT_BUMPER_BLUE;
            } else {
                NewSegment._WallLeft._Type = Wall.WT_BUMPER_WHITE;
                NewSegment._WallRight._Type = Wall.WT_BUMPER_WHITE;
            }
            WallFlip = !WallFlip;
            if (x == 0) {
                NewSegment._WallLeft.StartCap = true;
                NewSegment._WallRight.EndCap = true;
            } else if (x == (xs - 1)) {
                NewSegment._WallLeft.EndCap = true;
                NewSegment._WallRight.StartCap = true;
            }
            Chunk.AddTrackSegment(NewSegment);
        }
        MainScript.AddChunk(Chunk);
        return Chunk;
    }

    /// <summary>
    /// The middle right curve: radius 101.25, 40 segments, heights as red × 3, and boosts from
    /// green above 0.2 regardless of Difficulty.
    /// </summary>
    public TrackChunk GenerateRight90_2(int Difficulty, TrackChunk LastChunk) {
        Texture2D HeightMap = MainScript.Instance.TrackRight90_2;

        TrackSegment EndTrackSegment = LastChunk.LastSegment;

        TrackChunk Chunk = new TrackChunk();
        Chunk.Previous = LastChunk;
        LastChunk.Next = Chunk;
        int xs = 40;
        float Offset = 45;

        float segmentOffset = (MainScript.GridChunkSize / 2f);

        Vector3 StartingPoint = EndTrackSegment.GetBeziSurface(new Vector2(0.5f, 1f));
        Vector3 Line = (StartingPoint - EndTrackSegment.GetBeziSurface(new Vector2(1f, 1f))).normalized;
        Vector3 xLine = Line;
        xLine.y = 0;
        xLine.Normalize();
        Vector3 segmentStart = StartingPoint - xLine * segmentOffset;

        Vector3 segmentLine1 = xLine * segmentOffset;

        bool WallFlip = true;
        if (EndTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || EndTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE) {
            WallFlip = false;
        }
        for (int x = 0; x < xs; x++) {
            TrackSegment NewSegment = new TrackSegment();
            NewSegment.Type = TrackSegment.TS2_90_2;
            NewSegment.AITargetPercent = 0.5f;
            NewSegment.SegmentStart = (x == 0);
            NewSegment.SegmentEnd = ((x + 1) == xs);
            NewSegment.Difficulty = Difficulty;
            NewSegment.order = EndTrackSegment.order + 1 + x;

            // Start Points
            float percentA = (float)x / (float)xs;
            float percentB = ((float)x + 1) / (float)xs;

            Vector3 newLine1 = Quaternion.AngleAxis(percentA * 90f, Vector3.up) * segmentLine1;
            Vector3 newLine2 = Quaternion.AngleAxis(percentB * 90f, Vector3.up) * segmentLine1;

            Vector3 cLine1 = Quaternion.AngleAxis(percentA * 90f, Vector3.up) * -Line;
            Vector3 cLine2 = Quaternion.AngleAxis(percentB * 90f, Vector3.up) * -Line;

            for (int z = 0; z <= TrackDefaultLanes; z++) {
                float newHeight1 = HeightMap.GetPixel(z, x).r;
                float newHeight2 = HeightMap.GetPixel(z, x + 1).r;
                float angle = ((float)z / 10f) * Offset;
                float percentz = ((float)z / 10f) - 0.5f;
                TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
                info._PositionStart = newLine1 + segmentStart + cLine1 * Offset * percentz + Vector3.up * newHeight1 * 3;
                info._PositionEnd = newLine2 + segmentStart + cLine2 * Offset * percentz + Vector3.up * newHeight2 * 3;
                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;
                if (HeightMap.GetPixel(z, x).g > 0.2f) {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
                    NewSegment._NoSmoothEnd = true;
                } else {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                }
                NewSegment.AddSegment(info);
            }
            if (WallFlip) {
                NewSegment._WallLeft._Type = Wall.WT_BUMPER_BLUE;
                NewSegment._WallRight._Type = Wall.WT_BUMPER_BLUE;
            } else {
                NewSegment._WallLeft._Type = Wall.WT_BUMPER_WHITE;
                NewSegment._WallRight._Type = Wall.WT_BUMPER_WHITE;
            }
            WallFlip = !WallFlip;
            if (x == 0) {
                NewSegment._WallLeft.StartCap = true;
                NewSegment._WallRight.EndCap = true;
            }
            if (x == xs - 1) {
                NewSegment._WallLeft.EndCap = true;
                NewSegment._WallRight.StartCap = true;
            }
            Chunk.AddTrackSegment(NewSegment);
        }
        MainScript.AddChunk(Chunk);
        return Chunk;
    }

    /// <summary>
    /// The widest right curve, radius 151.25. The 20, 40 and 60 segment counts keep the centre-line
    /// step near 4 units: 51.25π/40 ≈ 4.03, 101.25π/80 ≈ 3.98, 151.25π/120 ≈ 3.96.
    /// </summary>
    public TrackChunk GenerateRight90_3(int Difficulty, TrackChunk LastChunk) {
        Texture2D HeightMap = MainScript.Instance.TrackRight90_3;

        TrackSegment EndTrackSegment = LastChunk.LastSegment;

        TrackChunk Chunk = new TrackChunk();
        Chunk.Previous = LastChunk;
        LastChunk.Next = Chunk;
        int xs = 60;
        float Offset = 45;

        float segmentOffset = (MainScript.GridChunkSize / 2f) + 5 + Offset;

        Vector3 StartingPoint = EndTrackSegment.GetBeziSurface(new Vector2(0.5f, 1f));
        Vector3 Line = (StartingPoint - EndTrackSegment.GetBeziSurface(new Vector2(1f, 1f))).normalized;
        Vector3 xLine = Line;
        xLine.y = 0;
        xLine.Normalize();
        Vector3 segmentStart = StartingPoint - xLine * segmentOffset;

        Vector3 segmentLine1 = xLine * segmentOffset;

        bool WallFlip = true;
        if (EndTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || EndTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE) {
            WallFlip = false;
        }
        for (int x = 0; x < xs; x++) {
            TrackSegment NewSegment = new TrackSegment();
            NewSegment.Type = TrackSegment.TS2_90_3;
            NewSegment.AITargetPercent = 0.5f;
            NewSegment.SegmentStart = (x == 0);
            NewSegment.SegmentEnd = ((x + 1) == xs);
            NewSegment.Difficulty = Difficulty;
            NewSegment.order = EndTrackSegment.order + 1 + x;

            // Start Points
            float percentA = (float)x / (float)xs;
            float percentB = ((float)x + 1) / (float)xs;

            Vector3 newLine1 = Quaternion.AngleAxis(percentA * 90f, Vector3.up) * segmentLine1;
            Vector3 newLine2 = Quaternion.AngleAxis(percentB * 90f, Vector3.up) * segmentLine1;

            Vector3 cLine1 = Quaternion.AngleAxis(percentA * 90f, Vector3.up) * -Line;
            Vector3 cLine2 = Quaternion.AngleAxis(percentB * 90f, Vector3.up) * -Line;

            for (int z = 0; z <= TrackDefaultLanes; z++) {
                float newHeight1 = HeightMap.GetPixel(z, x).r;
                float newHeight2 = HeightMap.GetPixel(z, x + 1).r;
                float angle = ((float)z / 10f) * Offset;
                float percentz = ((float)z / 10f) - 0.5f;
                TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
                // Heights here use red × 4.5 from the TrackRight90_3 map.
                info._PositionStart = newLine1 + segmentStart + cLine1 * Offset * percentz + 4.5f * newHeight1 * Vector3.up;
                info._PositionEnd = newLine2 + segmentStart + cLine2 * Offset * percentz + 4.5f * newHeight2 * Vector3.up;
                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;
                if (HeightMap.GetPixel(z, x).g > 0.2f) {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
                    NewSegment._NoSmoothEnd = true;
                } else {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                }
                NewSegment.AddSegment(info);
            }
            if (WallFlip) {
                NewSegment._WallLeft._Type = Wall.WT_BUMPER_BLUE;
                NewSegment._WallRight._Type = Wall.WT_BUMPER_BLUE;
            } else {
                NewSegment._WallLeft._Type = Wall.WT_BUMPER_WHITE;
                NewSegment._WallRight._Type = Wall.WT_BUMPER_WHITE;
            }
            WallFlip = !WallFlip;
            if (x == 0) {
                NewSegment._WallLeft.StartCap = true;
                NewSegment._WallRight.EndCap = true;
            }
            if (x == xs - 1) {
                NewSegment._WallLeft.EndCap = true;
                NewSegment._WallRight.StartCap = true;
            }
            Chunk.AddTrackSegment(NewSegment);
        }
        MainScript.AddChunk(Chunk);
        return Chunk;
    }

    /// <summary>
    /// The tightest left curve, mirroring GenerateRight90_1 with the same TrackRight90_2 map. The
    /// pivot lies toward the u = 0 side, rotation angles are negated and AITargetPercent is 0.25.
    /// </summary>
    public TrackChunk GenerateLeft90_1(int Difficulty, TrackChunk LastChunk) {
        Texture2D HeightMap = MainScript.Instance.TrackRight90_2;

        TrackSegment EndTrackSegment = LastChunk.LastSegment;

        TrackChunk Chunk = new TrackChunk();
        Chunk.Previous = LastChunk;
        LastChunk.Next = Chunk;
        int xs = 20;
        float Offset = 45;

        float segmentOffset = (MainScript.GridChunkSize / 2f) - Offset - 5f;

        Vector3 StartingPoint = EndTrackSegment.GetBeziSurface(new Vector2(0.5f, 1f));
        // Line now runs from the u = 0 edge to the centre, so subtracting it puts the pivot on the
        // u = 0 side.
        Vector3 Line = (StartingPoint - EndTrackSegment.GetBeziSurface(new Vector2(0f, 1f))).normalized;
        Vector3 xLine = Line;
        xLine.y = 0;
        xLine.Normalize();
        Vector3 segmentStart = StartingPoint - xLine * segmentOffset;

        Vector3 segmentLine1 = xLine * segmentOffset;

        bool WallFlip = true;
        if (EndTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || EndTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE) {
            WallFlip = false;
        }
        for (int x = 0; x < xs; x++) {
            TrackSegment NewSegment = new TrackSegment();
            NewSegment.Type = TrackSegment.TS2_90_1;
            NewSegment.AITargetPercent = 0.25f;
            NewSegment.SegmentStart = (x == 0);
            NewSegment.SegmentEnd = ((x + 1) == xs);
            NewSegment.Difficulty = Difficulty;
            NewSegment.order = EndTrackSegment.order + 1 + x;

            // Start Points
            float percentA = (float)x / (float)xs;
            float percentB = ((float)x + 1) / (float)xs;

            Vector3 newLine1 = Quaternion.AngleAxis(-percentA * 90f, Vector3.up) * segmentLine1;
            Vector3 newLine2 = Quaternion.AngleAxis(-percentB * 90f, Vector3.up) * segmentLine1;

            Vector3 cLine1 = Quaternion.AngleAxis(-percentA * 90f, Vector3.up) * -Line;
            Vector3 cLine2 = Quaternion.AngleAxis(-percentB * 90f, Vector3.up) * -Line;

            for (int z = 0; z <= TrackDefaultLanes; z++) {
                // Reading column TrackDefaultLanes - z mirrors the right-curve map across the
                // track.
                float newHeight1 = HeightMap.GetPixel(TrackDefaultLanes - z, x).r;
                float newHeight2 = HeightMap.GetPixel(TrackDefaultLanes - z, x + 1).r;
                float angle = ((float)z / 10f) * Offset;
                // The negated percentz cancels the reversed Line: -Line × -(z/10 - 0.5) = Line ×
                // (z/10 - 0.5). Vertex z = 0 therefore still sits on the u = 0 side, as in the
                // right curves.
                float percentz = -(((float)z / 10f) - 0.5f);
                TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
                info._PositionStart = newLine1 + segmentStart + cLine1 * Offset * percentz + newHeight1 * 1.5f * Vector3.up;
                info._PositionEnd = newLine2 + segmentStart + cLine2 * Offset * percentz + newHeight2 * 1.5f * Vector3.up;
                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;
                // Boost lookup uses column TrackDefaultLanes - z - 1 and, as in the tight right
                // curve, needs Difficulty above 0.
                if (HeightMap.GetPixel(TrackDefaultLanes - z - 1, x).g > 0.2f && Difficulty > 0) {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
                    NewSegment._NoSmoothEnd = true;
                } else {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                }
                NewSegment.AddSegment(info);
            }
            if (WallFlip) {
                NewSegment._WallLeft._Type = Wall.WT_BUMPER_BLUE;
                NewSegment._WallRight._Type = Wall.WT_BUMPER_BLUE;
            } else {
                NewSegment._WallLeft._Type = Wall.WT_BUMPER_WHITE;
                NewSegment._WallRight._Type = Wall.WT_BUMPER_WHITE;
            }
            WallFlip = !WallFlip;
            if (x == 0) {
                NewSegment._WallLeft.StartCap = true;
                NewSegment._WallRight.EndCap = true;
            }
            if (x == (xs - 1)) {
                NewSegment._WallLeft.EndCap = true;
                NewSegment._WallRight.StartCap = true;
            }
            Chunk.AddTrackSegment(NewSegment);
        }
        MainScript.AddChunk(Chunk);
        return Chunk;
    }

    /// <summary>
    /// The middle left curve: radius 101.25, 40 segments, the TrackRight90_2 map mirrored, heights
    /// ×3, and boosts without a Difficulty condition.
    /// </summary>
    public TrackChunk GenerateLeft90_2(int Difficulty, TrackChunk LastChunk) {
        Texture2D HeightMap = MainScript.Instance.TrackRight90_2;

        TrackSegment EndTrackSegment = LastChunk.LastSegment;

        TrackChunk Chunk = new TrackChunk();
        Chunk.Previous = LastChunk;
        LastChunk.Next = Chunk;
        int xs = 40;
        float Offset = 45;

        float segmentOffset = (MainScript.GridChunkSize / 2f);

        Vector3 StartingPoint = EndTrackSegment.GetBeziSurface(new Vector2(0.5f, 1f));
        Vector3 Line = (StartingPoint - EndTrackSegment.GetBeziSurface(new Vector2(0f, 1f))).normalized;
        Vector3 xLine = Line;
        xLine.y = 0;
        xLine.Normalize();
        Vector3 segmentStart = StartingPoint - xLine * segmentOffset;

        Vector3 segmentLine1 = xLine * segmentOffset;

        bool WallFlip = true;
        if (EndTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || EndTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE) {
            WallFlip = false;
        }
        for (int x = 0; x < xs; x++) {
            TrackSegment NewSegment = new TrackSegment();
            NewSegment.Type = TrackSegment.TS2_90_2;
            NewSegment.AITargetPercent = 0.5f;
            NewSegment.SegmentStart = (x == 0);
            NewSegment.SegmentEnd = ((x + 1) == xs);
            NewSegment.Difficulty = Difficulty;
            NewSegment.order = EndTrackSegment.order + 1 + x;

            // Start Points
            float percentA = (float)x / (float)xs;
            float percentB = ((float)x + 1) / (float)xs;

            Vector3 newLine1 = Quaternion.AngleAxis(-percentA * 90f, Vector3.up) * segmentLine1;
            Vector3 newLine2 = Quaternion.AngleAxis(-percentB * 90f, Vector3.up) * segmentLine1;

            Vector3 cLine1 = Quaternion.AngleAxis(-percentA * 90f, Vector3.up) * -Line;
            Vector3 cLine2 = Quaternion.AngleAxis(-percentB * 90f, Vector3.up) * -Line;

            for (int z = 0; z <= TrackDefaultLanes; z++) {
                float newHeight1 = HeightMap.GetPixel(TrackDefaultLanes-z, x).r;
                float newHeight2 = HeightMap.GetPixel(TrackDefaultLanes-z, x + 1).r;
                float angle = ((float)z / 10f) * Offset;
                float percentz = -(((float)z / 10f) - 0.5f);
                TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
                info._PositionStart = newLine1 + segmentStart + cLine1 * Offset * percentz + Vector3.up * newHeight1 * 3;
                info._PositionEnd = newLine2 + segmentStart + cLine2 * Offset * percentz + Vector3.up * newHeight2 * 3;
                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;
                if (HeightMap.GetPixel(TrackDefaultLanes - z - 1, x).g > 0.2f) {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
                    NewSegment._NoSmoothEnd = true;
                } else {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                }
                NewSegment.AddSegment(info);
            }
            if (WallFlip) {
                NewSegment._WallLeft._Type = Wall.WT_BUMPER_BLUE;
                NewSegment._WallRight._Type = Wall.WT_BUMPER_BLUE;
            } else {
                NewSegment._WallLeft._Type = Wall.WT_BUMPER_WHITE;
                NewSegment._WallRight._Type = Wall.WT_BUMPER_WHITE;
            }
            WallFlip = !WallFlip;
            if (x == 0) {
                NewSegment._WallLeft.StartCap = true;
                NewSegment._WallRight.EndCap = true;
            }
            if (x == (xs - 1)) {
                NewSegment._WallLeft.EndCap = true;
                NewSegment._WallRight.StartCap = true;
            }
            Chunk.AddTrackSegment(NewSegment);
        }
        MainScript.AddChunk(Chunk);
        return Chunk;
    }

    /// <summary>
    /// The widest left curve: radius 151.25, 60 segments, the TrackRight90_3 map mirrored and
    /// heights ×4.5.
    /// </summary>
    public TrackChunk GenerateLeft90_3(int Difficulty, TrackChunk LastChunk) {
        Texture2D HeightMap = MainScript.Instance.TrackRight90_3;

        TrackSegment EndTrackSegment = LastChunk.LastSegment;

        TrackChunk Chunk = new TrackChunk();
        Chunk.Previous = LastChunk;
        LastChunk.Next = Chunk;
        int xs = 60;
        float Offset = 45;

        // 202.5 / 2 + 45 + 5 = 151.25, 50 more than the middle curve, matching an offset of 1 on
        // the outside of a left turn.
        float segmentOffset = (MainScript.GridChunkSize / 2f) + Offset + 5;

        Vector3 StartingPoint = EndTrackSegment.GetBeziSurface(new Vector2(0.5f, 1f));
        Vector3 Line = (StartingPoint - EndTrackSegment.GetBeziSurface(new Vector2(0f, 1f))).normalized;
        Vector3 xLine = Line;
        xLine.y = 0;
        xLine.Normalize();
        Vector3 segmentStart = StartingPoint - xLine * segmentOffset;

        Vector3 segmentLine1 = xLine * segmentOffset;

        bool WallFlip = true;
        if (EndTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || EndTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE) {
            WallFlip = false;
        }
        for (int x = 0; x < xs; x++) {
            TrackSegment NewSegment = new TrackSegment();
            NewSegment.Type = TrackSegment.TS2_90_3;
            NewSegment.AITargetPercent = 0.5f;
            NewSegment.SegmentStart = (x == 0);
            NewSegment.SegmentEnd = ((x + 1) == xs);
            NewSegment.Difficulty = Difficulty;
            NewSegment.order = EndTrackSegment.order + 1 + x;

            // Start Points
            float percentA = (float)x / (float)xs;
            float percentB = ((float)x + 1) / (float)xs;

            Vector3 newLine1 = Quaternion.AngleAxis(-percentA * 90f, Vector3.up) * segmentLine1;
            Vector3 newLine2 = Quaternion.AngleAxis(-percentB * 90f, Vector3.up) * segmentLine1;

            Vector3 cLine1 = Quaternion.AngleAxis(-percentA * 90f, Vector3.up) * -Line;
            Vector3 cLine2 = Quaternion.AngleAxis(-percentB * 90f, Vector3.up) * -Line;

            for (int z = 0; z <= TrackDefaultLanes; z++) {
                float newHeight1 = HeightMap.GetPixel(TrackDefaultLanes - z, x).r;
                float newHeight2 = HeightMap.GetPixel(TrackDefaultLanes - z, x + 1).r;
                float angle = ((float)z / 10f) * Offset;
                float percentz = -(((float)z / 10f) - 0.5f);
                TrackSegment.SegmentVertexInfo info = new TrackSegment.SegmentVertexInfo();
                info._PositionStart = newLine1 + segmentStart + cLine1 * Offset * percentz + 4.5f * newHeight1 * Vector3.up;
                info._PositionEnd = newLine2 + segmentStart + cLine2 * Offset * percentz + 4.5f * newHeight2 * Vector3.up;
                info._NormalStart = Vector3.up;
                info._NormalEnd = Vector3.up;
                if (HeightMap.GetPixel(TrackDefaultLanes - z - 1, x).g > 0.2f) {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
                    NewSegment._NoSmoothEnd = true;
                } else {
                    info._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
                }
                NewSegment.AddSegment(info);
            }
            if (WallFlip) {
                NewSegment._WallLeft._Type = Wall.WT_BUMPER_BLUE;
                NewSegment._WallRight._Type = Wall.WT_BUMPER_BLUE;
            } else {
                NewSegment._WallLeft._Type = Wall.WT_BUMPER_WHITE;
                NewSegment._WallRight._Type = Wall.WT_BUMPER_WHITE;
            }
            WallFlip = !WallFlip;
            if (x == 0) {
                NewSegment._WallLeft.StartCap = true;
                NewSegment._WallRight.EndCap = true;
            }
            if (x == (xs - 1)) {
                NewSegment._WallLeft.EndCap = true;
                NewSegment._WallRight.StartCap = true;
            }
            Chunk.AddTrackSegment(NewSegment);
        }
        MainScript.AddChunk(Chunk);
        return Chunk;
    }
}
