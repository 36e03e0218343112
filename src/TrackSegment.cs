/*
 * Models one piece of a driving track as a sequence of rows, each row a line from a start position
 * to an end position, with each pair of neighbouring rows forming a strip of road surface. Rows
 * are appended or prepended one at a time; once there are two, the outer corners and four edge
 * perpendiculars are recomputed so Contains can classify points against the piece's outline.
 * StitchNormals, run on a piece and the piece after it, writes normal and right vectors into the
 * touching row ends, and CalculateSegmentForY later bends each inner row into a cubic Bezier from
 * those vectors. Position queries first run GetUV to turn a world point into a fraction across
 * rows (x) and along a row (y), then GetBeziSurface, GetNormalFromUV or GetTrackTypeFromUV read
 * the surface at that fraction. Wall endpoints come from the first and last rows.
 */
using UnityEngine;

/// <summary>
/// Being a struct, a copy shares the _Segments array with the original, so row edits made through
/// an index reach both, while AddSegment and AddStartSegment swap in a new array that only the copy
/// sees.
/// </summary>
public struct TrackSegment : System.IComparable<TrackSegment>{

	#region Constants
    /// <summary>
    /// Piece type numbers, 0 to 21 across the TS_ and TS2_ sets.
    /// </summary>
    public const int TS_START = 0;
    public const int TS_LONG_WAVY_TUBE = 1;
    public const int TS_LONG_HILLS = 2;
    public const int TS_MID_SAND_JUMP = 3;
    public const int TS_MID_THREE_HILLS = 4;
    public const int TS_SHORT_THIN = 5;
    public const int TS_SHORT_SAND_BOOST = 6;
    public const int TS_SHORT_SAND_EDGE = 7;
    public const int TS_90 = 8;
    public const int TS_90_SAND = 9;
    public const int TS_180   = 10;
    public const int TS_180_BOOST = 11;
    public const int TS_MID_BLOCKS = 12;
    public const int TS2_START = 13;
    public const int TS2_STRAIGHT = 14;
    public const int TS2_R1 = 15;
    public const int TS2_R2 = 16;
    public const int TS2_L1 = 17;
    public const int TS2_L2 = 18;
    public const int TS2_90_1 = 19;
    public const int TS2_90_2 = 20;
    public const int TS2_90_3 = 21;


    /// <summary>
    /// Return values of Contains; when a point lies past two outline edges, the test that runs
    /// first decides which of these it gets.
    /// </summary>
    public const int TSC_LEFT = 0;
    public const int TSC_RIGHT = 1;
    public const int TSC_END = 2;
    public const int TSC_START = 3;
    public const int TSC_ERROR = 4;
    public const int TSC_INSIDE = 5;
    #endregion

    /// <summary>
    /// Distance along a row's start and end tangents at which CalculateSegmentForY places its two
    /// Bezier control points.
    /// </summary>
    public const float BeziFactor = 1.5f;

	#region SegmentVertexInformationStructure
	/// <summary>
	/// One row of the piece: a start and end position plus the normal and right vectors at each
	/// end, which StitchNormals fills in and CalculateSegmentForY reads to shape the row.
	/// </summary>
	public struct SegmentVertexInfo{
		/// <summary>
		/// Row surface types; they share the value range 0 to 12 with the piece type constants
		/// above, which CanRespawn compares against directly.
		/// </summary>
		public const int TS_NULL = 0;
		public const int TS_CHECKER = 1;
		public const int TS_ASFAULT = 2;
		public const int TS_BOOST = 3;
		public const int TS_SAND = 4;
		public const int TS_SAND_RIGHT = 5;
		public const int TS_SAND_LEFT = 6;
		public const int TS_SAND_SLOPE_RIGHT = 7;
		public const int TS_SAND_SLOPE_LEFT = 8;
		public const int TS_OPEN_EDGE = 9;
		public const int TS_HOLE = 10;
		public const int TS_HOLE_START = 11;
		public const int TS_HOLE_END = 12;
		
		
		public Vector3 _PositionStart;
		public Vector3 _NormalStart;
		public Vector3 _RightStart;
		public Vector3 _PositionEnd;
		public Vector3 _NormalEnd;
		public Vector3 _RightEnd;
		#region Properties
		public bool _Crease;
		public int _Type ;
		public bool _FlipTextureY ;
		
		
		
