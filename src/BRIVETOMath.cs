/*
 * Static 2D and 3D helpers: Catmull-Rom and Bezier evaluation, array shuffling, surface normals
 * from neighbouring points, bilinear blends, conversions between Vector2 and the XZ plane,
 * periodic waves, angle wrapping, reflection, and line and polygon tests. BRIVETO2DHull's ear test
 * relies on TriangleContains. Only ShuffleArray changes its input, reordering the array in place
 * with Unity's global random state.
 */
using System;
using UnityEngine;

public static class BRIVETOMath
{

	/// <summary>
	/// Uniform Catmull-Rom: the curve runs from v1 at t = 0 to v2 at t = 1, and v0 and v3 only set
	/// the end tangents (v2 - v0)/2 and (v3 - v1)/2.
	/// </summary>
	public static Vector4 CatmullRomSpline (float t, Vector4 v0, Vector4 v1, Vector4 v2, Vector4 v3)
	{
		Vector4 c1 =            2f * v1;
		Vector4 c2 =       -v0       + v2;
		Vector4 c3 = 2f * v0 - 5f * v1 + 4f * v2 - v3;
		Vector4 c4 =      -v0 + 3f * v1 - 3f * v2 + v3;

		float tSquared = t * t;
		float tCubed   = tSquared * t;

		return 0.5f * (c1 + c2 * t + c3 * tSquared + c4 * tCubed);
	}

