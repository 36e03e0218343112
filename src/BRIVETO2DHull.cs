/*
 * Turns a space-separated SVG path string into a 2D outline of points, then cuts such an outline
 * into triangles. ParseSVGString walks the tokens while keeping a pen position in untransformed
 * path space. It emits points through the most recent transform, and flattens cubic curves and
 * elliptical arcs into sampled vertices. NormalizeGaps and FixPoints are separate passes over a
 * closed point loop. Triangulate builds an index-linked ring of HullPoints with ToHullPoints, then
 * clips ears one at a time with IsEar and BRIVETOMath.TriangleContains until two points remain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
public class BRIVETO2DHull
{
    /// <summary>
    /// One output triangle: v0, v1, v2 are positions and i0, i1, i2 the matching indices into the
    /// input list; Triangulate fills them as right neighbour, clipped vertex, left neighbour.
    /// </summary>
    public struct Triangle
    {
        public Vector2 v0;
        public Vector2 v1;
        public Vector2 v2;
        public int i0; public int i1; public int i2;
    };

    /// <summary>
    /// A node in the ring Triangulate clips from; left and right are list indices of the neighbours
    /// rather than references, and used marks a point already cut away.
    /// </summary>
    public struct HullPoint
    {
        public int index;
        public int left;
        public int right;
        public bool used;
        public Vector2 point;
    };


    public BRIVETO2DHull()
	{
	}

    /// <summary>
    /// Evaluates a cubic Bezier in Bernstein form: t = 0 gives p0 and t = 1 gives p3, while p1 and
    /// p2 pull the curve without lying on it in general.
    /// </summary>
    private static Vector2 CubicBezi(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
    {
        float t1 = 1.0f - t;
        float tt = t * t;
        float ttt = tt * t;
        float t1Squared = t1 * t1;
        float t1Cubed = t1Squared * t1;
        return t1Cubed * p0 + 3.0f * t1Squared * t * p1 + 3.0f * t1 * tt * p2 + ttt * p3;
    }

    /// <summary>
    /// Estimates arc length as the summed chords between samples + 1 points evenly spaced in t,
    /// from p0 at t = 0 to p3 at t = 1; chords never exceed the arc, so more samples approach the
    /// length from below. A samples value of 0 or less skips the loop and returns 0.
    /// </summary>
    private static float ApproximateCubicBeziLength(int samples, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
    {
        Vector2 prevSamplePoint = p0;
        float ret = 0.0f;
        for (int i = 1; i <= samples; ++i)
        {
            Vector2 samplePoint = CubicBezi((float)i / (float)samples, p0, p1, p2, p3);

            ret += (samplePoint - prevSamplePoint).magnitude;

            prevSamplePoint = samplePoint;
        }
        return(ret);
    }

    /// <summary>
    /// Multiplies (x, y, 1) as a row vector by the upper-left 3x3 of a Unity matrix, so m20 and m21
    /// act as the translation, then divides by the homogeneous z. ParseSVGString never changes m02,
    /// m12 or m22, so z stays 1 there.
    /// </summary>
    public static Vector2 Matrix3Mult(Matrix4x4 matrix, Vector2 point)
    {
        Vector3 ret;
        ret.x = point.x * matrix.m00 + point.y * matrix.m10 + matrix.m20;
        ret.y = point.x * matrix.m01 + point.y * matrix.m11 + matrix.m21;
        ret.z = point.x * matrix.m02 + point.y * matrix.m12 + matrix.m22;
        ret.x /= ret.z;
        ret.y /= ret.z;
        return(new Vector2(ret.x, ret.y));
    }

    /// <summary>
    /// Uses 2 units as the target spacing between curve samples and 10 chords for each curve-length
    /// estimate.
    /// </summary>
    public static List<Vector2> ParseSVGString(string SVG)
    {
        return ParseSVGString(SVG, 2, 10);
    }

    /// <summary>
    /// Converts a direction into the angle ElipsePoint expects, measured from +y toward +x and
    /// wrapped into [0, 2π]. Example: (1, 0) gives π - (π/2 + 0) = π/2, and (0, 1) gives 0.
    /// </summary>
    public static float ToElipseTheta(Vector2 pt)
    {
        float theta = Mathf.PI - (Mathf.PI/2.0f + Mathf.Atan2(pt.y, pt.x));
        while (theta < 0.0f) theta += Mathf.PI * 2;
        while (theta > Mathf.PI * 2) theta -= Mathf.PI * 2;
        return(theta);
    }

    /// <summary>
    /// Inverse of ToElipseTheta: theta 0 lands on the +y radius and π/2 on the +x radius, before
    /// the point is rotated by rotation degrees about z (turning +x toward +y) and moved to center.
    /// </summary>
    public static Vector2 ElipsePoint(Vector2 center, float rx, float ry, float rotation, float theta)
    {
        Vector2 relPoint = new Vector2((float)Math.Sin(theta) * rx, (float)Math.Cos(theta) * ry);
        Vector2 rotPoint = Quaternion.AngleAxis(rotation, Vector3.forward) * relPoint;
        return center + rotPoint;
    }

    /// <summary>
    /// Treats hull as a closed loop, visiting each edge from point i - 1 to point i, with the last
    /// edge wrapping back to index 0. Edges longer than twice maxGap become floor(length / maxGap)
    /// evenly spaced points starting at the edge's first point. Other edges keep only their first
    /// point, and edges of 0.01 or shorter drop it, merging near-duplicates. Example: length 5 with
    /// maxGap 2 gives 2 points, at t = 0 and t = 0.5.
    /// </summary>
    public static List<Vector2> NormalizeGaps(List<Vector2> hull, float maxGap)
    {
        List<Vector2> retVal = new List<Vector2>();
        for (int i = 1; i <= hull.Count; ++i)
        {
            Vector2 v0 = hull[i-1];
            Vector2 v1 = hull[i%hull.Count];
            if ((v0 - v1).magnitude > maxGap*2)
            {
                int numIter = (int)((v0 - v1).magnitude/maxGap);
                for (int j = 0; j < numIter; ++j)
                {
                    float t = ((float)j) / ((float)numIter);
                    retVal.Add(Vector2.Lerp(v0, v1, t));
                }
            }
            else if ((v0 - v1).magnitude > 0.01f)
            {
                retVal.Add(hull[i - 1]);
            }
        }
        return(retVal);
    }

    /// <summary>
    /// Negates y, then subtracts center from the mirrored point, so center is given in flipped
    /// coordinates; the mirror also reverses the loop's winding. Example: (3, 4) with center (1,
    /// -2) becomes (3, -4) - (1, -2) = (2, -2).
    /// </summary>
    public static List<Vector2> FixPoints(List<Vector2> hull, Vector2 center)
    {
        List<Vector2> retVal = new List<Vector2>();
        for (int i = 0; i < hull.Count; ++i)
        {
            Vector2 v = new Vector2(hull[i].x, -hull[i].y);
            v -= center;
            retVal.Add(v);
        }
        return retVal;
    }

    /// <summary>
    /// Command letters are single tokens and coordinate pairs are "x,y" tokens. A command may
    /// repeat its argument groups; the inner loops keep consuming until a token splits into fewer
    /// than two comma parts. Points pass through the transform current at the moment they are
    /// emitted. A bad number makes float.Parse or int.Parse throw out of the method.
    /// </summary>
    public static List<Vector2> ParseSVGString(string SVG, float SegmentDistance, int LengthSamples)
    {
        // First pair of the latest move; a close-path returns the pen here, and the final check
        // compares against it to avoid a duplicate point.
        Vector2 subpathStart = Vector2.zero;
        Vector2 subpathOffset = Vector2.zero;
        Vector2 curPos = Vector2.zero;
        // Only the 2D affine entries are ever overwritten, and each transform token replaces the
        // previous values rather than composing with them.
        Matrix4x4 transform = Matrix4x4.identity;
        string[] tokens = SVG.Split(' ');
        List<Vector2> points = new List<Vector2>();

        for (int i = 0; i < tokens.Length; ++i)
        {
            // The argument is one "tx,ty" token; the linear part is reset to identity so only
            // translation remains.
            if (tokens[i] == "translate")
            {
                ++i;
                string[] mtokens = tokens[i].Split(',');
                float m00 = 1;
                float m01 = 0;
                float m10 = 0;
                float m11 = 1;
                float m20 = float.Parse(mtokens[0], CultureInfo.InvariantCulture);
                float m21 = float.Parse(mtokens[1], CultureInfo.InvariantCulture);
                transform.m00 = m00;
                transform.m01 = m01;
                transform.m10 = m10;
                transform.m11 = m11;
                transform.m20 = m20;
                transform.m21 = m21;
            }
            // SVG's matrix(a,b,c,d,e,f) fills m00, m01, m10, m11, m20, m21 in that order, which
            // matches the row-vector layout Matrix3Mult reads.
            if (tokens[i] == "matrix")
            {
                ++i;
                string[] mtokens = tokens[i].Split(',');
                float m00 = float.Parse(mtokens[0], CultureInfo.InvariantCulture);
                float m01 = float.Parse(mtokens[1], CultureInfo.InvariantCulture);
                float m10 = float.Parse(mtokens[2], CultureInfo.InvariantCulture);
                float m11 = float.Parse(mtokens[3], CultureInfo.InvariantCulture);
                float m20 = float.Parse(mtokens[4], CultureInfo.InvariantCulture);
                float m21 = float.Parse(mtokens[5], CultureInfo.InvariantCulture);
                transform.m00 = m00;
                transform.m01 = m01;
                transform.m10 = m10;
                transform.m11 = m11;
                transform.m20 = m20;
                transform.m21 = m21;
            }
            else if (tokens[i] == "M" || tokens[i] == "m")
            {
                subpathOffset = Vector2.zero;
                bool relative = tokens[i] == "m";
                // The first pair only sets the pen and the subpath start; any later pairs in the
                // same command act as line-tos that emit the position they leave.
                bool isStart = true;
                ++i;
                string[] xy = tokens[i].Split(',');
                while (xy.Length > 1)
                {
                    // Each step emits the position it leaves, so the final pair of a move is only
                    // emitted by the next command, a close-path or the end of the string.
                    if (!isStart)
                    {
                        points.Add(Matrix3Mult(transform, curPos));
                    }
                    if (relative)
                    {
                        curPos.x += float.Parse(xy[0], CultureInfo.InvariantCulture);
                        curPos.y += float.Parse(xy[1], CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        curPos.x = float.Parse(xy[0], CultureInfo.InvariantCulture);
                        curPos.y = float.Parse(xy[1], CultureInfo.InvariantCulture);
                    }
                    if (isStart)
                    {
                        subpathStart = curPos;
                    }
                    ++i;
                    xy = new string[1];
                    if (i < tokens.Length) xy = tokens[i].Split(',');
                    isStart = false;
                }
                // Steps back so the outer loop's ++i lands on the token that ended the argument
                // list, normally the next command letter; the other commands end the same way.
                --i;
            }
            else if (tokens[i] == "z" || tokens[i] == "Z")
            {
                // Emits the pending pen position unless it already equals the start, which the
                // first segment leaving it normally emitted, then returns the pen to the subpath
                // start.
                if (curPos != subpathStart) points.Add(Matrix3Mult(transform, curPos));
                curPos = subpathStart;
            }
            else if (tokens[i] == "L" || tokens[i] == "l")
            {
                subpathOffset = Vector2.zero;
                bool relative = tokens[i] == "l";
                ++i;
                string[] xy = tokens[i].Split(',');
                while (xy.Length > 1)
                {
                    // As with moves, the end of the last line segment is emitted only when a later
                    // command, a close-path or the end of the string leaves it.
                    points.Add(Matrix3Mult(transform, curPos));
                    if (relative)
                    {
                        curPos.x += float.Parse(xy[0], CultureInfo.InvariantCulture);
                        curPos.y += float.Parse(xy[1], CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        curPos.x = float.Parse(xy[0], CultureInfo.InvariantCulture);
                        curPos.y = float.Parse(xy[1], CultureInfo.InvariantCulture);
                    }
                    ++i;
                    xy = new string[1];
                    if (i < tokens.Length) xy = tokens[i].Split(',');
                }
                --i;
            }
            else if (tokens[i] == "C" || tokens[i] == "c")
            {
                bool relative = tokens[i] == "c";
                ++i;
                // Each curve takes three pairs: two control points, then the end point; the start
                // is the current pen position.
                string[] c1 = tokens[i].Split(',');
                while (c1.Length > 1)
                {
                    ++i;
                    string[] c2 = tokens[i].Split(',');
                    ++i;
                    string[] end = tokens[i].Split(',');

                    Vector2 p0;
                    p0.x = float.Parse(c1[0], CultureInfo.InvariantCulture);
                    p0.y = float.Parse(c1[1], CultureInfo.InvariantCulture);
                    Vector2 p1;
                    p1.x = float.Parse(c2[0], CultureInfo.InvariantCulture);
                    p1.y = float.Parse(c2[1], CultureInfo.InvariantCulture);
                    Vector2 p2;
                    p2.x = float.Parse(end[0], CultureInfo.InvariantCulture);
                    p2.y = float.Parse(end[1], CultureInfo.InvariantCulture);
                    // Relative offsets are all measured from the pen position before this curve,
                    // not from the previous control point.
                    if (relative)
                    {
                        p2 += curPos;
                        p0 += curPos;
                        p1 += curPos;
                    }
                    subpathOffset = p1;
                    float len = 0.0f;
                    // With LengthSamples of 0 or less, the untransformed control-polygon length is
                    // used, which is never shorter than the curve. Otherwise chords are measured
                    // after the transform, so the two branches differ whenever the transform
                    // scales.
                    if (LengthSamples <= 0)
                    {
                        len = (p2 - p1).magnitude + (p1 - p0).magnitude + (p0 - curPos).magnitude;
                    }
			        else
			        {
				        len = ApproximateCubicBeziLength(LengthSamples, Matrix3Mult(transform, curPos), Matrix3Mult(transform, p0), Matrix3Mult(transform, p1), Matrix3Mult(transform, p2));
			        }
			        // Sample count is length over SegmentDistance, clamped to 3..200. Example:
			        // length 25 with spacing 2 gives 12 samples, and length 1 still gives 3.
			        // Samples run from t = 0 up to but not including t = 1, so the end point is
			        // left for whatever follows.
			        int numSegments = (int)(len / SegmentDistance);
			        if (numSegments > 200) numSegments = 200;
			        if (numSegments < 3) numSegments = 3;
			        for (int j = 0; j < numSegments; ++j)
			        {
				        Vector2 p = CubicBezi(((float)j) / ((float)numSegments), Matrix3Mult(transform, curPos), Matrix3Mult(transform, p0), Matrix3Mult(transform, p1), Matrix3Mult(transform, p2));
				        points.Add(p);
			        }
                    // The pen advances in untransformed space; the transform is applied again at
                    // each emission.
                    curPos = p2;
                    ++i;
                    c1 = new string[1];
                    if (i < tokens.Length) c1 = tokens[i].Split(',');
                }
                --i;
            }
            else if (tokens[i] == "A" || tokens[i] == "a")
            {
                // Each arc takes five tokens: "rx,ry", the x-axis rotation in degrees, the
                // large-arc and sweep flags as separate integer tokens, and "x,y" for the end.
                bool relative = tokens[i] == "a";
                ++i;
                string[] rad = tokens[i].Split(',');
                while (rad.Length > 1)
                {
                    float rx = float.Parse(rad[0], CultureInfo.InvariantCulture);
                    float ry = float.Parse(rad[1], CultureInfo.InvariantCulture);

                    ++i;
                    float rotation = float.Parse(tokens[i], CultureInfo.InvariantCulture);
                    
                    ++i;
                    bool largeArc = int.Parse(tokens[i]) != 0;
                    
                    ++i;
                    bool sweep = int.Parse(tokens[i]) != 0;
                    
                    ++i;
                    Vector2 end;
                    string[] xy = tokens[i].Split(',');
                    end.x = float.Parse(xy[0], CultureInfo.InvariantCulture);
                    end.y = float.Parse(xy[1], CultureInfo.InvariantCulture);
                    
                    if (relative)
                    {
                        end += curPos;
                    }

                    // SVG endpoint-to-centre conversion: half is the offset from the chord
                    // midpoint, rot turns it by -rotation into the ellipse's own axes, and
                    // centerFactor scales (rx·y'/ry, -ry·x'/rx) to reach the centre in those axes.
                    Vector2 half = (curPos - end) / 2.0f;
                    Debug.Log("Arc c: " + half.x + ", " + half.y);
                    Matrix4x4 rot = Matrix4x4.identity;
                    rot.m00 = Mathf.Cos(rotation * Mathf.Deg2Rad);
                    rot.m10 = Mathf.Sin(rotation * Mathf.Deg2Rad);
                    rot.m11 = Mathf.Cos(rotation * Mathf.Deg2Rad);
                    rot.m01 = -Mathf.Sin(rotation * Mathf.Deg2Rad);

                    Vector2 xyPrime = Matrix3Mult(rot, half);
                    Debug.Log("Arc xyPrime: " + xyPrime.x + ", " + xyPrime.y);
                    float rxSquared = rx * rx;
                    float rySquared = ry * ry;
                    float xPrimeSquared = xyPrime.x * xyPrime.x;
                    float yPrimeSquared = xyPrime.y * xyPrime.y;

                    float centerFactor = Mathf.Sqrt((rxSquared*rySquared - rxSquared*yPrimeSquared - rySquared*xPrimeSquared) / (rxSquared*yPrimeSquared + rySquared*xPrimeSquared));
                    Debug.Log("Arc centerFactor: " + centerFactor);
                    // Equal large-arc and sweep flags take the negative root, choosing which of
                    // the two candidate centres the arc goes around.
                    if (largeArc == sweep) centerFactor *= -1;
                    Vector2 cPrime = new Vector2(rx*xyPrime.y/ry, -ry*xyPrime.x/rx) * centerFactor;

                    Matrix4x4 rInv = Matrix4x4.identity;
                    rInv.m00 = Mathf.Cos(rotation * Mathf.Deg2Rad);
                    rInv.m10 = -Mathf.Sin(rotation * Mathf.Deg2Rad);
                    rInv.m11 = Mathf.Cos(rotation * Mathf.Deg2Rad);
                    rInv.m01 = Mathf.Sin(rotation * Mathf.Deg2Rad);

                    // rInv turns the centre back by +rotation, and adding the chord midpoint gives
                    // the centre in path coordinates.
                    Vector2 xyCenter = Matrix3Mult(rInv, cPrime) + (curPos + end) / 2.0f;
                    Debug.Log("Arc start at center: " + xyCenter.x + ", " + xyCenter.y);

                    // The angles are taken on the unrotated ellipse scaled to a unit circle.
                    float theta1 = ToElipseTheta(Vector2.Scale(Matrix3Mult(rot, curPos - xyCenter), new Vector2(1 / rx, 1 / ry)));
                    float theta2 = ToElipseTheta(Vector2.Scale(Matrix3Mult(rot, end - xyCenter), new Vector2(1 / rx, 1 / ry)));

                    // With sweep set, theta2 is brought to at or below theta1 so theta decreases,
                    // turning from +x toward +y; otherwise theta2 is brought to at or above theta1
                    // so theta increases.
                    if (sweep) { while (theta2 > theta1) theta2 -= Mathf.PI*2; }
                    else { while (theta2 < theta1) theta2 += Mathf.PI*2; }
                    // Always 50 samples per arc whatever its size, from theta1 up to but not
                    // including theta2, leaving the end for the next command.
                    for (int j = 0; j < 50; ++j)
                    {
                        float tb = (float)j / 50.0f;
                        float th = theta1 + (theta2 - theta1) * tb;
                        Vector2 ebp = ElipsePoint(xyCenter, rx, ry, rotation, th);
                        points.Add(Matrix3Mult(transform, ebp));
                    }
                    
                    curPos = end;
                    ++i;
                    rad = new string[1];
                    if (i < tokens.Length) rad = tokens[i].Split(',');
                }
                --i;
            }
        }
        // Emits the last pen position unless it equals the subpath start, which a close-path has
        // already handled.
        if (curPos != subpathStart) points.Add(Matrix3Mult(transform, curPos));
        return points;
    }



    /// <summary>
    /// Builds a circular doubly linked ring by index: left is the previous index and right the
    /// next, with index 0 and the last index joined. A single point links to itself on both sides,
    /// and an empty list gives an empty ring.
    /// </summary>
    public static List<HullPoint> ToHullPoints(List<Vector2> points)
    {
        List<HullPoint> retVal = new List<HullPoint>();
        for (int i = 0; i < points.Count; ++i)
        {
            HullPoint pTmp = new HullPoint();
            pTmp.index = i;
            pTmp.left = i - 1;
            if (i == 0) pTmp.left = points.Count - 1;
            pTmp.right = i + 1;
            if (i == points.Count - 1) pTmp.right = 0;

            pTmp.used = false;
            pTmp.point = points[i];
            retVal.Add(pTmp);
        }

        return (retVal);
    }

    /// <summary>
    /// Moves at least one step left, then keeps going while the node is used. It gives up after
    /// Count + 1 steps and returns wherever it stopped, which can be a used node. When every other
    /// node is used, the walk can come back to the starting index.
    /// </summary>
    public static int GetFirstUnusedLeft(List<HullPoint> hullPoints, int index)
    {
        int testCnt = 0;
        do
        {
            index = hullPoints[index].left;
            ++testCnt;
        } while (hullPoints[index].used && testCnt <= hullPoints.Count);
        return index;
    }

    /// <summary>
    /// Mirror of GetFirstUnusedLeft, following right links instead.
    /// </summary>
    public static int GetFirstUnusedRight(List<HullPoint> hullPoints, int index)
    {
        int testCnt = 0;
        do
        {
            index = hullPoints[index].right;
            ++testCnt;
        } while (hullPoints[index].used && testCnt <= hullPoints.Count);
        return index;
    }

    /// <summary>
    /// Returns the lowest-y point not yet used, keeping the first one on ties; if every point is
    /// used it returns 0.
    /// </summary>
    public static int GetMinUnusedHullPoint(List<HullPoint> hullPoints)
    {
        int retIndex = 0;
        float minY = float.MaxValue;
        for (int i = 0; i < hullPoints.Count; ++i)
        {
            if (!hullPoints[i].used)
            {
                if (hullPoints[i].point.y < minY)
                {
                    minY = hullPoints[i].point.y;
                    retIndex = i;
                }
            }
        }
        return (retIndex);
    }

    // -1 for counter clock-wise, +1 for clock-wise
    public static List<Triangle> Triangulate(List<Vector2> points, int direction)
    {
        // Ear clipping starting from index 0: each pass clips one vertex and records its triangle,
        // then the next candidate is the clipped vertex's left neighbour.
        List<HullPoint> hullPoints = ToHullPoints(points);

        List<Triangle> triangles = new List<Triangle>();
        
        int firstMinY = 0;

        // Runs Count - 2 times, so n points give n - 2 triangles; with fewer than 3 points the
        // body never runs and the list comes back empty.
        for (int i = 0; i < hullPoints.Count - 2; ++i)
        {
            int minY = firstMinY;

            int minYLeftIndex = GetFirstUnusedLeft(hullPoints, minY);
            int minYRightIndex = GetFirstUnusedRight(hullPoints, minY);
            Triangle minYToLeftAndRight;
            minYToLeftAndRight = new Triangle();
            // Stored as right, mid, left in slots 0, 1, 2, the order that IsEar's cross product
            // and TriangleContains calls depend on.
            minYToLeftAndRight.i2 = minYLeftIndex;
            minYToLeftAndRight.i1 = minY;
            minYToLeftAndRight.i0 = minYRightIndex;
            minYToLeftAndRight.v2 = hullPoints[minYLeftIndex].point;
            minYToLeftAndRight.v1 = hullPoints[minY].point;
            minYToLeftAndRight.v0 = hullPoints[minYRightIndex].point;

            // If ear fail, go forward
            int testCounter = 0;
            // After Count rejected candidates the loop stops, and the last candidate is clipped
            // even though it failed the ear test; with direction 0 IsEar accepts at once.
            while (testCounter < hullPoints.Count && !IsEar(minYToLeftAndRight, minYLeftIndex, minY, minYRightIndex, hullPoints, direction))
            {
                ++testCounter;
                // minY and firstMinY advance together, so the point clipped below is the candidate
                // that passed or was tried last.
                minY = firstMinY = GetFirstUnusedLeft(hullPoints, firstMinY);
                
                minYLeftIndex = GetFirstUnusedLeft(hullPoints, minY);
                minYRightIndex = GetFirstUnusedRight(hullPoints, minY);

                minYToLeftAndRight.i2 = minYLeftIndex;
                minYToLeftAndRight.i1 = minY;
                minYToLeftAndRight.i0 = minYRightIndex;
                minYToLeftAndRight.v2 = hullPoints[minYLeftIndex].point;
                minYToLeftAndRight.v1 = hullPoints[minY].point;
                minYToLeftAndRight.v0 = hullPoints[minYRightIndex].point;
            }

            // Kill min and relink left and right
            HullPoint v = hullPoints[firstMinY];
            v.used = true;
            hullPoints[firstMinY] = v;

            v = hullPoints[hullPoints[firstMinY].left];
            v.right = hullPoints[firstMinY].right;
            hullPoints[hullPoints[firstMinY].left] = v;

            v = hullPoints[hullPoints[firstMinY].right];
            v.left = hullPoints[firstMinY].left;
            hullPoints[hullPoints[firstMinY].right] = v;

            firstMinY = minYLeftIndex;
            triangles.Add(minYToLeftAndRight);
        }

        return triangles;
    }

    /// <summary>
    /// Accepts the triangle when its middle corner turns the way direction asks and no other unused
    /// point lies inside it or on its edges. Direction 0 skips both checks and always accepts.
    /// </summary>
    private static bool IsEar(Triangle t, int left, int mid, int right, List<HullPoint> hullPoints, int direction)
    {
        // The z of (right - mid) x (left - mid) is positive when left lies counter-clockwise from
        // right around mid. Example: mid (0,0), right (1,0), left (0,1) gives 1·1 - 0·0 = 1, kept
        // for -1 and rejected for +1; collinear corners give 0 and pass both.
        if (direction < 0)
        {
            if (Vector3.Cross(t.v0 - t.v1, t.v2 - t.v1).z < 0) return false; // Left must be to the right of mid
        }
        if (direction > 0)
        {
            if (Vector3.Cross(t.v0 - t.v1, t.v2 - t.v1).z > 0) return false;
        }

        for (int i = 0; i < hullPoints.Count; ++i)
        {
            // Only unused points can block an ear; clipped points may lie inside a new triangle.
            if (!hullPoints[i].used && i != left && i != mid && i != right)
            {
                if (direction < 0)
                {
                    // CCW
                    if (BRIVETOMath.TriangleContains(t.v0, t.v1, t.v2, hullPoints[i].point)) return false;
                }
                // Swapping v0 and v1 reverses the winding handed to TriangleContains, whose inside
                // test assumes clockwise order.
                if (direction > 0)
                {
                    // CW
                    if (BRIVETOMath.TriangleContains(t.v1, t.v0, t.v2, hullPoints[i].point)) return false;
                }
            }
        }
        return true;
    }
}