		/// <summary>
		/// Maps a row type to a texture slot: asphalt 1 through sand-left 6 in order, then slope
		/// left 7 and slope right 8, the hole kinds to -1, -2 and -3, and TS_NULL, TS_CHECKER or
		/// any other value to 0.
		/// </summary>
		public int GetTextureIndex(){
			if(_Type == TS_ASFAULT){
				return 1;
			}
			else if(_Type == TS_BOOST){
				return 2;
			}
			else if(_Type == TS_OPEN_EDGE){
				return 3;
			}
			else if(_Type == TS_SAND) {
				return 4;
			}
			else if(_Type == TS_SAND_RIGHT) {
				return 5;
			}
			else if(_Type == TS_SAND_LEFT) {
				return 6;
			}
			else if(_Type == TS_SAND_SLOPE_RIGHT){
				return 8;
			}
			else if(_Type == TS_SAND_SLOPE_LEFT){
				return 7;
			}
			else if(_Type == TS_HOLE){
				return -1;
			}
			else if(_Type == TS_HOLE_START){
				return -2;
			}
			else if(_Type == TS_HOLE_END){
				return -3;
			}
			
			
			return 0;
		}
		#endregion
		
		
		/// <summary>
		/// True for flat sand, its left and right variants and both slopes; open edge and hole
		/// types count as not sand.
		/// </summary>
		public static bool IsSand(int type){
			if(type == SegmentVertexInfo.TS_SAND || 
			   type == SegmentVertexInfo.TS_SAND_LEFT || 
			   type == SegmentVertexInfo.TS_SAND_RIGHT || 
			   type == SegmentVertexInfo.TS_SAND_LEFT || 
			   type == SegmentVertexInfo.TS_SAND_SLOPE_LEFT || 
			   type == SegmentVertexInfo.TS_SAND_SLOPE_RIGHT){
				return true;
			}
			return false;
		}
	}

	#endregion

	public int Difficulty;

    /// <summary>
    /// Is this segment at start or end of a segment? Used for road stitching
    /// </summary>
	public bool SegmentStart;
    public bool SegmentEnd;

    /// <summary>
    /// What type of segment is this? Type is one of the constants
    /// </summary>
	public int Type;

    /// <summary>
    /// The x,y positions of the road in the overall grid
    /// </summary>
	public int ChunkX;
	public int ChunkY;

    /// <summary>
    /// Should we avoid normal stitching with the next segment on the end?
    /// </summary>
	public bool _NoSmoothEnd;

	/// <summary>
	/// Sort key used by CompareTo; StitchNormals carries it forward onto the next piece.
	/// </summary>
	public int order ;

	#region Walls
	public Wall _WallLeft;
	public Wall _WallRight;
	#endregion
    #region private variables
    /// <summary>
    /// Outline corners named by row (0 first, 1 last) and side (0 start, 1 end), and the
    /// perpendiculars of the four edges between them, all set by ResetInformation.
    /// </summary>
    private Vector2 _StartLeft00, _EndLeft01;
    private Vector2 _StartRight10, _EndRight11;
    private Vector2 _nStart, _nRight, _nEnd, _nLeft;
    #endregion
    
    /// <summary>
    /// Rows ordered from the left wall side at index 0 to the right wall side at the last index.
    /// </summary>
    private SegmentVertexInfo[] _Segments;
    /// <summary>
    /// Fraction across the rows at which GetAITargetPoint aims, before any offset is added.
    /// </summary>
    public float AITargetPercent;
    public bool NoOffset;

    private static Vector3[] Points = new Vector3[100];

    // Get the minimum x,y position along the track
    public Vector2 Min {
        // Only the four outline corners are compared, so an inner row reaching further out is not
        // counted; with no rows added the array access throws.
        get {
            int last = _Segments.Length - 1;
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
            if (min.x > _Segments[0]._PositionStart.ToVector2().x)
                min.x = _Segments[0]._PositionStart.ToVector2().x;
            if (min.y > _Segments[0]._PositionStart.ToVector2().y)
                min.y = _Segments[0]._PositionStart.ToVector2().y;

            if (min.x > _Segments[last]._PositionStart.ToVector2().x)
                min.x = _Segments[last]._PositionStart.ToVector2().x;
            if (min.y > _Segments[last]._PositionStart.ToVector2().y)
                min.y = _Segments[last]._PositionStart.ToVector2().y;

            if (min.x > _Segments[0]._PositionEnd.ToVector2().x)
                min.x = _Segments[0]._PositionEnd.ToVector2().x;
            if (min.y > _Segments[0]._PositionEnd.ToVector2().y)
                min.y = _Segments[0]._PositionEnd.ToVector2().y;

            if (min.x > _Segments[last]._PositionEnd.ToVector2().x)
                min.x = _Segments[last]._PositionEnd.ToVector2().x;
            if (min.y > _Segments[last]._PositionEnd.ToVector2().y)
                min.y = _Segments[last]._PositionEnd.ToVector2().y;
            return min;
        }
    }

