/*
 * Builds a fixed, looping race track out of chunks of quad-strip segments and registers each chunk
 * with MainScript. GenerateTrack resets scene lighting and track state, lays a start line, then
 * walks a list of plan codes, calling one generator per code or run of codes. Each segment
 * generator reads the last segment of the chunk it is given to find where to continue, creates and
 * links new chunks after it, and returns the newest one. The returned chunk is passed to the next
 * generator, and after the last call the final chunk is linked back to the start chunk. The short,
 * mid and long pickers share shuffled index bags kept in instance fields, and separate grid
 * helpers label a 2D int grid with step distances from a start cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Geometry is handed to MainScript as it is built. Across calls, the class keeps only the three
/// bags and their cursors, and GenerateTrack clears those at the start of each build.
/// </summary>
public class TutorialTrackGenerator {
	public const float TrackSegmentWidth = 4.5f;
	/// <summary>
	/// Distance advanced along forward per straight segment. A 15-segment straight covers 15 × 4.5
	/// = 67.5 units, the same value GenerateTrack gives GridChunkSize.
	/// </summary>
	public const float TrackSegmentLength = 4.5f;
	/// <summary>
	/// Lane loops run j from 0 to this value inclusive, giving 11 vertices across. The same loops
	/// divide j by a literal 10, and the boost rows test i % TrackDefaultLanes.
	/// </summary>
	public const int TrackDefaultLanes = 10;
	/// <summary>
	/// Blend weight for AITargetPercent: each segment takes SmoothPercent × goal + SmoothPercent ×
	/// previous, which halves the gap to the goal per segment. For example, goal 0.15 starting from
	/// 0.5 gives 0.325, then 0.2375, then about 0.194.
	/// </summary>
	public const float SmoothPercent = 0.5f;

	/// <summary>
	/// Created once during type initialization. GenerateTrack nulls the bag fields, so each build
	/// starts with empty bags.
	/// </summary>
	private static readonly TutorialTrackGenerator _instance = new TutorialTrackGenerator();
	public static TutorialTrackGenerator Instance { get { return _instance; } }

	/// <summary>
	/// Shuffled bag of the short-piece choices 0..2, read through _ShortIndex. It stays null until
	/// the first short pick. The mid and long bags below work the same way, with 3 and 2 entries.
	/// </summary>
	private int[] ShortSequence;
	private int _ShortIndex = 0;
	private int[] MidSequence;
	private int _MidIndex = 0;
	private int[] LongSequence;
	private int _LongIndex = 0;

	/// <summary>
	/// Cell index into a square int grid used by the distance helpers. x is the first array index
	/// and y the second.
	/// </summary>
	private struct GridCoord {
		public int x;
		public int y;
		
		public GridCoord(int newX, int newY) {
			x = newX;
			y = newY;
		}
		
		/// <summary>
		/// Collects up to four axis neighbors, in the order -x, +x, -y, +y, that lie inside a size
		/// × size grid and still hold 0. Each bounds test runs before its array read, so cells on
		/// the border never index outside the grid. Labeled cells and negative cells are left out.
		/// </summary>
		public List<GridCoord> Neighbors(ref int[,] grid, int size) {
			List<GridCoord> ret = new List<GridCoord>();
			if (x - 1 >= 0 && grid[x - 1, y] == 0)
				ret.Add(new GridCoord(x - 1, y));
			if (x + 1 < size && grid[x + 1, y] == 0)
				ret.Add(new GridCoord(x + 1, y));
			if (y - 1 >= 0 && grid[x, y - 1] == 0)
				ret.Add(new GridCoord(x, y - 1));
			if (y + 1 < size && grid[x, y + 1] == 0)
				ret.Add(new GridCoord(x, y + 1));
			return ret;
		}
	};

	/// <summary>
	/// Rebuilds the whole tutorial track and always returns 1. Scene settings are applied first,
	/// then ClearTrack runs. A fresh TrackChunkGrid of TrackGridSize × TrackGridSize and a null
	/// StartChunk follow, so these static fields hold nothing from the previous build when the
	/// first chunk is added.
	/// </summary>
	public int GenerateTrack() {
		MainScript.Instance.SunLight.transform.rotation = Quaternion.Euler(new Vector3(35f, 183f, 247f));
		MainScript.Instance.SunLight.GetComponent<Light>().color = new Color(1f, 1f, 1f);
		
		MainScript.Instance.NightWater.SetActive(false);
		MainScript.Instance.DayWater.SetActive(true);
		
		MainScript.Instance.HeadlightsOn = false;
		RenderSettings.skybox = MainScript.Instance.Track1Skybox;
		MainScript.GridChunkSize = 67.5f;
		MainScript.Instance.ClearTrack();
		
		MainScript.TrackChunkGrid = new TrackChunk[MainScript.TrackGridSize, MainScript.TrackGridSize];
		MainScript.StartChunk = null;

		// Clearing the bags makes the short, mid and long pickers start fresh, so the previous
		// build's last pick does not feed the no-repeat check.
		this.ShortSequence = this.MidSequence = this.LongSequence = null;
		this._ShortIndex = this._MidIndex = this._LongIndex = 0;
		List<int> plan = new List<int>();

		// Codes: -1 is a straight piece, -2 a right turn, -3 a left turn, and runs of equal codes
		// are merged below. Traced through the loop, this plan gives: short beach (i = 0), right
		// 180 (i = 1–2), long wavy hills (i = 3–5), right 180 (i = 6–7), short beach (i = 8). That
		// is two half turns, 360 degrees of heading in all.
		plan.Add(-1);
		plan.Add(-2);
		plan.Add(-2);
		plan.Add(-1);
		plan.Add(-1);
		plan.Add(-1);
		plan.Add(-2);
		plan.Add(-2);
		plan.Add(-1);

		TrackChunk lastTrackChunk;
		
		// The start line is both the first chunk and the one the last chunk links back to, so it
		// must be stored in StartChunk before the loop runs.
		lastTrackChunk = MainScript.StartChunk = GenerateStartLine();

		// Difficulty steps to 1 from plan index 7 and to 2 from index 14. With the nine entries
		// above, only the first step can apply, at index 8, and that single -1 calls
		// GenerateShortBeach with a literal 0 anyway.
		int difficulty = 0;
		
		// Merged runs advance i by one extra (two for a triple), so the loop's own i++ skips the
		// codes already consumed.
		for (int i = 0; i < plan.Count; i++) {
			if (i >= 7)
				difficulty = 1;
			if (i >= 14)
				difficulty = 2;
			// Two -3 codes in a row become one 180-degree piece, boost or plain at even odds. A
			// lone -3 becomes a 90-degree piece, plain or sandbar at even odds.
			if (plan[i] == -3) {
				// The i + 1 < plan.Count test keeps the lookahead inside the list.
				if (i + 1 < plan.Count && plan[i + 1] == -3) {
					if (UnityEngine.Random.Range(0, 2) == 0)
						lastTrackChunk = GenerateLeftBoost180(difficulty, lastTrackChunk);
					else
						lastTrackChunk = GenerateLeft180(difficulty, lastTrackChunk);
					i++;
				} else {
					if (UnityEngine.Random.Range(0, 2) == 0) 
						lastTrackChunk = GenerateLeft90(difficulty, lastTrackChunk);
					else
						lastTrackChunk = GenerateLeft90Sandbar(difficulty, lastTrackChunk);
				}
			}
			else if (plan[i] == -2) {
				// A pair of -2 codes always becomes GenerateRight180, never the boost version. A
				// single -2 picks the plain or sandbar 90 at even odds.
				if (i + 1 < plan.Count && plan[i + 1] == -2) {
					lastTrackChunk = GenerateRight180(difficulty, lastTrackChunk);
					i++;
				} else {
					if (UnityEngine.Random.Range(0, 2) == 0) 
						lastTrackChunk = GenerateRight90(difficulty, lastTrackChunk);
					else 
						lastTrackChunk = GenerateRight90Sandbar(difficulty, lastTrackChunk);
				}
			}
			else if (plan[i] == -1) {
				// Three straight codes become one long wavy hills piece at difficulty 0. Together,
				// i += 2 and the loop's i++ consume all three codes.
				if (i + 2 < plan.Count && plan[i + 1] == -1 && plan[i + 2] == -1) {
					int rand = UnityEngine.Random.Range(0, 3);
					lastTrackChunk = GenerateLongWavyHills(0, lastTrackChunk);
					i += 2;
				} else if (i + 1 < plan.Count && plan[i + 1] == -1) {
					// For a pair, half the time one mid piece covers both codes. Otherwise one
					// short piece covers only the first code, and the second is handled on the
					// next iteration because i is not advanced.
					int rand = UnityEngine.Random.Range(0, 2);
					if (rand == 1) {
						lastTrackChunk = GenerateRandomMid(difficulty, lastTrackChunk);
						i++;
					} else {
						lastTrackChunk = GenerateRandomShort(difficulty, lastTrackChunk);
					}
				} else {
					// A lone straight code becomes a short beach piece at difficulty 0, whatever
					// the running difficulty.
					lastTrackChunk = GenerateShortBeach(0, lastTrackChunk);
				}
			}
		}
		
		// Closing the ring both ways makes Next and Previous walks wrap. Every generator also
		// links its chunks in both directions, so no chunk is left with a null neighbor.
		lastTrackChunk.Next = MainScript.StartChunk;
		MainScript.StartChunk.Previous = lastTrackChunk;
		
		// Called after the ring is closed, so segment processing sees the full loop, including the
		// wrap from the last chunk back to the start.
		MainScript.ProcessTrackSegments(8);
		return 1;
	}
	
	/// <summary>
	/// Accepts a move only if it lies on the grid, lands on a cell with a positive label, and keeps
	/// currentDist + label - 1 below maxDist. For example, currentDist 3 onto a cell labeled 2 with
	/// maxDist 5 gives 3 + 2 - 1 = 4, which passes. With maxDist 4 the same move fails.
	/// </summary>
	bool ValidMove(ref int[,] grid, int size, GridCoord move, int currentDist, int maxDist) {
		if (move.x < 0 || move.x >= size || move.y < 0 || move.y >= size)
			return false;
		// Zero means never reached and a negative value means blocked, so both are refused.
		if (grid[move.x, move.y] <= 0)
			return false;
		if (currentDist + grid[move.x, move.y] - 1 >= maxDist)
			return false;
		return true;
	}
	
	/// <summary>
	/// Labels every cell reachable from start through zero cells with its 4-connected step count,
	/// the start cell being 1. Each pass takes the open cell with the smallest label, writes label
	/// + 1 into its zero neighbors and queues them. A neighbor becomes nonzero as soon as it is
	/// labeled, so Neighbors never returns it again and each cell is queued once. A free cell two
	/// steps away ends with 3. Positive cells left from an earlier run act as walls, so
	/// ClearGridDistances resets them before relabeling.
	/// </summary>
	void ComputeGridDistances(ref int[,] grid, int size, GridCoord start) {
		grid[start.x, start.y] = 1;
		List<GridCoord> openList = new List<GridCoord>();
		openList.Add(start);
		while (openList.Count > 0) {
			int closestIndex = 0;
			int closestDistance = int.MaxValue;
			for (int i = 0; i < openList.Count; i++) {
				if (grid[openList[i].x, openList[i].y] <= 0)
					continue;
				if (grid[openList[i].x, openList[i].y] < closestDistance) {
					closestIndex = i;
					closestDistance = grid[openList[i].x, openList[i].y];
				}
			}
			List<GridCoord> neighbors = openList[closestIndex].Neighbors(ref grid, size);
			for (int i = 0; i < neighbors.Count; i++) {
				grid[neighbors[i].x, neighbors[i].y] = closestDistance + 1;
			}
			openList.RemoveAt(closestIndex);
			openList.AddRange(neighbors);
		}
	}
	
	/// <summary>
	/// Resets distance labels to 0 but leaves negative cells alone, so blocked cells survive
	/// between ComputeGridDistances runs.
	/// </summary>
	void ClearGridDistances(ref int[,] grid, int size) {
		for(int x = 0; x < size; x++) {
			for (int y = 0; y < size; y++) {
				if (grid[x, y] > 0)
					grid[x, y] = 0;
			}
		}
	}
	
	/// <summary>
	/// Fills the whole size × size area with one value. For example, 0 makes every cell open to
	/// ComputeGridDistances, and any negative value blocks every cell.
	/// </summary>
	void SetGridToValue(ref int[,] grid, int value, int size) {
		for(int x = 0; x < size; x++) {
			for (int y = 0; y < size; y++) {
				grid[x, y] = value;
			}
		}
	}

	/// <summary>
	/// Picks a short piece from a bag holding 0, 1 and 2, so each appears once per round of three.
	/// When the bag runs out it is refilled and reshuffled until its first value differs from the
	/// previous bag's last value, so the same piece does not play twice in a row across a refill.
	/// For example, after the bag [2, 0, 1] is used up, lastVal is 1, and a reshuffle starting with
	/// 1 is rejected.
	/// </summary>
	private TrackChunk GenerateRandomShort(int Difficulty, TrackChunk LastChunk) {
		if (ShortSequence == null || this._ShortIndex >= ShortSequence.Length) {
			//generate new
			int lastVal = -1;
			// On first use lastVal stays -1, which no shuffle can produce, so the first shuffle is
			// accepted.
			if (ShortSequence != null)
				lastVal = ShortSequence[ShortSequence.Length - 1];
			else
				ShortSequence = new int[3];

			// Refilling with 0..Length-1 before shuffling keeps the bag a permutation, even though
			// the previous shuffle reordered it.
			for (int i = 0; i < ShortSequence.Length; i++)
				ShortSequence[i] = i;

			do {
				BRIVETOMath.ShuffleArray(ref ShortSequence);
			} while (lastVal == ShortSequence[0]);

			_ShortIndex = 0;
		}

		// Value 0 maps to a thin piece, 1 to a beach piece and 2 to a sand-boost piece. The
		// returned chunk is the last one the chosen generator built.
		int rand = ShortSequence[_ShortIndex];
		_ShortIndex++;
		if (rand == 0) {
			LastChunk = GenerateShortThin(Difficulty, LastChunk);
		} else if (rand == 1) {
			LastChunk = GenerateShortBeach(Difficulty, LastChunk);
		} else if (rand == 2) {
			LastChunk = GenerateShortSandBoost(Difficulty, LastChunk);
		}
		return LastChunk;
	}

	/// <summary>
	/// Same bag scheme as GenerateRandomShort over three mid pieces: 0 three bumps, 1 jump, 2
	/// blocks. Each mid piece is 30 segments split into two chunks, and the second chunk is
	/// returned.
	/// </summary>
	private TrackChunk GenerateRandomMid(int Difficulty, TrackChunk LastChunk) {
		if (MidSequence == null || this._MidIndex >= MidSequence.Length) {
			//generate new
			int lastVal = -1;
			if (MidSequence != null)
				lastVal = MidSequence[MidSequence.Length - 1];
			else
				MidSequence = new int[3];
			
			for (int i = 0; i < MidSequence.Length; i++)
				MidSequence[i] = i;
			
			do {
				BRIVETOMath.ShuffleArray(ref MidSequence);
			} while (lastVal == MidSequence[0]);
			
			_MidIndex = 0;
		}
		
		int rand = MidSequence[_MidIndex];
		_MidIndex++;
		if (rand == 0) {
			LastChunk = GenerateMid3Bumps(Difficulty, LastChunk);
		} else if (rand == 1) {
			LastChunk = GenerateMidJump(Difficulty, LastChunk);
		} else if (rand == 2) {
			LastChunk = GenerateMidBlocks(Difficulty, LastChunk);
		}
		return LastChunk;
	}

	/// <summary>
	/// With a bag of two and the no-repeat rule, picks strictly alternate. After [0, 1], lastVal is
	/// 1, which forces [0, 1] again, giving 0, 1, 0, 1. Value 0 maps to wavy hills and 1 to the
	/// wavy tube.
	/// </summary>
	private TrackChunk GenerateRandomLong(int Difficulty, TrackChunk LastChunk) {
		if (LongSequence == null || this._LongIndex >= LongSequence.Length) {
			//generate new
			int lastVal = -1;
			if (LongSequence != null)
				lastVal = LongSequence[LongSequence.Length - 1];
			else
				LongSequence = new int[2];
			
			for (int i = 0; i < LongSequence.Length; i++)
				LongSequence[i] = i;
			
			do {
				BRIVETOMath.ShuffleArray(ref LongSequence);
			} while (lastVal == LongSequence[0]);
			
			_LongIndex = 0;
		}
		
		int rand = LongSequence[_LongIndex];
		_LongIndex++;
		if (rand == 0) {
			LastChunk = GenerateLongWavyHills(Difficulty, LastChunk);
		} else if (rand == 1) {
			LastChunk = GenerateLongWavyTube(Difficulty, LastChunk);
		}
		return LastChunk;
	}

	/// <summary>
	/// Builds the start straight centered on the world origin. It has 15 segments along +z from
	/// -33.75 to +33.75 (totalLength 67.5) and spans 45 along x from -22.5 to +22.5, raised by
	/// height. It links to no chunk, since GenerateTrack links it. Orders run from -15 to -1, so
	/// the first piece generated after it continues at order 0.
	/// </summary>
	public TrackChunk GenerateStartLine() {
		int segmentCount = 15;
		float width = 45f;
		float height = 0.30f;
		MainScript.Instance.TrackStartHeight = height;
		
		float totalLength = segmentCount * 4.5f;
		TrackChunk ret = new TrackChunk();
		bool colorWhite = false;
		for (int i = 0; i < segmentCount; i++) {
			// colorWhite true selects red walls, here and in every generator below. In this chunk
			// even indices get red and odd ones white.
			colorWhite = true;
			if (i % 2 == 1)
				colorWhite = false;
			// Fractions of the chunk length: segment i spans i/15 to (i+1)/15. For example, i = 0
			// spans z from -33.75 to -29.25.
			float currentPos = (float) i / (float)(segmentCount);
			float nextPos = (float) (i + 1) / (float)(segmentCount);
			
			Vector3 currentPoint = new Vector3(0f, 0f, totalLength * currentPos - (totalLength / 2f));
			Vector3 nextPoint = new Vector3(0f, 0f, totalLength * nextPos - (totalLength / 2f));
			Vector3 verticalOffset = Vector3.up * height;
			
			TrackSegment track;
			track = new TrackSegment();
			
			track.AITargetPercent = SmoothPercent;
			track.Type = TrackSegment.TS_START;
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segmentCount);
			track.Difficulty = 0;
			// Order counts up to -1 at the last start segment, which the lane loop marks with the
			// checker surface.
			track.order = i - segmentCount;
			
			for	(int j = 0; j < 11; j++) {
				float offset = (float)j / 10f;
				// Vertex j sits at x = -22.5 + 4.5 j, so j = 0 is the -x edge and j = 10 the +x
				// edge.
				Vector3 p1 = currentPoint + new Vector3(-width / 2f + width * offset, 0f, 0f) + verticalOffset;
				Vector3 p2 = nextPoint + new Vector3(-width / 2f + width * offset, 0f, 0f) + verticalOffset;
				TrackSegment.SegmentVertexInfo v;
				
				v = new TrackSegment.SegmentVertexInfo();
				v._PositionStart = p1;
				v._PositionEnd = p2;
				v._NormalStart = Vector3.up;
				v._NormalEnd = Vector3.up;
				v._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				if (track.order == -1)
					v._Type = TrackSegment.SegmentVertexInfo.TS_CHECKER;
				track.AddSegment(v);
			}
			
			if (colorWhite) {
				track._WallLeft._Type = Wall.WT_SOLID_RED;
				track._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				track._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			
			// Caps are mirrored between the walls: the first segment caps the left wall at its
			// start and the right wall at its end, and the last segment does the opposite. The
			// generators below repeat this pairing.
			if (i == 0) {
				track._WallLeft.StartCap = true;
				track._WallRight.EndCap = true;
			} 
			if (i == segmentCount -1) {
				track._WallLeft.EndCap = true;
				track._WallRight.StartCap = true;
			}

			ret.AddTrackSegment(track);
		}

		// Registered with MainScript before returning, like every chunk built in this class.
		MainScript.AddChunk(ret);
		return ret;
	}

	/// <summary>
	/// Adds a 20-segment, 90-degree arc of radius 56.25 that turns opposite to GenerateRight90. The
	/// pivot is found from the previous chunk's last segment, so LastChunk must hold at least one
	/// segment. Vertex 10 sits at the full radius on the previous segment's (1,1) point. Vertex 0
	/// sits at 11.25 from the pivot, 45 units across, with vertices 4.5 apart.
	/// </summary>
	public TrackChunk GenerateLeft90(int Difficulty, TrackChunk LastChunk) {
		TrackSegment firstTrackSegment = LastChunk.LastSegment;
		float lastSmooth = firstTrackSegment.AITargetPercent;
		
		TrackChunk ret = new TrackChunk();
		ret.Previous = LastChunk;
		LastChunk.Next = ret;
		
		int segmentCount = 20;
		
		float radius = 0f;
		radius = 56.25f;
		
		// The previous segment's far end is sampled at both lateral extremes. The (1,1) point
		// becomes the arc's outer point, and the vector from (0,1) to it gives the across
		// direction.
		Vector3 intersection = firstTrackSegment.GetBeziSurface(new Vector2(1f, 1f));
		Vector3 intersectionForward = intersection - firstTrackSegment.GetBeziSurface(new Vector2(0f, 1f));
		intersectionForward = intersectionForward.normalized;
		// The pivot lies 56.25 units from the (1,1) point, toward the (0,1) side, so the arc's
		// outer edge starts exactly where the previous segment ends.
		Vector3 center = intersection - intersectionForward * radius;
		Vector3 left = intersectionForward * radius;
		
		bool colorWhite = true;
		// If the previous segment's left wall is red or a blue bumper, this chunk starts white, so
		// the red/white alternation carries across the chunk boundary.
		if (firstTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || firstTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE)
			colorWhite = false;
		for (int i = 0; i < segmentCount; i++) {
			TrackSegment track = new TrackSegment();
			// The target eases from the previous chunk's value toward 0.15, halving the gap each
			// segment.
			lastSmooth = track.AITargetPercent = SmoothPercent * 0.15f + lastSmooth * SmoothPercent;
			track.Type = TrackSegment.TS_90;
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segmentCount);
			track.Difficulty = Difficulty;
			track.order = firstTrackSegment.order + 1 + i;
			float currentPos = (float) i / (float) segmentCount;
			float nextPos = (float)(1f + i) / (float) segmentCount;
			
			// Negative angles sweep opposite to GenerateRight90. Segment i covers 4.5 i to 4.5 (i
			// + 1) degrees, so the 20 segments total 90.
			Vector3 currentPoint = Quaternion.AngleAxis(-currentPos * 90f, Vector3.up) * left;
			Vector3 nextPoint = Quaternion.AngleAxis(-nextPos * 90f, Vector3.up) * left;
			
			for (int j = 0; j <= TrackDefaultLanes; j++) {
				// Counting t down from 1 keeps vertex 0 on the (0,1) side, the same side as the
				// previous segment's vertex 0, because the pivot lies toward that side.
				float t = 1f - (float)j / 10f;
				float dist = t * 45f;
				// Converts the lane's distance from the outer edge into a fraction of the radius.
				// For j = 5, dist is 22.5 and t becomes 0.6, a point 33.75 from the pivot.
				t = 1f - dist / radius;
				track.AddSegment(new TrackSegment.SegmentVertexInfo() { 
					_PositionStart = currentPoint * t + center, 
					_PositionEnd = nextPoint * t + center, 
					_NormalStart = Vector3.up, 
					_NormalEnd = Vector3.up, 
					_Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT
				});
			}
			
			if (colorWhite) {
				track._WallLeft._Type = Wall.WT_SOLID_RED;
				track._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				track._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			
			// Toggled per segment so the walls alternate red and white along the arc.
			colorWhite = !colorWhite;
			
			if (i == 0) {
				track._WallLeft.StartCap = true;
				track._WallRight.EndCap = true;
			} 
			if (i == segmentCount -1) {
				track._WallLeft.EndCap = true;
				track._WallRight.StartCap = true;
			}
			
			ret.AddTrackSegment(track);
		}

		MainScript.AddChunk(ret);
		return ret;
	}

	/// <summary>
	/// Same arc as GenerateLeft90, with sand strips on both edges over the middle rows.
	/// AITargetPercent eases toward 0.35 instead of 0.15, and segments are typed TS_90_SAND and
	/// flagged NoOffset.
	/// </summary>
	public TrackChunk GenerateLeft90Sandbar(int Difficulty, TrackChunk LastChunk) {
		TrackSegment firstTrackSegment = LastChunk.LastSegment;
		float lastSmooth = firstTrackSegment.AITargetPercent;
		
		TrackChunk ret = new TrackChunk();
		ret.Previous = LastChunk;
		LastChunk.Next = ret;
		
		int segmentCount = 20;
		
		float radius = 0f;
		radius = 56.25f;
		
		Vector3 intersection = firstTrackSegment.GetBeziSurface(new Vector2(1f, 1f));
		Vector3 intersectionForward = intersection - firstTrackSegment.GetBeziSurface(new Vector2(0f, 1f));
		intersectionForward = intersectionForward.normalized;
		Vector3 center = intersection - intersectionForward * radius;
		Vector3 left = intersectionForward * radius;
		
		bool colorWhite = true;
		if (firstTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || firstTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE)
			colorWhite = false;
		for (int i = 0; i < segmentCount; i++) {
			TrackSegment track = new TrackSegment();
			lastSmooth = track.AITargetPercent = SmoothPercent * 0.35f + lastSmooth * SmoothPercent;
			track.Type = TrackSegment.TS_90_SAND;
			track.NoOffset = true;
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segmentCount);
			track.Difficulty = Difficulty;
			track.order = firstTrackSegment.order + 1 + i;
			float currentPos = (float) i / (float) segmentCount;
			float nextPos = (float)(1f + i) / (float) segmentCount;
			
			Vector3 currentPoint = Quaternion.AngleAxis(-currentPos * 90f, Vector3.up) * left;
			Vector3 nextPoint = Quaternion.AngleAxis(-nextPos * 90f, Vector3.up) * left;
			
			for (int j = 0; j <= TrackDefaultLanes; j++) {
				float t = 1f - (float)j / 10f;
				float dist = t * 45f;
				t = 1f - dist / radius;
				TrackSegment.SegmentVertexInfo segmentInfo = new TrackSegment.SegmentVertexInfo();
				segmentInfo._PositionStart = currentPoint * t + center;
				segmentInfo._PositionEnd = nextPoint * t + center;
				segmentInfo._NormalStart = Vector3.up;
				segmentInfo._NormalEnd = Vector3.up;

				// Sand covers the outer vertices on both sides for rows strictly between 2 +
				// Difficulty and 18 - Difficulty. At Difficulty 0 that is vertices 0, 9 and 10 on
				// rows 3–17. At Difficulty 1 it is vertices 0, 1, 8, 9 and 10 on rows 4–16, so
				// strips widen and shorten as difficulty rises.
				if ((j < 1 + Difficulty || j > 8 - Difficulty) && i > 2 + Difficulty && i < 18 - Difficulty) {
					// The first and last sand rows carry edge pieces. The innermost sand vertex on
					// the vertex-10 side (9 - Difficulty) gets TS_SAND_LEFT, and the innermost on
					// the vertex-0 side (Difficulty) gets TS_SAND_RIGHT. The closing row also
					// flips the texture in Y.
					if (i == 3 + Difficulty || i == 17 - Difficulty) {
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND;
						if (j == 9 - Difficulty)
							segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND_LEFT;
						else if (j == 0 + Difficulty)
							segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND_RIGHT;
						
						if (i == 17 - Difficulty)
							segmentInfo._FlipTextureY = true;
					} else {
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND;
					}
				} else {
					segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				}
				track.AddSegment(segmentInfo);
			}
			
			if (colorWhite) {
				track._WallLeft._Type = Wall.WT_SOLID_RED;
				track._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				track._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			
			colorWhite = !colorWhite;
			
			if (i == 0) {
				track._WallLeft.StartCap = true;
				track._WallRight.EndCap = true;
			} 
			if (i == segmentCount -1) {
				track._WallLeft.EndCap = true;
				track._WallRight.StartCap = true;
			}
			
			ret.AddTrackSegment(track);
		}
		
		MainScript.AddChunk(ret);
		return ret;
	}

	/// <summary>
	/// Mirror of GenerateLeft90: the arc is built from the previous segment's (0,1) point with the
	/// across direction reversed and positive angles. AITargetPercent eases toward 0.85.
	/// </summary>
	public TrackChunk GenerateRight90(int Difficulty, TrackChunk LastChunk) {
		TrackSegment firstTrackSegment = LastChunk.LastSegment;
		float lastSmooth = firstTrackSegment.AITargetPercent;
		
		TrackChunk ret = new TrackChunk();
		ret.Previous = LastChunk;
		LastChunk.Next = ret;
		
		int segmentCount = 20;
		
		float radius = 0f;
		radius = 56.25f;
		
		// Sampling (0,1) and subtracting (1,1) reverses the across vector. This puts the pivot on
		// the (1,1) side, 56.25 from the (0,1) point.
		Vector3 intersection = firstTrackSegment.GetBeziSurface(new Vector2(0f, 1f));
		Vector3 intersectionForward = intersection - firstTrackSegment.GetBeziSurface(new Vector2(1f, 1f));
		intersectionForward = intersectionForward.normalized;
		Vector3 center = intersection - intersectionForward * radius;
		Vector3 left = intersectionForward * radius;
		
		bool colorWhite = true;
		if (firstTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || firstTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE)
			colorWhite = false;
		for (int i = 0; i < segmentCount; i++) {
			TrackSegment track = new TrackSegment();
			lastSmooth = track.AITargetPercent = SmoothPercent * 0.85f + lastSmooth * SmoothPercent;
			track.Type = TrackSegment.TS_90;
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segmentCount);
			track.Difficulty = Difficulty;
			track.order = firstTrackSegment.order + 1 + i;
			float currentPos = (float) i / (float) segmentCount;
			float nextPos = (float)(1f + i) / (float) segmentCount;
			
			Vector3 currentPoint = Quaternion.AngleAxis(currentPos * 90f, Vector3.up) * left;
			Vector3 nextPoint = Quaternion.AngleAxis(nextPos * 90f, Vector3.up) * left;

			for (int j = 0; j <= TrackDefaultLanes; j++) { 
				// With the pivot on the (1,1) side, t counts up. Vertex 0 stays at full radius on
				// the (0,1) point and vertex 10 lands 45 units across, 11.25 from the pivot,
				// matching the previous segment's vertex order.
				float t = (float)j / 10f;
				float dist = t * 45f;
				t = 1f - dist / radius;

				track.AddSegment(new TrackSegment.SegmentVertexInfo() { 
					_PositionStart = currentPoint * t + center, 
					_PositionEnd = nextPoint * t + center, 
					_NormalStart = Vector3.up, 
					_NormalEnd = Vector3.up, 
					_Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT
				});
			}
			
			if (colorWhite) {
				track._WallLeft._Type = Wall.WT_SOLID_RED;
				track._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				track._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			
			colorWhite = !colorWhite;
			
			if (i == 0) {
				track._WallLeft.StartCap = true;
				track._WallRight.EndCap = true;
			} 
			if (i == segmentCount -1) {
				track._WallLeft.EndCap = true;
				track._WallRight.StartCap = true;
			}
			
			ret.AddTrackSegment(track);
		}
		
		MainScript.AddChunk(ret);
		return ret;
	}

	/// <summary>
	/// Mirror of GenerateLeft90Sandbar on the GenerateRight90 geometry, with the same sand rows and
	/// edge pieces. AITargetPercent eases toward 0.65.
	/// </summary>
	public TrackChunk GenerateRight90Sandbar(int Difficulty, TrackChunk LastChunk) {
		TrackSegment firstTrackSegment = LastChunk.LastSegment;
		float lastSmooth = firstTrackSegment.AITargetPercent;
		
		TrackChunk ret = new TrackChunk();
		ret.Previous = LastChunk;
		LastChunk.Next = ret;
		
		int segmentCount = 20;
		
		float radius = 0f;
		radius = 56.25f;
		
		Vector3 intersection = firstTrackSegment.GetBeziSurface(new Vector2(0f, 1f));
		Vector3 intersectionForward = intersection - firstTrackSegment.GetBeziSurface(new Vector2(1f, 1f));
		intersectionForward = intersectionForward.normalized;
		Vector3 center = intersection - intersectionForward * radius;
		Vector3 left = intersectionForward * radius;
		
		bool colorWhite = true;
		if (firstTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || firstTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE)
			colorWhite = false;
		for (int i = 0; i < segmentCount; i++) {
			TrackSegment track = new TrackSegment();
			lastSmooth = track.AITargetPercent = SmoothPercent * 0.65f + lastSmooth * SmoothPercent;
			track.NoOffset = true;
			track.Type = TrackSegment.TS_90_SAND;
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segmentCount);
			track.Difficulty = Difficulty;
			track.order = firstTrackSegment.order + 1 + i;
			float currentPos = (float) i / (float) segmentCount;
			float nextPos = (float)(1f + i) / (float) segmentCount;
			
			Vector3 currentPoint = Quaternion.AngleAxis(currentPos * 90f, Vector3.up) * left;
			Vector3 nextPoint = Quaternion.AngleAxis(nextPos * 90f, Vector3.up) * left;

			for (int j = 0; j <= TrackDefaultLanes; j++) { 
				float t = (float)j / 10f;
				float dist = t * 45f;
				t = 1f - dist / radius;
				TrackSegment.SegmentVertexInfo segmentInfo = new TrackSegment.SegmentVertexInfo();
				segmentInfo._PositionStart = currentPoint * t + center;
				segmentInfo._PositionEnd = nextPoint * t + center;
				segmentInfo._NormalStart = Vector3.up;
				segmentInfo._NormalEnd = Vector3.up;
				
				if ((j < 1 + Difficulty || j > 8 - Difficulty) && i > 2 + Difficulty && i < 18 - Difficulty) {
					if (i == 3 + Difficulty || i == 17 - Difficulty) {
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND;
						if (j == 9 - Difficulty)
							segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND_LEFT;
						else if (j == 0 + Difficulty)
							segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND_RIGHT;
						
						if (i == 17 - Difficulty)
							segmentInfo._FlipTextureY = true;
					} else {
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND;
					}
				} else {
					segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				}
				track.AddSegment(segmentInfo);
			}
			
			if (colorWhite) {
				track._WallLeft._Type = Wall.WT_SOLID_RED;
				track._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				track._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			
			colorWhite = !colorWhite;
			
			if (i == 0) {
				track._WallLeft.StartCap = true;
				track._WallRight.EndCap = true;
			} 
			if (i == segmentCount -1) {
				track._WallLeft.EndCap = true;
				track._WallRight.StartCap = true;
			}
			
			ret.AddTrackSegment(track);
		}
		
		MainScript.AddChunk(ret);
		return ret;
	}

	/// <summary>
	/// Half circle of 40 segments on the GenerateRight90 geometry, emitted as two chunks of 20. The
	/// second chunk is returned and holds the last segment the next generator reads. The surface is
	/// banked by lifting each vertex by a per-lane factor times Tween.gaussian of progress.
	/// </summary>
	public TrackChunk GenerateRight180(int Difficulty, TrackChunk LastChunk) {
		TrackSegment firstTrackSegment = LastChunk.LastSegment;
		float lastSmooth = firstTrackSegment.AITargetPercent;
		
		TrackChunk ret = new TrackChunk();
		ret.Previous = LastChunk;
		LastChunk.Next = ret;
		
		int segmentCount = 40;
		
		float radius = 0f;
		radius = 56.25f;
		
		Vector3 intersection = firstTrackSegment.GetBeziSurface(new Vector2(0f, 1f));
		Vector3 intersectionForward = intersection - firstTrackSegment.GetBeziSurface(new Vector2(1f, 1f));
		intersectionForward = intersectionForward.normalized;
		Vector3 center = intersection - intersectionForward * radius;
		Vector3 left = intersectionForward * radius;
		
		bool colorWhite = true;
		if (firstTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || firstTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE)
			colorWhite = false;
		for (int i = 0; i < segmentCount; i++) {
			// At the midpoint the first half is registered and a fresh chunk is linked after it.
			// Segments from i = 20 on go into the new chunk, while order keeps counting from the
			// first half.
			if (i == 20) { //Switch chunks
				MainScript.AddChunk(ret);
				TrackChunk chunkTwo = new TrackChunk();
				chunkTwo.Previous = ret;
				ret.Next = chunkTwo;
				ret = chunkTwo;
			}
			TrackSegment track = new TrackSegment();
			lastSmooth = track.AITargetPercent = SmoothPercent * 0.85f + lastSmooth * SmoothPercent;
			track.Type = TrackSegment.TS_180;
			// SegmentStart and SegmentEnd mark the ends of the whole 180, not of each chunk, so
			// the second chunk's first segment is not flagged as a start.
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segmentCount);
			track.Difficulty = Difficulty;
			track.order = firstTrackSegment.order + 1 + i;
			float currentPos = (float) i / (float) segmentCount;
			float nextPos = (float)(1f + i) / (float) segmentCount;
			
			// Each of the 40 segments sweeps 4.5 degrees, the same angular step as the 90-degree
			// pieces.
			Vector3 currentPoint = Quaternion.AngleAxis(currentPos * 180f, Vector3.up) * left;
			Vector3 nextPoint = Quaternion.AngleAxis(nextPos * 180f, Vector3.up) * left;
			
			// Lift factor per vertex, halving from 16 at vertex 0 (the full-radius side here) to
			// 0.0625 at vertex 8, with vertices 9 and 10 left flat. For example, if Tween.gaussian
			// returned 0.5, vertex 2 would rise 2 units.
			float[] heightMul = new float[] { 16f, 8f, 4f, 2f, 1f, 0.5f, 0.25f, 0.125f, 0.0625f, 0f, 0f };
			for (int j = 0; j <= TrackDefaultLanes; j++) {
				float t = (float)j / 10f;
				float dist = t * 45f;
				t = 1f - dist / radius;
				
				track.AddSegment(new TrackSegment.SegmentVertexInfo() { 
					_PositionStart = currentPoint * t + center + new Vector3(0, heightMul[j] * Tween.gaussian(currentPos), 0), 
					_PositionEnd = nextPoint * t + center + new Vector3(0, heightMul[j] * Tween.gaussian(nextPos), 0), 
					_NormalStart = Vector3.up, 
					_NormalEnd = Vector3.up, 
					_Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT
				});
			}
			
			if (colorWhite) {
				track._WallLeft._Type = Wall.WT_SOLID_RED;
				track._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				track._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			
			colorWhite = !colorWhite;
			
			if (i == 0) {
				track._WallLeft.StartCap = true;
				track._WallRight.EndCap = true;
			} 
			if (i == segmentCount -1) {
				track._WallLeft.EndCap = true;
				track._WallRight.StartCap = true;
			}
			
			ret.AddTrackSegment(track);
		}
		
		MainScript.AddChunk(ret);
		return ret;
	}
	
	/// <summary>
	/// Same 40-segment, two-chunk half turn as GenerateRight180, typed TS_180_BOOST. Its bank is
	/// shaped by Tween.sigmoidGaussian(pos, 0.4) instead of Tween.gaussian, and it adds rows of
	/// boost pads on the lifted side.
	/// </summary>
	public TrackChunk GenerateRightBoost180(int Difficulty, TrackChunk LastChunk) {
		TrackSegment firstTrackSegment = LastChunk.LastSegment;
		float lastSmooth = firstTrackSegment.AITargetPercent;
		
		TrackChunk ret = new TrackChunk();
		ret.Previous = LastChunk;
		LastChunk.Next = ret;
		
		int segmentCount = 40;
		
		float radius = 0f;
		radius = 56.25f;
		
		Vector3 intersection = firstTrackSegment.GetBeziSurface(new Vector2(0f, 1f));
		Vector3 intersectionForward = intersection - firstTrackSegment.GetBeziSurface(new Vector2(1f, 1f));
		intersectionForward = intersectionForward.normalized;
		Vector3 center = intersection - intersectionForward * radius;
		Vector3 left = intersectionForward * radius;
		
		bool colorWhite = true;
		if (firstTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || firstTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE)
			colorWhite = false;
		for (int i = 0; i < segmentCount; i++) {
			if (i == 20) { //Switch chunks
				MainScript.AddChunk(ret);
				TrackChunk chunkTwo = new TrackChunk();
				chunkTwo.Previous = ret;
				ret.Next = chunkTwo;
				ret = chunkTwo;
			}
			TrackSegment track = new TrackSegment();
			lastSmooth = track.AITargetPercent = SmoothPercent * 0.85f + lastSmooth * SmoothPercent;
			track.Type = TrackSegment.TS_180_BOOST;
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segmentCount);
			track.Difficulty = Difficulty;
			track.order = firstTrackSegment.order + 1 + i;
			float currentPos = (float) i / (float) segmentCount;
			float nextPos = (float)(1f + i) / (float) segmentCount;
			
			Vector3 currentPoint = Quaternion.AngleAxis(currentPos * 180f, Vector3.up) * left;
			Vector3 nextPoint = Quaternion.AngleAxis(nextPos * 180f, Vector3.up) * left;
			
			float[] heightMul = new float[] { 16f, 8f, 4f, 2f, 1f, 0.5f, 0.25f, 0.125f, 0.0625f, 0f, 0f };
			for (int j = 0; j <= TrackDefaultLanes; j++) {
				float t = (float)j / 10f;
				float dist = t * 45f;
				t = 1f - dist / radius;

				TrackSegment.SegmentVertexInfo segmentInfo = new TrackSegment.SegmentVertexInfo();
				segmentInfo._PositionStart = currentPoint * t + center + new Vector3(0, heightMul[j] * Tween.sigmoidGaussian(currentPos, 0.4f), 0);
				segmentInfo._PositionEnd = nextPoint * t + center + new Vector3(0, heightMul[j] * Tween.sigmoidGaussian(nextPos, 0.4f), 0);
				segmentInfo._NormalStart = Vector3.up;
				segmentInfo._NormalEnd = Vector3.up;
				segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				// Only vertex 4 is marked as a crease, the lane where the lift factor has fallen
				// to 1 from 16 at the edge.
				segmentInfo._Crease = j == 4;
				// Boost pads cover vertices 0–3 on rows where i % 10 == 5, which are rows 5, 15,
				// 25 and 35, two in each chunk.
				if (i % TrackDefaultLanes == 5 && j < 4) {
					segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
				}
				track.AddSegment(segmentInfo);
			}
			
			if (colorWhite) {
				track._WallLeft._Type = Wall.WT_SOLID_RED;
				track._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				track._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			
			colorWhite = !colorWhite;
			
			if (i == 0) {
				track._WallLeft.StartCap = true;
				track._WallRight.EndCap = true;
			} 
			if (i == segmentCount -1) {
				track._WallLeft.EndCap = true;
				track._WallRight.StartCap = true;
			}
			
			ret.AddTrackSegment(track);
		}
		
		MainScript.AddChunk(ret);
		return ret;
	}

	/// <summary>
	/// Half circle built on the GenerateLeft90 geometry, turning opposite to GenerateRight180. It
	/// has 40 segments in two chunks, with AITargetPercent easing toward 0.15.
	/// </summary>
	public TrackChunk GenerateLeft180(int Difficulty, TrackChunk LastChunk) {
		TrackSegment firstTrackSegment = LastChunk.LastSegment;
		float lastSmooth = firstTrackSegment.AITargetPercent;
		
		TrackChunk ret = new TrackChunk();
		ret.Previous = LastChunk;
		LastChunk.Next = ret;
		
		int segmentCount = 40;
		float radius = 0f;
		radius = 56.25f;
		
		Vector3 intersection = firstTrackSegment.GetBeziSurface(new Vector2(1f, 1f));
		Vector3 intersectionForward = intersection - firstTrackSegment.GetBeziSurface(new Vector2(0f, 1f));
		intersectionForward = intersectionForward.normalized;
		Vector3 center = intersection - intersectionForward * radius;
		Vector3 left = intersectionForward * radius;
		
		bool colorWhite = true;
		if (firstTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || firstTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE)
			colorWhite = false;
		for (int i = 0; i < segmentCount; i++) {
			if (i == 20) { //Switch chunks
				MainScript.AddChunk(ret);
				TrackChunk chunkTwo = new TrackChunk();
				chunkTwo.Previous = ret;
				ret.Next = chunkTwo;
				ret = chunkTwo;
			}
			TrackSegment track = new TrackSegment();
			lastSmooth = track.AITargetPercent = SmoothPercent * 0.15f + lastSmooth * SmoothPercent;
			track.Type = TrackSegment.TS_180;
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segmentCount);
			track.Difficulty = Difficulty;
			track.order = firstTrackSegment.order + 1 + i;
			float currentPos = (float) i / (float) segmentCount;
			float nextPos = (float)(1f + i) / (float) segmentCount;
			
			Vector3 currentPoint = Quaternion.AngleAxis(-currentPos * 180f, Vector3.up) * left;
			Vector3 nextPoint = Quaternion.AngleAxis(-nextPos * 180f, Vector3.up) * left;
			
			// Indexed with 10 - j because vertex 10 is the full-radius side in this geometry, so
			// the largest lift still lands on the outer edge.
			float[] heightMul = new float[] { 16f, 8f, 4f, 2f, 1f, 0.5f, 0.25f, 0.125f, 0.0625f, 0f, 0f };
			for (int j = 0; j <= TrackDefaultLanes; j++) {
				float t = 1f - (float)j / 10f;
				float dist = t * 45f;
				t = 1f - dist / radius;
				
				track.AddSegment(new TrackSegment.SegmentVertexInfo() { 
					_PositionStart = currentPoint * t + center + new Vector3(0, heightMul[10 - j] * Tween.gaussian(currentPos), 0), 
					_PositionEnd = nextPoint * t + center + new Vector3(0, heightMul[10 - j] * Tween.gaussian(nextPos), 0), 
					_NormalStart = Vector3.up, 
					_NormalEnd = Vector3.up, 
					_Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT
				});
			}
			
			if (colorWhite) {
				track._WallLeft._Type = Wall.WT_SOLID_RED;
				track._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				track._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			
			colorWhite = !colorWhite;
			
			if (i == 0) {
				track._WallLeft.StartCap = true;
				track._WallRight.EndCap = true;
			} 
			if (i == segmentCount -1) {
				track._WallLeft.EndCap = true;
				track._WallRight.StartCap = true;
			}
			
			ret.AddTrackSegment(track);
		}
		
		MainScript.AddChunk(ret);
		return ret;
	}
	
	/// <summary>
	/// Boost version of GenerateLeft180, banked with Tween.sigmoidGaussian(pos, 0.4) and
	/// heightMul[10 - j] so the outer edge is lifted most.
	/// </summary>
	public TrackChunk GenerateLeftBoost180(int Difficulty, TrackChunk LastChunk) {
		TrackSegment firstTrackSegment = LastChunk.LastSegment;
		float lastSmooth = firstTrackSegment.AITargetPercent;
		
		TrackChunk ret = new TrackChunk();
		ret.Previous = LastChunk;
		LastChunk.Next = ret;
		
		int segmentCount = 40;
		float radius = 0f;
		radius = 56.25f;
		
		Vector3 intersection = firstTrackSegment.GetBeziSurface(new Vector2(1f, 1f));
		Vector3 intersectionForward = intersection - firstTrackSegment.GetBeziSurface(new Vector2(0f, 1f));
		intersectionForward = intersectionForward.normalized;
		Vector3 center = intersection - intersectionForward * radius;
		Vector3 left = intersectionForward * radius;
		
		bool colorWhite = true;
		if (firstTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || firstTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE)
			colorWhite = false;
		for (int i = 0; i < segmentCount; i++) {
			if (i == 20) { //Switch chunks
				MainScript.AddChunk(ret);
				TrackChunk chunkTwo = new TrackChunk();
				chunkTwo.Previous = ret;
				ret.Next = chunkTwo;
				ret = chunkTwo;
			}
			TrackSegment track = new TrackSegment();
			lastSmooth = track.AITargetPercent = SmoothPercent * 0.15f + lastSmooth * SmoothPercent;
			track.Type = TrackSegment.TS_180_BOOST;
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segmentCount);
			track.Difficulty = Difficulty;
			track.order = firstTrackSegment.order + 1 + i;
			float currentPos = (float) i / (float) segmentCount;
			float nextPos = (float)(1f + i) / (float) segmentCount;
			
			Vector3 currentPoint = Quaternion.AngleAxis(-currentPos * 180f, Vector3.up) * left;
			Vector3 nextPoint = Quaternion.AngleAxis(-nextPos * 180f, Vector3.up) * left;
			
			float[] heightMul = new float[] { 16f, 8f, 4f, 2f, 1f, 0.5f, 0.25f, 0.125f, 0.0625f, 0f, 0f };
			for (int j = 0; j <= TrackDefaultLanes; j++) {
				float t = 1f - (float)j / 10f;
				float dist = t * 45f;
				t = 1f - dist / radius;
				
				TrackSegment.SegmentVertexInfo segmentInfo = new TrackSegment.SegmentVertexInfo();
				segmentInfo._PositionStart = currentPoint * t + center + new Vector3(0, heightMul[10 - j] * Tween.sigmoidGaussian(currentPos, 0.4f), 0);
				segmentInfo._PositionEnd = nextPoint * t + center + new Vector3(0, heightMul[10 - j] * Tween.sigmoidGaussian(nextPos, 0.4f), 0);
				segmentInfo._NormalStart = Vector3.up;
				segmentInfo._NormalEnd = Vector3.up;
				segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				// Boost pads cover vertices 6–10, the outer half in this geometry, on rows 5, 15,
				// 25 and 35. No vertex is marked as a crease here.
				if (j > TrackDefaultLanes / 2 && i % TrackDefaultLanes == TrackDefaultLanes / 2) {
					segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
				}
				track.AddSegment(segmentInfo);
			}
			
			if (colorWhite) {
				track._WallLeft._Type = Wall.WT_SOLID_RED;
				track._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				track._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			
			colorWhite = !colorWhite;
			
			if (i == 0) {
				track._WallLeft.StartCap = true;
				track._WallRight.EndCap = true;
			} 
			if (i == segmentCount -1) {
				track._WallLeft.EndCap = true;
				track._WallRight.StartCap = true;
			}
			
			ret.AddTrackSegment(track);
		}
		
		MainScript.AddChunk(ret);
		return ret;
	}
	
	/// <summary>
	/// Straight 15-segment piece, 67.5 long, laid from the previous segment's (0,1) end point along
	/// its forward direction. Rows alternate between full-width sand bands and asphalt, and some
	/// asphalt rows carry boost pads whose lane ranges depend on Difficulty.
	/// </summary>
	public TrackChunk GenerateShortSandBoost(int Difficulty, TrackChunk LastChunk) {
		TrackSegment firstTrackSegment = LastChunk.LastSegment;
		float lastSmooth = firstTrackSegment.AITargetPercent;
		
		TrackChunk ret = new TrackChunk();
		ret.Previous = LastChunk;
		LastChunk.Next = ret;
		bool colorWhite = true;
		if (firstTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || firstTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE)
			colorWhite = false;
		
		// Vertex 0 starts at the previous (0,1) point and lanes step 4.5 toward the (1,1) side, so
		// the vertex order matches the previous segment's.
		Vector3 intersection = firstTrackSegment.GetBeziSurface(new Vector2(0f, 1f));
		Vector3 intersectionForward = firstTrackSegment.GetBeziSurface(new Vector2(1f, 1f)) - intersection;
		intersectionForward = intersectionForward.normalized;
		Vector3 forward = firstTrackSegment.GetForward();
		int segments = 15;
		
		for (int i = 0; i < segments; i++) { 
			float currentPos = (float) i / (float) segments;
			float nextPos = (float)(i + 1) / (float) segments;
			
			// pos × segments × 4.5 reduces to i × 4.5, so segment i spans 4.5 i to 4.5 (i + 1)
			// along forward.
			Vector3 currentPoint = intersection + forward * currentPos * (float)segments * TrackSegmentLength;
			Vector3 nextPoint = intersection + forward * nextPos * (float)segments * TrackSegmentLength;
			
			TrackSegment track = new TrackSegment();
			track.order = i + 1 + firstTrackSegment.order;
			lastSmooth = track.AITargetPercent = SmoothPercent * 0.5f + lastSmooth * SmoothPercent;
			track.Type = TrackSegment.TS_SHORT_SAND_BOOST;
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segments);
			track.Difficulty = Difficulty;
			TrackSegment.SegmentVertexInfo segmentInfo = new TrackSegment.SegmentVertexInfo();
			for	(int j = 0; j < 11; j++) {
				float offset = (float)j / 10f;
				Vector3 p1 = currentPoint + 45f * offset * intersectionForward;
				Vector3 p2 = nextPoint + 45f * offset * intersectionForward;
				segmentInfo._PositionStart = p1;
				segmentInfo._PositionEnd = p2;
				segmentInfo._NormalStart = segmentInfo._NormalEnd = Vector3.up;
				// segmentInfo is one variable reused for all 11 vertices, so each field is set
				// again on every iteration.
				segmentInfo._FlipTextureY = false;
				// Rows 1–2, 6–8 and 12–14 are sand across the full width. Rows 3, 4, 9 and 10 are
				// plain asphalt, and rows 0, 5 and 11 carry boost pads.
				if (i == 1 || i == 2 || i == 6 || i == 7 || i == 8 || i == 12 || i == 13 || i == 14) {
					segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND;
				} else if (i == 0) { //far right
					// Row 0 boost spans vertices 3–6 at Difficulty 0 and 3–5 above that.
					int off = 0;
					if (Difficulty == 0)
						off = 1;
					if (j > 2 && j < 6 + off)
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
					else
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				} else if (i == 5) {
					// The row 5 boost shifts across with difficulty: vertices 3–6 at 0, 5–7 at 1
					// and 6–8 at 2.
					int off = 5;
					if (Difficulty == 0)
						off--;
					if (j > off - (2-Difficulty) && j < 9 - (2-Difficulty))
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
					else
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				} else if (i == 11) {
					// off2 is clamped to at least 1, so row 11 boosts vertices 3–6 at Difficulty 0
					// and 3–5 at both 1 and 2.
					int off = 1;
					if (Difficulty == 0)
						off--;
					int off2 = 2 - Difficulty;
					if (off2 < 1)
						off2 = 1;
					if (j > off + off2 && j < 5 + off2)
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
					else
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				} else {
					segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				}
				
				track.AddSegment(segmentInfo);
			}
			
			if (colorWhite) {
				track._WallLeft._Type = Wall.WT_SOLID_RED;
				track._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				track._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			
			colorWhite = !colorWhite;
			
			if (i == 0) {
				track._WallLeft.StartCap = true;
				track._WallRight.EndCap = true;
			} 
			if (i == segments -1) {
				track._WallLeft.EndCap = true;
				track._WallRight.StartCap = true;
			}
			
			ret.AddTrackSegment(track);
		}
		
		MainScript.AddChunk(ret);
		return ret;
	}

	/// <summary>
	/// Straight 15-segment piece laid like GenerateShortSandBoost, with sand borders that grow and
	/// shrink row by row. vertexInfo gives how many vertices from the vertex-0 side are sand, and
	/// vertexInfo2 gives the first sand vertex on the vertex-10 side.
	/// </summary>
	public TrackChunk GenerateShortBeach(int Difficulty, TrackChunk LastChunk) {
		TrackSegment firstTrackSegment = LastChunk.LastSegment;
		float lastSmooth = firstTrackSegment.AITargetPercent;
		
		TrackChunk ret = new TrackChunk();
		ret.Previous = LastChunk;
		LastChunk.Next = ret;
		bool colorWhite = true;
		if (firstTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || firstTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE)
			colorWhite = false;
		
		Vector3 intersection = firstTrackSegment.GetBeziSurface(new Vector2(0f, 1f));
		Vector3 intersectionForward = firstTrackSegment.GetBeziSurface(new Vector2(1f, 1f)) - intersection;
		intersectionForward = intersectionForward.normalized;
		Vector3 forward = firstTrackSegment.GetForward();
		int segments = 15;
		// Row i has sand on vertices 0 to vertexInfo[i] - 1. At Difficulty 0 the counts run 0, 0,
		// 2, 2, 3, 3, 1, 1, 2, 2, 1, 1, 0, 0, 0, so rows 4–5 reach three vertices in.
		int[] vertexInfo = new int[] {0, 0 + Difficulty, 2 + Difficulty, 2 + Difficulty, 3 + Difficulty, 3 + Difficulty, 1 + Difficulty, 1 + Difficulty, 2 + Difficulty, 2 + Difficulty, 1 + Difficulty, 1 + Difficulty, Difficulty, 0, 0, 0, 0};
		// Row i has sand from vertex vertexInfo2[i] through 10, and a value of 11 means none. At
		// Difficulty 0, rows 10–14 start sand at 10, 8, 8, 9 and 10, a bulge three vertices deep
		// on rows 11–12.
		int[] vertexInfo2 = new int[] {11, 11, 11, 11, 11, 11, 11, 11, 11, 11, 10 - Difficulty, 8 - Difficulty, 8 - Difficulty, 9 - Difficulty, 10 - Difficulty, 11, 11, 11, 11};
		for (int i = 0; i < segments; i++) { 
			float currentPos = (float) i / (float) segments;
			float nextPos = (float)(i + 1) / (float) segments;
			
			Vector3 currentPoint = intersection + forward * currentPos * (float)segments * TrackSegmentLength;
			Vector3 nextPoint = intersection + forward * nextPos * (float)segments * TrackSegmentLength;
			
			TrackSegment track = new TrackSegment();
			track.AITargetPercent = lastSmooth = SmoothPercent * 0.5f + lastSmooth * SmoothPercent;
			track.order = i + 1 + firstTrackSegment.order;
			track.Type = TrackSegment.TS_SHORT_SAND_EDGE;
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segments);
			track.Difficulty = Difficulty;
			TrackSegment.SegmentVertexInfo segmentInfo = new TrackSegment.SegmentVertexInfo();
			for	(int j = 0; j < 11; j++) {
				float offset = (float)j / 10f;
				Vector3 p1 = currentPoint + 45f * offset * intersectionForward;
				Vector3 p2 = nextPoint + 45f * offset * intersectionForward;
				segmentInfo._PositionStart = p1;
				segmentInfo._PositionEnd = p2;
				segmentInfo._NormalStart = segmentInfo._NormalEnd = Vector3.up;
				segmentInfo._FlipTextureY = false;

				// Row 0 holds 0 here and 11 in vertexInfo2, so it is all asphalt, and the i - 1
				// lookbacks below are never evaluated on it.
				if (j < vertexInfo[i]) {
					// The innermost sand vertex on this side gets an edge piece: TS_SAND_RIGHT
					// when the strip is wider than in the previous row, or the flipped version
					// when the next row is narrower. At Difficulty 0, row 2 has 2 after 0, so
					// vertex 1 is an edge. Row 5 has 3 before row 6's 1, so vertex 2 is a flipped
					// edge.
					if (j + 1 == vertexInfo[i] && vertexInfo[i - 1] < vertexInfo[i])
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND_RIGHT;
					else if (j + 1 == vertexInfo[i] && vertexInfo[i + 1] < vertexInfo[i]) {
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND_RIGHT;
						segmentInfo._FlipTextureY = true;
					}
					else
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND;
				} else if (j >= vertexInfo2[i]) {
					// j - 1 < vertexInfo2[i] holds only for j equal to vertexInfo2[i], the
					// innermost sand vertex on this side. It gets TS_SAND_LEFT when the strip grew
					// since the previous row, or the flipped one when it shrinks in the next. At
					// Difficulty 0, row 11 starts at 8 after 10, so vertex 8 is a TS_SAND_LEFT
					// edge.
					if (j - 1 < vertexInfo2[i] && vertexInfo2[i - 1] > vertexInfo2[i])
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND_LEFT;
					else if (j - 1 < vertexInfo2[i] && vertexInfo2[i + 1] > vertexInfo2[i]) {
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND_LEFT;
						segmentInfo._FlipTextureY = true;
					}
					else
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND;
					
				} else
					segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				
				track.AddSegment(segmentInfo);
			}
			
			if (colorWhite) {
				track._WallLeft._Type = Wall.WT_SOLID_RED;
				track._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				track._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			
			colorWhite = !colorWhite;
			
			if (i == 0) {
				track._WallLeft.StartCap = true;
				track._WallRight.EndCap = true;
			} 
			if (i == segments -1) {
				track._WallLeft.EndCap = true;
				track._WallRight.StartCap = true;
			}
			
			ret.AddTrackSegment(track);
		}
		
		MainScript.AddChunk(ret);
		return ret;
	}

	/// <summary>
	/// Straight 15-segment piece flagged NoOffset that pinches the driving width and curls both
	/// edges up toward the middle of its length. currentMul and nextMul ramp through Tween.sigmoid
	/// over the first 45% of the length and back over the last 45%, staying 1 in between.
	/// </summary>
	public TrackChunk GenerateShortThin(int Difficulty, TrackChunk LastChunk) {
		TrackSegment firstTrackSegment = LastChunk.LastSegment;
		float lastSmooth = firstTrackSegment.AITargetPercent;
		
		TrackChunk ret = new TrackChunk();
		ret.Previous = LastChunk;
		LastChunk.Next = ret;
		bool colorWhite = true;
		if (firstTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || firstTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE)
			colorWhite = false;

		Vector3 intersection = firstTrackSegment.GetBeziSurface(new Vector2(0f, 1f));
		Vector3 intersectionForward = firstTrackSegment.GetBeziSurface(new Vector2(1f, 1f)) - intersection;
		intersectionForward = intersectionForward.normalized;
		Vector3 forward = firstTrackSegment.GetForward();
		int segments = 15;
		for (int i = 0; i < segments; i++) {
			float currentPos = (float) i / (float) segments;
			float nextPos = (float) (i + 1) / (float) segments;

			float currentMul = 1f;
			float nextMul = 1f;
			// Row starts are i/15, so rows 0–6 fall at or below 0.45 and rows 9–14 at or above
			// 0.55. Only the values 7/15 and 8/15 keep the full multiplier of 1.
			if (currentPos <= 0.45f) {
				currentMul *= Tween.sigmoid(currentPos / 0.45f);
			}
			if (currentPos >= 0.55f) {
				currentMul *= Tween.sigmoid((1f - currentPos) / 0.45f);
			}
			if (nextPos <= 0.45f) {
				nextMul *= Tween.sigmoid(nextPos / 0.45f);
			}
			if (nextPos >= 0.55f) {
				nextMul *= Tween.sigmoid((1f - nextPos) / 0.45f);
			}

			Vector3 currentPoint = intersection + forward * currentPos * (float)segments * TrackSegmentLength;
			Vector3 nextPoint = intersection + forward * nextPos * (float)segments * TrackSegmentLength;
			
			TrackSegment track = new TrackSegment();
			track.order = i + 1 + firstTrackSegment.order;
			track.AITargetPercent = lastSmooth = SmoothPercent * 0.5f + lastSmooth * SmoothPercent;
			track.Type = TrackSegment.TS_SHORT_THIN;
			track.NoOffset = true;
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segments);
			track.Difficulty = Difficulty;
			// Lift profile across the lanes: both edges get the full lift, halving per vertex down
			// to flat over vertices 4–6.
			float[] vertices = new float[] {1f, 0.5f, 0.25f, 0.125f, 0f, 0f, 0f, 0.125f, 0.25f, 0.5f, 1f};
			TrackSegment.SegmentVertexInfo segmentInfo = new TrackSegment.SegmentVertexInfo();
			float width = 45f;
			float width2 = width;

			// At full effect the width shrinks by 56% plus 10% per difficulty level: 45 × 0.44 =
			// 19.8 at Difficulty 0, 15.3 at 1 and 10.8 at 2.
			width *= 1f - currentMul * (0.56f + 0.1f * Difficulty);
			width2 *= 1f - nextMul * (0.56f + 0.1f * Difficulty);

			for (int j = 0; j < vertices.Length; j++) {
				float percent = (float)j / (vertices.Length - 1f);

				// Adding (45 - width) / 2 centers the narrowed strip in the original 45-wide band.
				// At width 19.8 that is 12.6 in from each side.
				Vector3 currentPoint2 = currentPoint + intersectionForward * width * percent + intersectionForward * (45f - width) / 2f;
				// y is set absolutely from the start point's height, replacing any rise forward
				// contributed. Edges reach 3 × mul above intersection.y, while the middle vertices
				// stay at intersection.y.
				currentPoint2.y = 3f * currentMul * vertices[j] + intersection.y;
				Vector3 nextPoint2 = nextPoint + intersectionForward * width2 * percent + intersectionForward * (45f - width2) / 2f;
				nextPoint2.y = 3f * nextMul * vertices[j] + intersection.y;

				segmentInfo._PositionStart = currentPoint2;
				segmentInfo._PositionEnd = nextPoint2;
				segmentInfo._NormalStart = segmentInfo._NormalEnd = Vector3.up;
				segmentInfo._FlipTextureY = false;
				segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				track.AddSegment(segmentInfo);
			}
			
			if (colorWhite) {
				track._WallLeft._Type = Wall.WT_SOLID_RED;
				track._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				track._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			
			colorWhite = !colorWhite;
			
			if (i == 0) {
				track._WallLeft.StartCap = true;
				track._WallRight.EndCap = true;
			} 
			if (i == segments -1) {
				track._WallLeft.EndCap = true;
				track._WallRight.StartCap = true;
			}
			
			ret.AddTrackSegment(track);
		}
		
		MainScript.AddChunk(ret);
		return ret;
	}
	
	/// <summary>
	/// Straight 30-segment jump in two chunks of 15. A boost row leads up a ramp, and a hole with
	/// its walls removed spans rows 6–23 before the landing section. AITargetPercent is pinned to
	/// 0.5 instead of eased.
	/// </summary>
	public TrackChunk GenerateMidJump(int Difficulty, TrackChunk LastChunk) {
		TrackSegment firstTrackSegment = LastChunk.LastSegment;
		float lastSmooth = firstTrackSegment.AITargetPercent;
		
		TrackChunk ret = new TrackChunk();
		ret.Previous = LastChunk;
		LastChunk.Next = ret;
		bool colorWhite = true;
		if (firstTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || firstTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE)
			colorWhite = false;
		
		int segments = 30;
		Vector3 intersection = firstTrackSegment.GetBeziSurface(new Vector2(0f, 1f));
		Vector3 intersectionForward = firstTrackSegment.GetBeziSurface(new Vector2(1f, 1f)) - intersection;
		intersectionForward = intersectionForward.normalized;
		Vector3 forward = firstTrackSegment.GetForward();
		for (int i = 0; i < segments; i++) {
			if (i == 15) { //Switch chunk
				MainScript.AddChunk(ret);
				TrackChunk chunkTwo = new TrackChunk();
				chunkTwo.Previous = ret;
				ret.Next = chunkTwo;
				ret = chunkTwo;
			}
			float currentPos = (float) i / (float) segments;
			float nextPos = (float)(i + 1) / (float) segments;

			// Height is a fraction of 6 set by row range. Rows 0–5 feed Tween.square an argument
			// growing from 0, and rows 6–10 one shrinking from 0.8 to 0. Rows 11–25 feed
			// Tween.sigmoid 0.05 to 0.75, and rows 26–29 feed Tween.gaussian 0.6 to 0.9.
			float currentHeight = 6f;
			float nextHeight = 6f;
			if (i < 6) {
				currentHeight *= Tween.square(currentPos / (1f / 6f));
			} else if (i < 11) {
				currentHeight *= Tween.square(1f - (currentPos - 1f / 6f) / (1f / 6f));
			} else if (i < 26) {
				currentHeight *= Tween.sigmoid((currentPos - 1f / 3f) / (2f / 3f));
			} else {
				currentHeight *= Tween.gaussian((currentPos - 2f / 3f) / (1f / 3f));
			}
			// The end height tests i + 1 against the same row thresholds, so each segment's end
			// height equals the next segment's start height.
			if (i + 1 < 6) {
				nextHeight *= Tween.square(nextPos / (1f / 6f));
			} else if (i + 1 < 11) {
				nextHeight *= Tween.square(1f - (nextPos - 1f / 6f) / (1f / 6f));
			} else if (i + 1 < 26) {
				nextHeight *= Tween.sigmoid((nextPos - 1f / 3f) / (2f / 3f));
			} else {
				nextHeight *= Tween.gaussian((nextPos - 2f / 3f) / (1f / 3f));
			}

			Vector3 currentPoint = intersection + forward * (currentPos * TrackSegmentLength * segments);
			Vector3 nextPoint = intersection + forward * (nextPos * TrackSegmentLength * segments);
			
			TrackSegment track = new TrackSegment();
			track.NoOffset = true;
			track.AITargetPercent = lastSmooth = 0.5f;
			track.Type = TrackSegment.TS_MID_SAND_JUMP;
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segments);
			track.Difficulty = Difficulty;
			if (colorWhite) {
				track._WallLeft._Type = Wall.WT_SOLID_RED;
				track._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				track._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			track.order = firstTrackSegment.order + i + 1;
			// The boost row is flagged _NoSmoothEnd. Its boost covers vertices 2–7 at Difficulty
			// 0, losing one vertex per side per difficulty step.
			if (i == 4)
				track._NoSmoothEnd = true;
			TrackSegment.SegmentVertexInfo segmentInfo = new TrackSegment.SegmentVertexInfo();
			for	(int j = 0; j < 11; j++) {
				float offset = (float)j / 10f;
				// Lanes step 4.5 across from the previous (0,1) point, and the profile height is
				// added straight up to every vertex, so the jump stays level across its width.
				Vector3 p1 = currentPoint + intersectionForward * TrackSegmentLength * 10f * offset + new Vector3(0f, currentHeight, 0f);
				Vector3 p2 = nextPoint + intersectionForward * TrackSegmentLength * 10f * offset + new Vector3(0f, nextHeight, 0f);
				segmentInfo._PositionStart = p1;
				segmentInfo._PositionEnd = p2;
				segmentInfo._NormalStart = segmentInfo._NormalEnd = Vector3.up;
				segmentInfo._FlipTextureY = false;
				if (i == 4) {
					if (j > 1 + Difficulty && j < 8 - Difficulty)
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
					else
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				} else if (i >= 6 && i < 24) {
					segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_HOLE;
					if (i == 6)
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_HOLE_START;
					else if (i == 23)
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_HOLE_END;
					else {
						track._WallLeft._Type = Wall.WT_NONE;
						track._WallRight._Type = Wall.WT_NONE;
					}
				} else {
					segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				}
				track.AddSegment(segmentInfo);
			}
			// colorWhite still toggles on hole rows, so the landing's wall colors continue the
			// alternation as if the gap had walls.
			colorWhite = !colorWhite;
			
			// Walls are capped around the gap as well as at the chunk ends. Rows 0 and 23 get
			// start-style caps, and rows 6 and 29 end-style caps.
			if (i == 0 || i == 23) {
				track._WallLeft.StartCap = true;
				track._WallRight.EndCap = true;
			} 
			if (i == segments -1 || i == 6) {
				track._WallLeft.EndCap = true;
				track._WallRight.StartCap = true;
			}
			ret.AddTrackSegment(track);
		}
		
		MainScript.AddChunk(ret);
		return ret;
	}
	
	/// <summary>
	/// Straight 30-segment piece in two chunks that widens and narrows about the previous track's
	/// midline and scatters block prefabs across it. The first chunk gets two blocks, plus one each
	/// for Difficulty above 0 and above 1, and the second chunk gets two.
	/// </summary>
	public TrackChunk GenerateMidBlocks(int Difficulty, TrackChunk LastChunk) {
		TrackSegment firstTrackSegment = LastChunk.LastSegment;
		float lastSmooth = firstTrackSegment.AITargetPercent;

		TrackChunk ret = new TrackChunk();
		ret.Previous = LastChunk;
		LastChunk.Next = ret;
		// Starts inverted compared with the other generators because colorWhite is toggled at the
		// top of the loop, before the walls are colored. The first segment's color ends up the
		// same.
		bool colorWhite = false;
		if (firstTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || firstTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE)
			colorWhite = true;
		
		int segments = 30;
		float totalLength = segments * TrackSegmentLength;
		Vector3 intersection = firstTrackSegment.GetBeziSurface(new Vector2(0f, 1f));
		Vector3 intersectionForward = firstTrackSegment.GetBeziSurface(new Vector2(1f, 1f)) - intersection;
		intersectionForward = intersectionForward.normalized;
		Vector3 forward = firstTrackSegment.GetForward();
		float radius = 45f;
		for (int i = 0; i < segments; i++) {
			// All blocks are created once, at the midpoint row. Positions are measured from the
			// previous (0,1) point: across as a fraction of 45 and forward as a fraction of
			// totalLength 135. For example, the first block sits 9 across, 27 forward and 2 up,
			// turned 45 degrees about up.
			if (i == 15) {
				GameObject block = (GameObject) GameObject.Instantiate(MainScript.Instance.BlockPrefab);
				block.transform.position = intersection + intersectionForward * radius * 0.2f + forward * totalLength * 0.2f + Vector3.up * 2f;
				block.transform.Rotate(Vector3.up, 45f);
				ret.AddBlock(block);
				
				block = (GameObject) GameObject.Instantiate(MainScript.Instance.BlockPrefab);
				block.transform.position = intersection + intersectionForward * radius * 0.9f + forward * totalLength * 0.3f + Vector3.up * 2f;
				block.transform.Rotate(Vector3.up, 45f);
				ret.AddBlock(block);

				if (Difficulty > 0) {
					block = (GameObject) GameObject.Instantiate(MainScript.Instance.BlockPrefab);
					block.transform.position = intersection + intersectionForward * radius * 0.5f + forward * totalLength * 0.6f + Vector3.up * 2f;
					ret.AddBlock(block);
				}

				if (Difficulty > 1) {
					block = (GameObject) GameObject.Instantiate(MainScript.Instance.BlockPrefab);
					// This Difficulty 2 block gets no vertical offset and no rotation.
					block.transform.position = intersection + intersectionForward * radius * 0.6f + forward * totalLength * 0.2f;
					ret.AddBlock(block);
				}
				
				// The first chunk is registered only after its blocks are attached. Blocks added
				// after the switch belong to the second chunk.
				MainScript.AddChunk(ret);
				TrackChunk chunkTwo = new TrackChunk();
				chunkTwo.Previous = ret;
				ret.Next = chunkTwo;
				ret = chunkTwo;

				block = (GameObject) GameObject.Instantiate(MainScript.Instance.BlockPrefab);
				block.transform.position = intersection + intersectionForward * radius * 0.8f + forward * totalLength * 0.8f + Vector3.up * 2f;
				block.transform.Rotate(Vector3.up, 45f);
				chunkTwo.AddBlock(block);

				block = (GameObject) GameObject.Instantiate(MainScript.Instance.BlockPrefab);
				block.transform.position = intersection + intersectionForward * radius * 0.1f + forward * totalLength * 0.7f + Vector3.up * 2f;
				block.transform.Rotate(Vector3.up, 45f);
				chunkTwo.AddBlock(block);
			}
			colorWhite = !colorWhite;
			float currentPos = (float) i / (float) segments;
			float nextPos = (float)(1f + i) / (float) segments;

			// Width is 45 + 16 × Tween.sigmoidGaussian(pos, 0.25). Where that curve returns 1, the
			// road is 61 wide.
			float currentWidth = radius + 16f * Tween.sigmoidGaussian(currentPos, 0.25f);
			float nextWidth = radius + 16f * Tween.sigmoidGaussian(nextPos, 0.25f);
			// The centerline sits 22.5 across from the (0,1) point, mid-width of a 45-wide
			// previous segment. Vertices spread ±width/2 about it, so the widening is symmetric.
			Vector3 currentPoint = intersection + forward * (currentPos * (float)segments) * TrackSegmentLength + intersectionForward * radius/2f;
			Vector3 nextPoint = intersection + forward * (nextPos * (float)segments ) * TrackSegmentLength + intersectionForward * radius/2f;
			
			TrackSegment track = new TrackSegment();
			lastSmooth = track.AITargetPercent = SmoothPercent * 0.5f + lastSmooth * SmoothPercent;
			track.Type = TrackSegment.TS_MID_BLOCKS;
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segments);
			track.Difficulty = Difficulty;
			track.order = firstTrackSegment.order + i + 1;
			for	(int j = 0; j < 11; j++) {
				float offset = (float)j / 10f;
				Vector3 p1 = currentPoint + intersectionForward * (-currentWidth / 2f + currentWidth * offset);
				Vector3 p2 = nextPoint + intersectionForward * (-nextWidth / 2f + nextWidth * offset);
				TrackSegment.SegmentVertexInfo v;
				
				v = new TrackSegment.SegmentVertexInfo();
				v._PositionStart = p1;
				v._PositionEnd = p2;
				v._NormalStart = Vector3.up;
				v._NormalEnd = Vector3.up;
				v._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				// Same checker test as the start line. Here it applies only if this segment's
				// order works out to -1.
				if (track.order == -1)
					v._Type = TrackSegment.SegmentVertexInfo.TS_CHECKER;
				track.AddSegment(v);
			}
			
			if (colorWhite) {
				track._WallLeft._Type = Wall.WT_SOLID_RED;
				track._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				track._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			
			if (i == 0) {
				track._WallLeft.StartCap = true;
				track._WallRight.EndCap = true;
			} 
			if (i == segments -1) {
				track._WallLeft.EndCap = true;
				track._WallRight.StartCap = true;
			}
			
			ret.AddTrackSegment(track);
		}
		
		MainScript.AddChunk(ret);

		return ret;
	}

	/// <summary>
	/// Straight 30-segment piece in two chunks that lifts both edges by up to 3 units and runs
	/// bumps down the middle over the central half of its length. The bump pattern follows
	/// Difficulty, and vertices 0 and 9 of the bumpy rows are sand, with edge pieces on the first
	/// and last bumpy rows.
	/// </summary>
	public TrackChunk GenerateMid3Bumps(int Difficulty, TrackChunk LastChunk) {
		
		TrackSegment firstTrackSegment = LastChunk.LastSegment;
		float lastSmooth = firstTrackSegment.AITargetPercent;
		
		TrackChunk ret = new TrackChunk();
		ret.Previous = LastChunk;
		LastChunk.Next = ret;
		bool colorWhite = true;
		if (firstTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || firstTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE)
			colorWhite = false;
		
		int segments = 30;
		Vector3 intersection = firstTrackSegment.GetBeziSurface(new Vector2(0f, 1f));
		Vector3 intersectionForward = firstTrackSegment.GetBeziSurface(new Vector2(1f, 1f)) - intersection;
		intersectionForward = intersectionForward.normalized;
		Vector3 forward = firstTrackSegment.GetForward();
		for (int i = 0; i < segments; i++) {
			if (i == 15) { //Switch chunk
				MainScript.AddChunk(ret);
				TrackChunk chunkTwo = new TrackChunk();
				chunkTwo.Previous = ret;
				ret.Next = chunkTwo;
				ret = chunkTwo;
			}
			float currentPos = (float) i / (float) segments;
			float nextPos = (float)(i + 1) / (float) segments;
			// Edge lift ramps through Tween.sigmoid over the first and last quarter and is a full
			// 3 in between.
			float currentMul = 3f;
			float nextMul = 3f;
			if (currentPos <= 0.25f) {
				currentMul *= Tween.sigmoid(currentPos / 0.25f);
			}
			if (currentPos >= 0.75f) {
				currentMul *= Tween.sigmoid((1f - currentPos) / 0.25f);
			}
			if (nextPos <= 0.25f) {
				nextMul *= Tween.sigmoid(nextPos / 0.25f);
			}
			if (nextPos >= 0.75f) {
				nextMul *= Tween.sigmoid((1f - nextPos) / 0.25f);
			}

			// Heights are absolute, measured from the start point's y, and give the level the edge
			// vertices are pulled toward below.
			float currentHeight = currentMul + intersection.y;
			float nextHeight = nextMul + intersection.y;

			// Bump height of 0–5 from a shifted cosine. At Difficulty 2 the argument spans 6π over
			// the middle half, three full periods that peak at positions 1/3, 1/2 and 2/3.
			float currentCos = Mathf.Cos(currentPos * 12f * Mathf.PI) * 2.5f + 2.5f;
			float nextCos = Mathf.Cos(nextPos * 12f * Mathf.PI) * 2.5f + 2.5f;

			// Difficulty 1 halves the frequency, and Difficulty 0 swaps in a negative sine at a
			// quarter of it. Any other Difficulty keeps the 12π curve.
			if (Difficulty == 1) {
				currentCos = Mathf.Cos(currentPos * 6f * Mathf.PI) * 2.5f + 2.5f;
				nextCos = Mathf.Cos(nextPos * 6f * Mathf.PI) * 2.5f + 2.5f;
			}
			if (Difficulty == 0) {
				currentCos = -Mathf.Sin(currentPos * 3f * Mathf.PI) * 2.5f + 2.5f;
				nextCos = -Mathf.Sin(nextPos * 3f * Mathf.PI) * 2.5f + 2.5f;
			}
			// Outside the middle half the bump is zeroed, so the first and last quarters carry
			// only the edge lift.
			if (currentPos < 0.25f || currentPos > 0.75f)
				currentCos = 0f;
			if (nextPos < 0.25f || nextPos > 0.75f)
				nextCos = 0f;

			Vector3 currentPoint = intersection + forward * currentPos * (float)segments * TrackSegmentLength;
			Vector3 nextPoint = intersection + forward * nextPos * (float)segments * TrackSegmentLength;
			
			TrackSegment track = new TrackSegment();
			lastSmooth = track.AITargetPercent = SmoothPercent * 0.5f + lastSmooth * SmoothPercent;
			track.Type = TrackSegment.TS_MID_THREE_HILLS;
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segments);
			track.Difficulty = Difficulty;
			track.order = firstTrackSegment.order + i + 1;

			Vector3 v1 = Vector3.up * currentCos;
			Vector3 v2 = Vector3.up * nextCos;
			TrackSegment.SegmentVertexInfo segmentInfo = new TrackSegment.SegmentVertexInfo();
			// Blend weights across the road: vertices 0 and 10 take 0 and sit at the edge height,
			// vertices 3–7 take 1 and follow the road plus bump, and vertices 1–2 and 8–9 blend
			// between the two.
			float[] vertices = new float[] {0f, 0.075f, 0.75f, 1f, 1f, 1f, 1f, 1f, 0.75f, 0.075f, 0f};
			for (int j = 0; j < vertices.Length; j++) {
				float percent = (float)j / (vertices.Length - 1f);
				Vector3 p1 = currentPoint + intersectionForward * TrackSegmentLength * 10 * percent + v1;
				// For example, a vertex at weight 0.75 with road-plus-bump y of 4 and edge height
				// 2 ends at 4 × 0.75 + 2 × 0.25 = 3.5.
				p1.y = p1.y * vertices[j] + currentHeight * (1f - vertices[j]);
				Vector3 p2 = nextPoint + intersectionForward * TrackSegmentLength * 10 * percent + v2;
				p2.y = p2.y * vertices[j] + nextHeight * (1f - vertices[j]);
				segmentInfo._PositionStart = p1;
				segmentInfo._PositionEnd = p2;
				segmentInfo._NormalStart = segmentInfo._NormalEnd = Vector3.up;
				segmentInfo._FlipTextureY = false;
				// Sand marks only vertices 0 and 9, and only on rows starting strictly inside
				// 0.25–0.75, which are rows 8–22. Row 8 is first (7/30 is below 0.25) and gets
				// plain edge pieces. Row 22 is last (23/30 passes 0.75) and gets flipped ones, and
				// the rows between are TS_SAND.
				if (j == 0 || j == 9) {
					if (currentPos > 0.25f && currentPos < 0.75f) {
						if (currentPos + (1f/(float)segments) >= 0.75f) {
							if (j == 0) {
								segmentInfo._FlipTextureY = true;
								segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND_RIGHT;
							} else {
								segmentInfo._FlipTextureY = true;
								segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND_LEFT;
							}
						} else if (currentPos - (1f/(float)segments) <= 0.25f) {
							if (j == 0)
								segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND_RIGHT;
							else
								segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND_LEFT;
						} else {
							segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_SAND;
						}
						
					} else {
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
					}
				} else {
					segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				}
				track.AddSegment(segmentInfo);
			}
			
			if (colorWhite) {
				track._WallLeft._Type = Wall.WT_SOLID_RED;
				track._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				track._WallRight._Type = Wall.WT_SOLID_WHITE;
			}
			colorWhite = !colorWhite;
			
			if (i == 0) {
				track._WallLeft.StartCap = true;
				track._WallRight.EndCap = true;
			} 
			if (i == segments -1) {
				track._WallLeft.EndCap = true;
				track._WallRight.StartCap = true;
			}
			
			ret.AddTrackSegment(track);
		}
		
		MainScript.AddChunk(ret);
		return ret;
	}
	
	/// <summary>
	/// Straight 45-segment piece in three chunks of 15 whose two edges rise and fall out of step,
	/// forming four waves under a tent-shaped envelope. Amplitude grows with Difficulty, and lanes
	/// are interpolated in a straight line between the two edge heights.
	/// </summary>
	public TrackChunk GenerateLongWavyHills(int Difficulty, TrackChunk LastChunk) {
		TrackSegment firstTrackSegment = LastChunk.LastSegment;
		float lastSmooth = firstTrackSegment.AITargetPercent;
		
		TrackChunk ret = new TrackChunk();
		ret.Previous = LastChunk;
		LastChunk.Next = ret;
		bool colorWhite = true;
		if (firstTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || firstTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE)
			colorWhite = false;
		
		int segments = 45;
		Vector3 intersection = firstTrackSegment.GetBeziSurface(new Vector2(0f, 1f));
		Vector3 intersectionForward = firstTrackSegment.GetBeziSurface(new Vector2(1f, 1f)) - intersection;
		intersectionForward = intersectionForward.normalized;
		Vector3 forward = firstTrackSegment.GetForward();
		for (int i = 0; i < segments; i++) {
			// Switching at 15 and 30 gives three chunks, and the third is returned.
			if (i == 15 || i == 30) {
				MainScript.AddChunk(ret);
				TrackChunk chunkTwo = new TrackChunk();
				chunkTwo.Previous = ret;
				ret.Next = chunkTwo;
				ret = chunkTwo;
			}
			// Wave amplitude A = 6 - 1.5 × (2 - Difficulty): 3 at Difficulty 0, 4.5 at 1 and 6 at
			// 2.
			float currentCos = 6f - (2f - Difficulty) * 1.5f;
			float nextCos = 6f - (2f - Difficulty) * 1.5f;
			// Height = (A cos(8πp) + A) × 2(0.5 - |p - 0.5|): four cosine periods ranging 0 to 2A,
			// scaled by an envelope that is 0 at both ends and 1 at the middle. At Difficulty 0
			// and i = 22, p ≈ 0.489 and cos ≈ 0.96, giving (2.88 + 3) × 0.978 ≈ 5.75.
			float currentHeight = (currentCos * Mathf.Cos(((float) i /(float) segments) * 8f * Mathf.PI) + currentCos) * 2f * (0.5f - Mathf.Abs(((float) i /(float) segments) - 0.5f));
			float nextHeight = (nextCos * Mathf.Cos(((float) (i + 1) /(float) segments) * 8f * Mathf.PI) + nextCos) * 2f * (0.5f - Mathf.Abs(((float) (i + 1) /(float) segments) - 0.5f));

			float currentHeight2 = currentHeight;
			float nextHeight2 = nextHeight;
			// When p mod 0.5 lies strictly between 0.125 and 0.375, the vertex-0 edge is cut to
			// 10%. Otherwise the vertex-10 edge is, so the high side swaps twice per half. In the
			// example above 0.489 falls outside the range, leaving vertex 0 at 5.75 and vertex 10
			// at 0.575.
			if (((float) i /(float) segments) % 0.5f > 0.125f && ((float) i /(float) segments) % 0.5f < 0.375f)
				currentHeight *= 0.1f;
			else
				currentHeight2 *= 0.1f;

			if (((float) (i + 1) /(float) segments) % 0.5f > 0.125f && ((float) (i + 1) /(float) segments) % 0.5f < 0.375f)
				nextHeight *= 0.1f;
			else
				nextHeight2 *= 0.1f;


			float currentPos = (float) i / (float) segments;
			float nextPos = (float)(i + 1) / (float) segments;
			Vector3 currentPoint = intersection + forward * currentPos * (float)segments * TrackSegmentLength;
			Vector3 nextPoint = intersection + forward * nextPos * (float)segments * TrackSegmentLength;
			// forward.y is added only to the vertex-10 edge, tilting the road across by the
			// vertical component of the previous heading.
			Vector3 verticalOffset = Vector3.up * forward.y;

			TrackSegment track = new TrackSegment();
			track.order = i + 1 + firstTrackSegment.order;
			lastSmooth = track.AITargetPercent = SmoothPercent * 0.5f + lastSmooth * SmoothPercent;
			track.Type = TrackSegment.TS_LONG_HILLS;
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segments);
			track.Difficulty = Difficulty;
			track.order = firstTrackSegment.order + i + 1;

			Vector3 p1 = currentPoint + Vector3.up * currentHeight;
			Vector3 p2 = nextPoint + Vector3.up * nextHeight;
			Vector3 up1 = currentPoint + intersectionForward * TrackSegmentLength * 10f + verticalOffset + Vector3.up * currentHeight2;
			Vector3 up2 = nextPoint + intersectionForward * TrackSegmentLength * 10f + verticalOffset + Vector3.up * nextHeight2;

			for	(int j = 0; j <= TrackDefaultLanes; j++) {
				float offset = (float) j / 10f;

				TrackSegment.SegmentVertexInfo segmentInfo = new TrackSegment.SegmentVertexInfo();
				// Lerp places vertex j at j/10 of the way across, so the cross-section is a
				// straight line between the two edge heights.
				segmentInfo._PositionStart = Vector3.Lerp(p1, up1, offset);
				segmentInfo._PositionEnd = Vector3.Lerp(p2, up2, offset);
				segmentInfo._NormalEnd = segmentInfo._NormalStart = Vector3.up;
				segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				track.AddSegment(segmentInfo);
			}
			
			if (colorWhite) {
				track._WallLeft._Type = Wall.WT_SOLID_RED;
				track._WallRight._Type = Wall.WT_SOLID_RED;
			} else {
				track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				track._WallRight._Type = Wall.WT_SOLID_WHITE;
			}

			colorWhite = !colorWhite;
			
			if (i == 0) {
				track._WallLeft.StartCap = true;
				track._WallRight.EndCap = true;
			} 
			if (i == segments -1) {
				track._WallLeft.EndCap = true;
				track._WallRight.StartCap = true;
			}
			
			ret.AddTrackSegment(track);
		}
		
		MainScript.AddChunk(ret);
		return ret;
	}
	
	/// <summary>
	/// Straight 45-segment piece in three chunks that bends the flat road into an arc of a tube
	/// whose bottom follows the road's midline, swaying side to side through two periods. The first
	/// and last quarters blend from flat road into the tube and back. Walls are open except on the
	/// end rows, and AITargetPercent swings with the sway.
	/// </summary>
	public TrackChunk GenerateLongWavyTube(int Difficulty, TrackChunk LastChunk) {
		TrackSegment firstTrackSegment = LastChunk.LastSegment;
		float lastSmooth = firstTrackSegment.AITargetPercent;
		
		TrackChunk ret = new TrackChunk();
		ret.Previous = LastChunk;
		LastChunk.Next = ret;
		bool colorWhite = true;
		if (firstTrackSegment._WallLeft._Type == Wall.WT_SOLID_RED || firstTrackSegment._WallLeft._Type == Wall.WT_BUMPER_BLUE)
			colorWhite = false;
		
		int segments = 45;
		Vector3 intersection = firstTrackSegment.GetBeziSurface(new Vector2(0f, 1f));
		Vector3 intersectionForward = firstTrackSegment.GetBeziSurface(new Vector2(1f, 1f)) - intersection;
		intersectionForward = intersectionForward.normalized;
		Vector3 forward = firstTrackSegment.GetForward();
		float height = 17.188734f;
		// Tube axis, set height above the midpoint of the previous 45-wide segment's end. The
		// point height straight below the axis is that midpoint.
		Vector3 center = intersection + intersectionForward * TrackSegmentLength * 10f/2f + new Vector3(0f, height, 0f);
		for (int i = 0; i < segments; i++) {
			if (i == 15 || i == 30) {
				MainScript.AddChunk(ret);
				TrackChunk chunkTwo = new TrackChunk();
				chunkTwo.Previous = ret;
				ret.Next = chunkTwo;
				ret = chunkTwo;
			}

			float currentPos = (float) i / (float) segments;
			float nextPos = (float)(i + 1) / (float) segments;

			// sin(4πp) runs two full periods over the piece. It drives a roll of up to ±9 degrees,
			// a sideways shift of up to ±7 units, and the AI target swing.
			float currentVal = Mathf.Sin(currentPos * 4f * Mathf.PI);
			float nextVal = Mathf.Sin(nextPos * 4f * Mathf.PI);

			// Tube blend: ramps through Tween.sigmoid over the first and last quarter and is 1 in
			// between. At 0 the vertex keeps the flat road position, and at 1 it takes the full
			// tube shape.
			float currentMul = 1f;
			float nextMul = 1f;
			if (currentPos <= 0.25f) {
				currentMul *= Tween.sigmoid(currentPos / 0.25f);
			}
			if (currentPos >= 0.75f) {
				currentMul *= Tween.sigmoid((1f - currentPos) / 0.25f);
			}
			if (nextPos <= 0.25f) {
				nextMul *= Tween.sigmoid(nextPos / 0.25f);
			}
			if (nextPos >= 0.75f) {
				nextMul *= Tween.sigmoid((1f - nextPos) / 0.25f);
			}

			Vector3 currentPoint = center + forward * currentPos * (float)segments * TrackSegmentLength;
			Vector3 nextPoint = center + forward * nextPos * (float)segments * TrackSegmentLength;
			Vector3 currentFlatPoint = intersection + forward * currentPos * (float)segments * TrackSegmentLength;
			Vector3 nextFlatPoint = intersection + forward * nextPos * (float)segments * TrackSegmentLength;

			TrackSegment track = new TrackSegment();
			track.order = i + 1 + firstTrackSegment.order;
			track.NoOffset = (Difficulty == 2);
			// Target = 0.5 - sin/4, scaled by both blend factors. It stays at 0.5 where both
			// factors are 0 and reaches 0.25 or 0.75 where both are 1 and the sine is ±1.
			lastSmooth = track.AITargetPercent = 0.5f - currentVal * 1f/4f * nextMul * currentMul;
			track.Type = TrackSegment.TS_LONG_WAVY_TUBE;
			track.SegmentStart = (i == 0);
			track.SegmentEnd = (i + 1 == segments);
			track.Difficulty = Difficulty;

			for	(int j = 0; j <= TrackDefaultLanes; j++) {
				float offset = (float) j / 10f;

				TrackSegment.SegmentVertexInfo segmentInfo = new TrackSegment.SegmentVertexInfo();

				// Above Difficulty 0 the arc narrows along the piece. The factor falls linearly
				// from 1 at the start to 0.5 at the end, shrinking the lane spread from 90 to 45
				// degrees of arc.
				float currentHeight = 1f;
				float nextHeight = 1f;
				if (Difficulty > 0) {
					currentHeight = (1f - currentPos) * 0.5f + 0.5f;
					nextHeight = (1f - nextPos) * 0.5f + 0.5f;
				}
				// Each vertex takes the point height below the axis and rotates it about forward
				// by the sway angle plus a lane angle from -45 to +45 degrees, with vertex 5 at 0.
				// It then shifts across by 7 sin(4πp). At p = 0, with no sway, vertex 0 sits 45
				// degrees around from the bottom.
				Vector3 p1 = Quaternion.AngleAxis(currentVal * 9f + (offset * 90f - 45f) * currentHeight, forward) * (new Vector3(0, -height, 0)) + currentPoint + (intersectionForward * (Mathf.Sin(currentPos * 4f *Mathf.PI) * 7f));
				Vector3 p2 = Quaternion.AngleAxis(nextVal * 9f + (offset * 90f - 45f) * nextHeight, forward) * (new Vector3(0, -height, 0)) + nextPoint + (intersectionForward * (Mathf.Sin(nextPos * 4f *Mathf.PI) * 7f));

				// Blending from the flat lane position makes rows with a blend of 0 match plain
				// straight road, so the piece joins its neighbors flat.
				p1 = Vector3.Lerp(currentFlatPoint + intersectionForward * offset * TrackSegmentLength * 10f, p1, currentMul);
				p2 = Vector3.Lerp(nextFlatPoint + intersectionForward * offset * TrackSegmentLength * 10f, p2, nextMul);

				segmentInfo._PositionStart = p1;
				segmentInfo._PositionEnd = p2;
				segmentInfo._NormalEnd = segmentInfo._NormalStart = Vector3.up;
				// Vertices 0 and 9 get open-edge surfaces on interior rows, where the walls are
				// open, while the end rows keep asphalt.
				if (j == 0 || j == 9) {
					if (i != 0 && i != segments - 1) {
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_OPEN_EDGE;
					} else
						segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				} else if (Difficulty == 2 && i % TrackDefaultLanes == 7 && j == 5) {
					// Difficulty 2 adds a single boost vertex at lane 5 on rows 7, 17, 27 and 37.
					segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_BOOST;
				}
				else
					segmentInfo._Type = TrackSegment.SegmentVertexInfo.TS_ASFAULT;
				track.AddSegment(segmentInfo);
			}
			
			// Only the first and last rows get solid colored walls, and below they also get caps
			// at both ends of both walls. Interior rows use the open wall types.
			if (i == 0 || i == segments - 1) {
				if (colorWhite) {
					track._WallRight._Type = track._WallLeft._Type = Wall.WT_SOLID_RED;
				} else {
					track._WallRight._Type = track._WallLeft._Type = Wall.WT_SOLID_WHITE;
				}
			} else {
				track._WallRight._Type = Wall.WT_OPEN_RIGHT;
				track._WallLeft._Type = Wall.WT_OPEN_LEFT;
			}
			colorWhite = !colorWhite;
			
			if (i == 0 || i == segments - 1) {
				track._WallLeft.StartCap = track._WallLeft.EndCap = true;
				track._WallRight.EndCap = track._WallRight.StartCap = true;
			}
			
			ret.AddTrackSegment(track);
		}

		MainScript.AddChunk(ret);
		
		return ret;
	}
}