	public static Vector3 CatmullRomSpline (float t, Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
	{
		Vector3 c1 =            2f * v1;
		Vector3 c2 =       -v0       + v2;
		Vector3 c3 = 2f * v0 - 5f * v1 + 4f * v2 - v3;
		Vector3 c4 =      -v0 + 3f * v1 - 3f * v2 + v3;

		float tSquared = t * t;
		float tCubed   = tSquared * t;

		return 0.5f * (c1 + c2 * t + c3 * tSquared + c4 * tCubed);
	}

	/// <summary>
	/// Fisher-Yates: Random.Range with int bounds excludes the upper bound, so i + 1 lets an
	/// element stay put. Arrays of length 0 or 1 are left unchanged.
	/// </summary>
	public static void ShuffleArray (ref int[] array)
	{
		for (int i = array.Length - 1; i > 0; --i)
		{
			int swap_index = UnityEngine.Random.Range (0, i + 1);
			int save = array [i];
			array [i] = array [swap_index];
			array [swap_index] = save;
		}
	}

	public static Vector2 CubicBezi (float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
	{
		float t1 = 1.0f - t;
		float tt = t * t;
		float ttt = tt * t;
		float t1Squared = t1 * t1;
		float t1Cubed = t1Squared * t1;
		return t1Cubed * p0 + 3.0f * t1Squared * t * p1 + 3.0f * t1 * tt * p2 + ttt * p3;
	}

	public static Vector3 CubicBezi3 (float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		float t1 = 1.0f - t;
		float tt = t * t;
		float ttt = tt * t;
		float t1Squared = t1 * t1;
		float t1Cubed = t1Squared * t1;
		return t1Cubed * p0 + 3f * t1Squared * t * p1 + 3.0f * t1 * tt * p2 + ttt * p3;
	}

	/// <summary>
	/// Averages the unit normals of the two fan triangles v0-v1 and v1-v2 around center, so the
	/// order of the neighbours sets the side. Parallel vectors add zero, and opposite normals
	/// cancel to a zero result.
	/// </summary>
	public static Vector3 NormalFrom3Neighbors(Vector3 center, Vector3 v0, Vector3 v1, Vector3 v2)
	{
		Vector3 normal = Vector3.zero;

		// Get relative vectors				
		v0 -= center;
		v1 -= center;
		v2 -= center;

		// Do cross products of adjacent relativeVectors
		normal += Vector3.Cross(v0,v1).normalized;
		normal += Vector3.Cross(v1,v2).normalized;

		normal /= 2;
		
		return normal.normalized;
	}

	/// <summary>
	/// Neighbours must go around center in order so the four cross products point the same way.
	/// </summary>
	public static Vector3 NormalFromNeighbors (Vector3 center, Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
	{
		Vector3 normal = Vector3.zero;

		// Get relative vectors				
		v0 -= center;
		v1 -= center;
		v2 -= center;
		v3 -= center;

		// Do cross products of adjacent relativeVectors
		normal += Vector3.Cross(v0,v1).normalized;
		normal += Vector3.Cross(v1,v2).normalized;
		normal += Vector3.Cross(v2,v3).normalized;
		normal += Vector3.Cross(v3,v0).normalized;

		normal /= 4;
		
		return normal.normalized;
	}

	/// <summary>
	/// Example: with normal (0,1,0), v0 behind at (0,0,-1) and v1 ahead at (0,0,1), both terms are
	/// (1,0,0).
	/// </summary>
	public static Vector3 RightFromNeighbors (Vector3 normal, Vector3 center, Vector3 v0, Vector3 v1)
	{
		Vector3 right = Vector3.zero;

		v0 -= center;
		v1 -= center;
		right += Vector3.Cross(v0,normal).normalized;
		right += Vector3.Cross(normal,v1).normalized;
		right /= 2;

		return right.normalized;
	}

	/// <summary>
	/// uv.y first blends v00→v01 and v10→v11, then uv.x blends those two; uv (0,1) returns v01 and
	/// uv (1,0) returns v10.
	/// </summary>
	public static Vector3 QuadLerp (Vector3 v00, Vector3 v01, Vector3 v10, Vector3 v11, Vector2 uv)
	{
		Vector3 p0 = v01 * uv.y + v00 * (1 - uv.y);
		Vector3 p1 = v11 * uv.y + v10 * (1 - uv.y);
		return p1 * uv.x + p0 * (1 - uv.x);
	}

	/// <summary>
	/// Same order using Slerp, which blends both direction and length.
	/// </summary>
	public static Vector3 QuadSlerp (Vector3 v00, Vector3 v01, Vector3 v10, Vector3 v11, Vector2 uv)
	{
		Vector3 p0 = Vector3.Slerp(v00,v01,uv.y);
		Vector3 p1 = Vector3.Slerp(v10,v11,uv.y);
		return Vector3.Slerp(p0,p1,uv.x);
	}

	/// <summary>
	/// Drops height: x stays x and z becomes y, so ToVector3 restores the vector except for its y.
	/// </summary>
	public static Vector2 ToVector2 (this Vector3 v)
	{
		return new Vector2(v.x, v.z);
	}

	public static Vector3 ToVector3 (this Vector2 v)
	{
		return ToVector3(v, 0.0f);
	}

	public static Vector3 ToVector3 (this Vector2 v, float y)
	{
		return new Vector3(v.x, y, v.y);
	}

	/// <summary>
	/// Period 2π with range [-1, 1): 0 at t = 0, rising to just under 1 before t = π, where it
	/// jumps to -1.
	/// </summary>
	public static float SawtoothWave(float t)
	{
		float period = 2 * 3.1415926f;
		return 2*((t/period) - Mathf.Floor(.5f + t/period));
	}

	/// <summary>
	/// -1 at t = 0, 1 at t = ±π, linear in between.
	/// </summary>
	public static float TriangleWave(float t)
	{
		return 2*Mathf.Abs(BRIVETOMath.SawtoothWave(t)) - 1;
	}

	public static float AngleDeltaRadians (float a1, float a2)
	{
		return (Mathf.Deg2Rad * AngleDeltaDegrees(Mathf.Rad2Deg * a1, Mathf.Rad2Deg * a2));
	}

	/// <summary>
	/// Wraps a1 - a2 into [-180, 180]. Example: 350 and 10 give 520, then 160, then -20.
	/// </summary>
	public static float AngleDeltaDegrees (float a1, float a2)
	{
		float a;
		a = a1 - a2;
		a += 180;
		while (a < 0) a += 360;
		while (a > 360) a -= 360;
		a -= 180;
		return a;
	}


	public static Vector2 Reflect (Vector2 begin, Vector2 end, Vector2 V)
	{
		return Reflect(begin, end, V, 1);
	}

	/// <summary>
	/// Returns V - (1 + percent)(V·n)n, where n is the unit perpendicular of the line. A percent of
	/// 1 mirrors V across the line, and 0 removes its normal part so it slides along the line.
	/// </summary>
	public static Vector2 Reflect (Vector2 begin, Vector2 end, Vector2 V, float percent)
	{
		Vector2 normal = Flip90(end - begin);
		normal.Normalize();
		return -((1 + percent) * Vector2.Dot(V, normal) * normal - V);
	}

	/// <summary>
	/// Rotates 90 degrees clockwise with y up: (1, 0) becomes (0, -1).
	/// </summary>
	public static Vector2 Flip90 (Vector2 v)
	{
		float xHold = v.y;
		v.y = -v.x;
		v.x = xHold;
		return v;
	}

	/// <summary>
	/// Intersects the infinite lines, written as A·x + B·y = C and solved by Cramer's rule, so
	/// points beyond the segment ends are returned too. Parallel or coincident lines (z == 0)
	/// return Vector2.zero.
	/// </summary>
	public static Vector2 FindIntersection (Vector2 begin1, Vector2 end1, Vector2 begin2, Vector2 end2)
	{
		float A1 = end1.y - begin1.y;
		float B1 = begin1.x - end1.x;
		float C1 = A1 * begin1.x + B1 * begin1.y;
		
		float A2 = end2.y - begin2.y;
		float B2 = begin2.x - end2.x;
		float C2 = A2 * begin2.x + B2 * begin2.y;
		
		float z = A1 * B2 - A2 * B1;
		
		if (z != 0)
		{
			Vector2 ret = new Vector2((B2 * C1 - B1 * C2) / z, (A1 * C2 - A2 * C1) / z);
			return ret;
		}
		else
		{
			return Vector2.zero;
		}
	}
	
	/// <summary>
	/// Each segment needs the other's end points on opposite sides of its line. An end point
	/// exactly on the line gives sign 0, which still differs from ±1, while collinear segments give
	/// 0 twice and return false.
	/// </summary>
	public static bool SegmentsIntersect (Vector2 begin1, Vector2 end1, Vector2 begin2, Vector2 end2)
	{
		Vector2 normal1 = Flip90(end1 - begin1);
		Vector2 point2a = begin2 - begin1;
		Vector2 point2b = end2 - begin1;

		if (Math.Sign(Vector2.Dot(normal1, point2b)) != Math.Sign(Vector2.Dot(normal1, point2a)))
		{
			Vector2 normal2 = Flip90(end2 - begin2);
			Vector2 point1a = begin1 - begin2;
			Vector2 point1b = end1 - begin2;

			if (Math.Sign(Vector2.Dot(normal2, point1b)) != Math.Sign(Vector2.Dot(normal2, point1a)))
			{
				return true;
			}
		}
		return false;
	}

	public static bool MovingSegmentsIntersect (Vector2 begin1, Vector2 end1, Vector2 begin2old, Vector2 end2old, Vector2 begin2new, Vector2 end2new)
	{
		return false;
	}

	/// <summary>
	/// Vector2 arguments widen to Vector3 with z 0, so the cross product's length is twice the
	/// unsigned area.
	/// </summary>
	public static float TriangleArea (Vector2 v0, Vector2 v1, Vector2 v2)
	{
		return Vector3.Cross(v1 - v0, v2 - v0).magnitude * 0.5f;
	}

	/// <summary>
	/// Inside means right of every directed edge v0→v1→v2 (clockwise with y up), edges included
	/// because only a negative dot rejects; a counter-clockwise triangle rejects its interior.
	/// </summary>
	public static bool TriangleContains (Vector2 v0, Vector2 v1, Vector2 v2, Vector2 test)
	{
		Vector2 v01 = Flip90(v1 - v0).normalized;
		if (Vector2.Dot(test - v0, v01) < 0) return false;
		Vector2 v12 = Flip90(v2 - v1).normalized;
		if (Vector2.Dot(test - v1, v12) < 0) return false;
		Vector2 v20 = Flip90(v0 - v2).normalized;
		if (Vector2.Dot(test - v2, v20) < 0) return false;
		return true;
	}

	/// <summary>
	/// Same test over four edges, so the box must be convex and clockwise.
	/// </summary>
	public static bool BoxContains (Vector2 v0, Vector2 v1, Vector2 v2, Vector2 v3, Vector2 test)
	{
		Vector2 v01 = Flip90(v1 - v0).normalized;
		if (Vector2.Dot(test - v0, v01) < 0) return false;
		Vector2 v12 = Flip90(v2 - v1).normalized;
		if (Vector2.Dot(test - v1, v12) < 0) return false;
		Vector2 v32 = Flip90(v3 - v2).normalized;
		if (Vector2.Dot(test - v2, v32) < 0) return false;
		Vector2 v03 = Flip90(v0 - v3).normalized;
		if (Vector2.Dot(test - v3, v03) < 0) return false;
		return true;
	}
}