    // Get the maximum x,y position along the track
    public Vector2 Max {
        // Mirror of Min: starts at float.MinValue and keeps the larger coordinate of the four
        // corners.
        get {
            int last = _Segments.Length - 1;
            Vector2 max = new Vector2(float.MinValue, float.MinValue);
            if (max.x < _Segments[0]._PositionStart.ToVector2().x)
                max.x = _Segments[0]._PositionStart.ToVector2().x;
            if (max.y < _Segments[0]._PositionStart.ToVector2().y)
                max.y = _Segments[0]._PositionStart.ToVector2().y;

            if (max.x < _Segments[last]._PositionStart.ToVector2().x)
                max.x = _Segments[last]._PositionStart.ToVector2().x;
            if (max.y < _Segments[last]._PositionStart.ToVector2().y)
                max.y = _Segments[last]._PositionStart.ToVector2().y;

            if (max.x < _Segments[0]._PositionEnd.ToVector2().x)
                max.x = _Segments[0]._PositionEnd.ToVector2().x;
            if (max.y < _Segments[0]._PositionEnd.ToVector2().y)
                max.y = _Segments[0]._PositionEnd.ToVector2().y;

            if (max.x < _Segments[last]._PositionEnd.ToVector2().x)
                max.x = _Segments[last]._PositionEnd.ToVector2().x;
            if (max.y < _Segments[last]._PositionEnd.ToVector2().y)
                max.y = _Segments[last]._PositionEnd.ToVector2().y;
            return max;
        }
    }

    /// <summary>
    /// Both caps return a constant false, so every branch that tests LeftCap or RightCap is skipped
    /// as the code stands.
    /// </summary>
    public bool LeftCap { 
        get{
            return false;
        }
    }

    public bool RightCap {
        get{
            return false;
        }
    }

    /// <summary>
    /// The left wall runs along row 0 from start to end and the right wall along the last row from
    /// end to start, so the two walls point opposite ways; heights take each position's y.
    /// </summary>
    public void GenerateAndAddWalls() {
        _WallLeft.Begin = _Segments[0]._PositionStart.ToVector2();
        _WallLeft.End = _Segments[0]._PositionEnd.ToVector2();
        _WallLeft.BeginHeight = _Segments[0]._PositionStart.y;
        _WallLeft.EndHeight = _Segments[0]._PositionEnd.y;

        // The cap row is prepended after the left wall is set, so the wall keeps the old edge row.
        if (LeftCap) {
            var seg = _Segments[0];
            // A cap adds an extra row one open rail radius (0.5 units) outward, beside the edge row.
            seg._PositionStart += (_StartLeft00 - _StartRight10).ToVector3().normalized * Walls.openWallMod * Walls.wallSize;
            seg._PositionEnd += (_EndLeft01 - _EndRight11).ToVector3().normalized * Walls.openWallMod * Walls.wallSize;
            AddStartSegment(seg);
        }


        // size is read after any left cap insert, so it still points at the right edge row.
        int size = _Segments.Length - 1;
        _WallRight.Begin = _Segments[size]._PositionEnd.ToVector2();
        _WallRight.End = _Segments[size]._PositionStart.ToVector2();
        _WallRight.BeginHeight = _Segments[size]._PositionEnd.y;
        _WallRight.EndHeight = _Segments[size]._PositionStart.y;


        if (RightCap) {
            var seg = _Segments[size];
            seg._PositionStart -= (_StartLeft00 - _StartRight10).ToVector3().normalized * Walls.openWallMod * Walls.wallSize;
            seg._PositionEnd -= (_EndLeft01 - _EndRight11).ToVector3().normalized * Walls.openWallMod * Walls.wallSize;
            AddSegment(seg);
        }
	}
	
	/// <summary>
	/// Returns 0 when there are no rows or the index is at or past the end.
	/// </summary>
	public int GetTextureIndex(int index){
		if(_Segments == null || _Segments.Length <= index){
			return 0;
		}
		return _Segments[index].GetTextureIndex();
	}
	
	/// <summary>
	/// Same guard as GetTextureIndex, returning false instead.
	/// </summary>
	public bool GetFlipYTexture(int index){
		if(_Segments == null || _Segments.Length <= index){
			return false;
		}
		return _Segments[index]._FlipTextureY;
	}

    public int CompareTo(TrackSegment other) {
        return order.CompareTo(other.order);
    }

    #region Segment Management
    public int NumSegments { 
        get {
            if(_Segments == null){
                return 0;
            }
            return _Segments.Length;
        } 
    }
    /// <summary>
    /// Adds an additional segment to track
    /// </summary>
    /// <param name="segment">Segment.</param>
    public void AddSegment(SegmentVertexInfo segment) { 
        // Grows the array by one and copies every row, so building a piece of n rows this way
        // costs on the order of n squared copies in total.
        if (_Segments == null){
            _Segments = new SegmentVertexInfo[1];
            _Segments[0] = segment;
        }else{
            var newSegs = new SegmentVertexInfo[_Segments.Length + 1];
            for (int i = 0; i < _Segments.Length; i++)
                newSegs[i] = _Segments[i];
            newSegs[_Segments.Length] = segment;
            _Segments = newSegs;
        }
        // Outline data is only refreshed from two rows on; a single row leaves the corner fields
        // untouched.
        if(_Segments != null && _Segments.Length > 1){
            ResetInformation();
        }
    }

    /// <summary>
    /// Same as AddSegment but inserts the row at index 0, shifting every existing row up by one.
    /// </summary>
    public void AddStartSegment(SegmentVertexInfo segment) {
        if (_Segments == null) {
            _Segments = new SegmentVertexInfo[1];
            _Segments[0] = segment;
        } else {
            var newSegs = new SegmentVertexInfo[_Segments.Length + 1];
            for (int i = 0; i < _Segments.Length; i++)
                newSegs[i + 1] = _Segments[i];
            newSegs[0] = segment;
            _Segments = newSegs;
        }
        if (_Segments != null && _Segments.Length > 1) {
            ResetInformation();
        }
    }

    /// <summary>
    /// Walks the outline as a loop: start edge from first to last row, right edge from start to
    /// end, end edge back from last to first row, left edge from end to start. Taking Flip90 of
    /// each edge in that loop order puts all four perpendiculars on the same side of the outline,
    /// and Contains reads a positive dot product with them as outside.
    /// </summary>
    private void ResetInformation(){
        var finalIndex = _Segments.Length - 1;
        _StartLeft00 = _Segments[0]._PositionStart.ToVector2();
        _StartRight10 = _Segments[finalIndex]._PositionStart.ToVector2();
        _EndRight11 = _Segments[finalIndex]._PositionEnd.ToVector2();
        _EndLeft01 = _Segments[0]._PositionEnd.ToVector2();
        _nStart = BRIVETOMath.Flip90(_StartRight10 - _StartLeft00).normalized;
        _nRight = BRIVETOMath.Flip90(_EndRight11 - _StartRight10).normalized;
        _nEnd = BRIVETOMath.Flip90(_EndLeft01 - _EndRight11).normalized;
        _nLeft = BRIVETOMath.Flip90(_StartLeft00 - _EndLeft01).normalized;
    }
    #endregion


    /// <summary>
    /// Determines whether the track segment contains the position
    /// </summary>
    /// <returns>0 left, 1 right, 2 end, 3 start, 4 error, 5 inside</returns>
    /// <param name="t">point to check</param>
    public int Contains(Vector3 t) {
       
        // No rows gives TSC_ERROR.
        if (_Segments == null || _Segments.Length < 1) {
            return TSC_ERROR;
        }
        Vector2 pos = t.ToVector2();
        // Tests run start, end, right, left; a point past both the start edge and the right edge
        // reports TSC_START.
        if (Vector2.Dot(pos - _StartLeft00, _nStart) > 0)
            return TSC_START;
        if (Vector2.Dot(pos - _EndRight11, _nEnd) > 0)
            return TSC_END;
        if (Vector2.Dot(pos - _StartRight10, _nRight) > 0)
            return TSC_RIGHT;
        if (Vector2.Dot(pos - _EndLeft01, _nLeft) > 0)
            return TSC_LEFT;
        return TSC_INSIDE;
    }

    /// <summary>
    /// Overload that discards the row-pair index.
    /// </summary>
    public Vector2 GetUV(Vector3 position){
        int containingIndex;
        return GetUV(position, out containingIndex);
    }
  
    /// <summary>
    /// Returns x as a fraction across all rows and y as a fraction along the row pair, and outputs
    /// the index of the lower row of the pair used.
    /// </summary>
    public Vector2 GetUV(Vector3 position, out int ContainingIndex){

        // Fewer than two rows have no strip to map into, so the result is (0,0) with index 0.
        if (_Segments == null || _Segments.Length < 2) {
            ContainingIndex = 0;
            return Vector2.zero;
        }
        var start = position.ToVector2();
        ContainingIndex = 0;
        Vector2 b, c, d, e;

        // The loop steps to the next row pair while the point lies outside either row line. The
        // count cap stops it at the last row pair when the point lies off the piece.
        int timesOut = 0;
        bool outside;
        do {
            // b and e are the start and end of the lower row of the pair, d and c those of the
            // next row.
            b = _Segments[ContainingIndex]._PositionStart.ToVector2();
            e = _Segments[ContainingIndex]._PositionEnd.ToVector2();
            d = _Segments[ContainingIndex + 1]._PositionStart.ToVector2();
            c = _Segments[ContainingIndex + 1]._PositionEnd.ToVector2();

            ContainingIndex++;
            timesOut++;
            // b - e and c - d run in opposite directions, so their perpendiculars face opposite
            // ways and each test catches the point on the far side of one row's line.
            outside = Vector2.Dot(BRIVETOMath.Flip90(b - e), start - b) > 0 || Vector2.Dot(BRIVETOMath.Flip90(c - d), start - d) > 0;
        } while (timesOut < _Segments.Length - 1 && outside);
        // Ending the loop still outside leaves the last examined pair, lower index Length - 2, in
        // use.
        if (outside)
            Debug.LogError("GetUV saftey");
        // Undoes the increment from the final pass so the index names the pair the corners came
        // from.
        ContainingIndex--;

        Vector2 ret = Vector2.zero;
        // The strip is split along the diagonal b to c. Barycentric weights from sub-triangle
        // areas map b to (0,0), d to (1,0) and c to (1,1) in this half, and e to (0,1) in the
        // other, so local x runs from the lower row to the next and y from start to end.
        if (BRIVETOMath.TriangleContains(b, c, d, start)) {
            float totalArea = BRIVETOMath.TriangleArea(b, d, c);

            Vector2 A = new Vector2(0, 0);
            Vector2 B = new Vector2(1, 0);
            Vector2 C = new Vector2(1, 1);
            ret = C * BRIVETOMath.TriangleArea(b, d, start) / totalArea +
            A * BRIVETOMath.TriangleArea(d, c, start) / totalArea +
            B * BRIVETOMath.TriangleArea(c, b, start) / totalArea;
        } else {
            float totalArea = BRIVETOMath.TriangleArea(b, c, e);
            Vector2 A = new Vector2(0, 0);
            Vector2 C = new Vector2(0, 1);
            Vector2 B = new Vector2(1, 1);
            ret = C * BRIVETOMath.TriangleArea(b, c, start) / totalArea +
                A * BRIVETOMath.TriangleArea(c, e, start) / totalArea +
                B * BRIVETOMath.TriangleArea(e, b, start) / totalArea;
        }

        // Local x is scaled into the pair's slice of the piece: with 5 rows step is 0.25, and pair
        // 2 with local x 0.4 gives 0.4 * 0.25 + 2 * 0.25 = 0.6. Only x is clamped to 0..1.
        float step = 1.0f / (_Segments.Length - 1f);
        ret.x = ret.x * step + ContainingIndex * step;
        if (ret.x > 1)
            ret.x = 1;
        if (ret.x < 0)
            ret.x = 0;
        return ret;
    }

    /// <summary>
    /// Returns the end edge perpendicular from ResetInformation, lifted to 3D by ToVector3.
    /// </summary>
    public Vector3 GetForward() {
        return _nEnd.ToVector3();
    }

    /// <summary>
    /// Counterpart using the start edge perpendicular.
    /// </summary>
    public Vector3 GetBackward() {
        return _nStart.ToVector3();
    }

    /// <summary>
    /// Position across the width of one segment row, bent along its start and end normals
    /// </summary>
    public Vector3 CalculateSegmentForY(int i, float y){
        // y at or beyond either end snaps to that end position.
        if (y <= 0) {
            return _Segments[i]._PositionStart;
        }
        if (y >= 1) {
            return _Segments[i]._PositionEnd;
        }
        // The first and last rows, and any row beside a cap, stay straight lines.
        if ((LeftCap && i == 1) || (RightCap && i == _Segments.Length - 2) || i == 0 || i == _Segments.Length - 1) {
            return Vector3.Lerp(_Segments[i]._PositionStart, _Segments[i]._PositionEnd, y);
        }
        float factor = BeziFactor;
        Vector3 rightStart = _Segments[i]._RightStart;
        Vector3 rightEnd = _Segments[i]._RightEnd;
        // Controls sit BeziFactor (1.5) along Cross(right, normal), forward from the start and
        // backward from the end, so the curve leaves and meets its ends along the frames
        // StitchNormals wrote. If those vectors are still zero, Unity's normalized returns zero
        // and both controls coincide with the row's ends.
        Vector3 controlStart = _Segments[i]._PositionStart + Vector3.Cross(rightStart, _Segments[i]._NormalStart).normalized * factor;
        Vector3 controlEnd = _Segments[i]._PositionEnd - Vector3.Cross(rightEnd, _Segments[i]._NormalEnd).normalized * factor;
        return BRIVETOMath.CubicBezi3(y, _Segments[i]._PositionStart, controlStart, controlEnd, _Segments[i]._PositionEnd);
    }

    /// <summary>
    /// Beziers along the x value and then linearly interpolates across the width of the track
    /// </summary>
    /// <returns>The bezie surface.</returns>
    public Vector3 GetBeziSurface(Vector2 UV){

		// Fewer than two rows give the origin.
		if (_Segments == null || _Segments.Length < 2) {
			return Vector3.zero;
		}
        // x at or beyond either edge becomes a straight lerp along the first or last row.
        if (UV.x <= 0) {
            return Vector3.Lerp(_Segments[0]._PositionStart, _Segments[0]._PositionEnd, UV.y);
        } else if (UV.x >= 1) {
            int lastIndex = _Segments.Length-1;
            return Vector3.Lerp(_Segments[lastIndex]._PositionStart, _Segments[lastIndex]._PositionEnd, UV.y);
        }

        if (UV.x < 0)
            UV.x = 0;

		// Picks the strip and local x: with 5 rows and x 0.6, 4 * 0.6 = 2.4, so strip 2 with local
		// x 0.4.
		int firstIndex = (int)Mathf.Floor((float)(_Segments.Length-1) * UV.x) ;
        if (firstIndex >= _Segments.Length - 1) {
            firstIndex = _Segments.Length - 2;
        }
		float localU = ((float)(_Segments.Length-1)) * UV.x - (float)firstIndex;

		// Catmull-Rom needs a row on each side of the strip; at the outer strips the missing
		// neighbour is replaced by the edge row itself.
		int index00 = firstIndex - 1;
		int index01 = firstIndex ;
		int index10 = firstIndex + 1;
		int index11 = firstIndex + 2 ;

		if (index11 >= _Segments.Length) {
			index11 = _Segments.Length -1;
		}

		if (index00 < 0) {
			index00 = 0;
		}

		// Each of the four rows is first bent to the same y, then the spline blends across them at
		// local x.
		Vector3 B00 = CalculateSegmentForY(index00, UV.y);
		Vector3 B01 = CalculateSegmentForY(index01, UV.y);
		Vector3 B10 = CalculateSegmentForY(index10, UV.y);
		Vector3 B11 = CalculateSegmentForY(index11, UV.y);

        var targ = BRIVETOMath.CatmullRomSpline(localU, B00, B01, B10, B11);
        if (_Segments.Length > 0) {
            // Cap branches replace the spline with a straight blend and lower y on a circle of
            // radius 0.5: on a left cap local x 0 becomes -1 and drops y by 0.5 while local x 1
            // drops nothing; the right cap is the reverse.
            if (firstIndex == 0 && LeftCap) {
                targ = Vector3.Lerp(B01, B10, localU);
                localU = -(1 - localU);
                targ.y -= 0.5f * (1 - Mathf.Sqrt(1 - localU * localU));

            }else if(firstIndex == _Segments.Length - 2 && RightCap){
                targ = Vector3.Lerp(B01, B10, localU);
                targ.y -= 0.5f * (1 - Mathf.Sqrt(1 - localU * localU));
            }
        } 
        return targ;
	}

    /// <summary>
    /// No bounds check; index must name an existing row.
    /// </summary>
    public Vector3 GetEndNormal(int index)  {
       return _Segments[index]._NormalEnd;
    }

    public Vector3 GetStartNormal(int index) {
        return _Segments[index]._NormalStart;
    }

	/// <summary>
	/// Fewer than two rows give straight up.
	/// </summary>
	public Vector3 GetNormalFromUV(Vector2 uv){
		if (_Segments == null || _Segments.Length < 2) {
			return Vector3.up;
		}

		// Same strip choice as GetBeziSurface but without an early return at the edges; the clamp
		// keeps x = 1 on the last strip: with 5 rows, floor(4) = 4 becomes 3 and local x is 1.
		int firstIndex = (int)Mathf.Floor((float)(_Segments.Length-1) * uv.x) ;
        if (firstIndex >= _Segments.Length - 1) {
            firstIndex = _Segments.Length - 2;
        }
		float localU = ((float)(_Segments.Length-1)) * uv.x - (float)firstIndex;
		
		// A and B are the start normals of the two rows, C and D their end normals; QuadSlerp
		// blends them with local x across rows and the unchanged y along them, and the result is
		// renormalized.
		Vector3 A = _Segments[firstIndex]._NormalStart;
		Vector3 B = _Segments[firstIndex + 1]._NormalStart;
		Vector3 C = _Segments[firstIndex]._NormalEnd;
		Vector3 D = _Segments[firstIndex + 1]._NormalEnd;

        // When a cap branch runs, local x is squeezed into 0.15..1 or 0..0.85 and the outer corner
        // normals come from wall right vectors.
        if (firstIndex == 0 && LeftCap) {
            localU *= 0.85f;
            localU += 0.15f;
            A = -_WallLeft.BeginRight;
			C = -_WallLeft.EndRight;
		}
        if (firstIndex == _Segments.Length - 2 && RightCap) {
            localU *= 0.85f;
            B = _WallLeft.BeginRight;
			D = _WallLeft.EndRight;
		}
		uv.x = localU;
		
		return BRIVETOMath.QuadSlerp(A,C, B,D,uv).normalized;
	}

	/// <summary>
	/// Fewer than two rows report asphalt.
	/// </summary>
	public int GetTrackTypeFromUV(Vector2 uv){
		if (_Segments == null || _Segments.Length < 2) {
			return SegmentVertexInfo.TS_ASFAULT;
		}
		
		int firstIndex = (int)Mathf.Floor((float)(_Segments.Length-1) * uv.x) ;
		if (firstIndex >= _Segments.Length - 1) {
			firstIndex = _Segments.Length - 2;
		}
		
		// Takes the type of the lower-index row of the strip and folds sand left and right into
		// plain sand; slopes and other types pass through unchanged.
		int id = _Segments[firstIndex]._Type;
		
		if(id == SegmentVertexInfo.TS_SAND_LEFT || 
		   id == SegmentVertexInfo.TS_SAND_RIGHT){
			id = SegmentVertexInfo.TS_SAND;
		}
        
		return id;
	}

	/// <summary>
	/// Runs GetUV then GetNormalFromUV; a point off the piece still maps to the last row pair GetUV
	/// tried.
	/// </summary>
	public Vector3 GetNormal(Vector3 position)  {
		if (_Segments == null || _Segments.Length < 2) {
			return Vector3.up;
		}
		Vector2 v2 = GetUV(position);
		return GetNormalFromUV(v2); 
	}

	/// <summary>
	/// Same chain through GetBeziSurface, keeping only y.
	/// </summary>
	public float GetHeight(Vector3 position){
        if (_Segments == null || _Segments.Length < 2) {
            return 0;
        }
		Vector2 v2 = GetUV(position);
		return GetBeziSurface(v2).y;
	}

    /// <summary>
    /// Writes the joint between this piece's row ends and next's row starts. ref keeps the changes
    /// to next's order and wall vectors; row edits land in next's shared array either way.
    /// </summary>
    public void StitchNormals(ref TrackSegment next) {

        // Order passes on only when this order is positive and next's is non-zero: order 3 makes
        // next 4, while a next of 0 stays 0.
        if(order>0 && next.order !=0){
            next.order = order +1;
        }

        // Hard joint: this end and next's start get separate normals, each built from its own
        // side's points, leaving a crease. This branch reads next's rows at every index of this
        // piece, so next needs at least as many rows, and this piece at least two.
        if (_NoSmoothEnd) { // Use the hard back
            var p1 = _Segments[0]._PositionEnd;
            var p2 = _Segments[0]._PositionStart;
            var p3 = _Segments[1]._PositionEnd;
            _Segments[0]._NormalEnd = -Vector3.Cross(p2 - p1, p3 - p1).normalized;
            var p4 = next._Segments[0]._PositionEnd;
            next._Segments[0]._NormalStart = Vector3.Cross(p4 - p1, p3 - p1).normalized;
            next._Segments[0]._RightEnd = _Segments[0]._RightStart = (p2 - p1).normalized;
            // For inner rows the end normal uses this row's start and the neighbouring rows' ends;
            // next's start normal uses next's row end in place of this row's start.
            for (int i = 1; i < _Segments.Length - 1; i++) {
                Vector3 p = _Segments[i]._PositionEnd;
                Vector3 q = _Segments[i + 1]._PositionEnd;
                Vector3 r = _Segments[i]._PositionStart;
                Vector3 s = _Segments[i - 1]._PositionEnd;
                Vector3 t = next._Segments[i]._PositionEnd;
                Vector3 normal = BRIVETOMath.NormalFrom3Neighbors(p, q, r, s);
                _Segments[i]._NormalEnd = normal;
                _Segments[i]._RightEnd = BRIVETOMath.RightFromNeighbors(normal, p, r, t);
                normal = BRIVETOMath.NormalFrom3Neighbors(p, s, t, q);
                next._Segments[i]._NormalStart = normal;
                next._Segments[i]._RightStart = BRIVETOMath.RightFromNeighbors(normal, p, r, t);
            }
            // The last row mirrors row 0, with the previous row as its neighbour.
            var last = _Segments.Length - 1;
            var up1 = _Segments[last]._PositionEnd;
            var up2 = _Segments[last]._PositionStart;
            var up3 = _Segments[last - 1]._PositionEnd;
            _Segments[last]._NormalEnd = -Vector3.Cross(up3 - up1, up2 - up1).normalized;
            var up4 = next._Segments[last]._PositionEnd;
            next._Segments[last]._NormalStart = Vector3.Cross(up3 - up1, up4 - up1).normalized;
            next._Segments[last]._RightEnd = _Segments[last]._RightStart = (up1 - up3).normalized;
            // The left wall gets a sideways vector from row 0's direction and end normal; next's
            // left wall takes its negation, while both right walls reuse it unchanged.
            _WallLeft.EndRight = -Vector3.Cross(_Segments[0]._PositionStart - _Segments[0]._PositionEnd, _Segments[0]._NormalEnd).normalized;
            next._WallLeft.BeginRight = -_WallLeft.EndRight;
            _WallRight.BeginRight = _WallLeft.EndRight;
            next._WallRight.EndRight = _WallRight.BeginRight;
        } else {

            // Smooth joint only when both pieces have rows, equal row counts, and next's row 0
            // starts within 0.01 of where this row 0 ends; otherwise nothing is written.
            if (next._Segments != null && _Segments != null && next._Segments.Length == _Segments.Length){
                if ((next._Segments[0]._PositionStart - _Segments[0]._PositionEnd).magnitude < 0.01f) {
                     
                    Vector3 P = _Segments[0]._PositionEnd;
                    Vector3 Q = _Segments[0]._PositionStart;
                    Vector3 R = _Segments[1]._PositionEnd;
                    Vector3 S = next._Segments[0]._PositionEnd;

                    // One normal and one right vector are written into both sides so the two
                    // surfaces meet without a crease; edge rows use three neighbours, inner rows
                    // four.
                    Vector3 normal = BRIVETOMath.NormalFrom3Neighbors(P, S,R,Q);
                    _Segments[0]._NormalEnd = normal;
                    next._Segments[0]._NormalStart = normal;

                    Vector3 right = BRIVETOMath.RightFromNeighbors(normal, P, Q, S);
                    _Segments[0]._RightEnd = right;
                    next._Segments[0]._RightStart = right;

                    for (int i = 1; i < _Segments.Length - 1; i++) {
                        Vector3 p = _Segments[i]._PositionEnd;
                        Vector3 q = _Segments[i]._PositionStart;
                        Vector3 r = _Segments[i + 1]._PositionEnd;
                        Vector3 s = next._Segments[i]._PositionEnd;
                        Vector3 t = _Segments[i - 1]._PositionEnd;
                        normal = BRIVETOMath.NormalFromNeighbors(p,t,s,r,q);
                        _Segments[i]._NormalEnd = normal;
                        next._Segments[i]._NormalStart = normal;
                        right = BRIVETOMath.RightFromNeighbors(normal, p, q, s);
                        _Segments[i]._RightEnd = right;
                        next._Segments[i]._RightStart = right;
                    }
                    int index = _Segments.Length - 1;
                    Vector3 A = _Segments[index]._PositionEnd;
                    Vector3 B = _Segments[index]._PositionStart;
                    Vector3 C = next._Segments[index]._PositionEnd;
                    Vector3 D = _Segments[index - 1]._PositionEnd;

                    normal = BRIVETOMath.NormalFrom3Neighbors(A, B, D, C);
                    _Segments[index]._NormalEnd = normal;
                    next._Segments[index]._NormalStart = normal;
                    right = BRIVETOMath.RightFromNeighbors(normal, A, B, C);
                    _Segments[index]._RightEnd = right;
                    next._Segments[index]._RightStart = right;


                    // Each wall vector is the sum of two half-weighted unit vectors from the two
                    // pieces' rows and is not renormalized, so its length is 1 when both agree and
                    // shorter as the joint bends.
                    _WallLeft.EndRight = Vector3.Cross(_Segments[0]._NormalEnd, (next._Segments[0]._PositionEnd - next._Segments[0]._PositionStart)).normalized*0.5f +
                        Vector3.Cross((_Segments[0]._PositionStart - _Segments[0]._PositionEnd), _Segments[0]._NormalEnd).normalized * 0.5f;
                    next._WallLeft.BeginRight = _WallLeft.EndRight;
                    _WallRight.BeginRight =  Vector3.Cross((_Segments[index]._PositionEnd - _Segments[index]._PositionStart), _Segments[index]._NormalEnd).normalized * 0.5f
                        + Vector3.Cross((next._Segments[index]._PositionEnd - next._Segments[index]._PositionStart), _Segments[index]._NormalEnd).normalized * 0.5f;
                    next._WallRight.EndRight = _WallRight.BeginRight;
                }
            }
        }
    }

    /// <summary>
    /// Surface point at the middle of the piece, x 0.5 and y 0.5.
    /// </summary>
    public Vector3 GetRespawnPoint() {
        return GetBeziSurface(new Vector2(0.5f, 0.5f));
    }

    public Vector3 GetAITargetPoint(float offset) {
        // Adds offset to AITargetPercent unless NoOffset is set; sums outside 0..1 land on the
        // first or last row through GetBeziSurface's edge cases.
        return GetBeziSurface(new Vector2(AITargetPercent + (NoOffset ? 0:offset), 0.5f));
    }
    public bool CanRespawn {
        get{
            // Checks only the middle row, index Length / 2 (2 for 4 or 5 rows). The row type is
            // compared with piece constants by value, so TS_180, TS_180_BOOST and TS_MID_BLOCKS
            // match 10, 11 and 12, the hole types, alongside the three flat sand types; sand
            // slopes still allow respawn.
            int type = _Segments[_Segments.Length / 2]._Type;
            if (type == TS_180 || type == TS_180_BOOST || type == TS_MID_BLOCKS || type == SegmentVertexInfo.TS_SAND || type == SegmentVertexInfo.TS_SAND_LEFT || type == SegmentVertexInfo.TS_SAND_RIGHT)
                return false;
            return true; 
        }
    }
}
