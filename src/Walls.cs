/*
 * Builds one combined, vertex-coloured mesh for a track's side walls, bumpers, tunnel roofs and
 * open-edge markers from a list of track segments. GenerateWalls walks the segments and copies
 * each segment's left and right Wall values. It passes them to AddTunnelGeometry when either side
 * is a tunnel, and to AddWallGeometry for each side. Both helpers append vertices, one colour per
 * vertex, and triangle indices to three lists shared for the whole build. Extra open-edge walls
 * are made from each segment's Bezier surface wherever a slice's texture index is -2 or -3, and
 * the finished lists are written into the MeshFilter's mesh in one step. Wall itself also offers
 * small ground-plane queries (IsOpen, Normal, Height, ProjectUp, InfiniteHeight).
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// One straight wall piece: ground-plane endpoints Begin and End, a height and a
/// BeginRight/EndRight vector at each end, and cap flags. As a struct it is copied on assignment,
/// so GenerateWalls can change heights on its local copies without touching the segments.
/// </summary>
public struct Wall
{
    /// <summary>
    /// Values for _Type, which chooses both shape and colour in AddWallGeometry: 0 and 1 are solid
    /// walls, 2 and 3 rounded bumpers, 4 and 5 striped open edges, 7 and 8 tunnel walls, and
    /// WT_NONE draws nothing.
    /// </summary>
    public const int WT_SOLID_RED = 0;
    public const int WT_SOLID_WHITE = 1;
    public const int WT_BUMPER_BLUE = 2;
    public const int WT_BUMPER_WHITE = 3;
    public const int WT_OPEN_LEFT = 4;
    public const int WT_OPEN_RIGHT = 5;
    public const int WT_NONE = 6;
    public const int WT_TUNNEL_GREEN = 7;
    public const int WT_TUNNEL_GREY = 8;
    public int _Type;
    public Vector2 Begin, End;
    public Vector3 BeginRight, EndRight;
    public float BeginHeight, EndHeight;
    public bool StartCap, EndCap;
    /// <summary>
    /// True for both open-edge types and WT_NONE, false for the solid, bumper and tunnel types.
    /// </summary>
    public bool IsOpen()
    {
        if (_Type == Wall.WT_OPEN_LEFT || _Type == Wall.WT_OPEN_RIGHT || _Type == Wall.WT_NONE) return true;
        return false;
    }
    /// <summary>
    /// Made by passing the normalised Begin-to-End direction through BRIVETOMath.Flip90. When Begin
    /// equals End the normalised direction is the zero vector, so Height then returns 0 for every
    /// point.
    /// </summary>
    public Vector2 Normal { get { return BRIVETOMath.Flip90((End - Begin).normalized); } }
    /// <summary>
    /// Gives the signed distance of a ground-plane point from the infinite line through Begin,
    /// along Normal. A point on the line gives 0.
    /// </summary>
    public float Height(Vector2 project)
    {
        return Vector2.Dot(Normal, project - Begin);
    }
    /// <summary>
    /// If the point's Height is below delta, it is pushed along Normal by the shortfall and its y
    /// is kept; the method returns true. Otherwise the point is left as is and false is returned.
    /// Example: delta 0.5 and Height 0.2 move the point 0.3 along Normal, while Height 0.7 leaves
    /// it unchanged.
    /// </summary>
    public bool ProjectUp(float delta, ref Vector3 project)
    {
        float del = Height(BRIVETOMath.ToVector2(project));
        if (del < delta)
        {
            project = BRIVETOMath.ToVector3(BRIVETOMath.ToVector2(project) + Normal * (delta - del), project.y);
            return true;
        }
        return false;
    }
    /// <summary>
    /// True only for the two tunnel types. GenerateWalls reads it to decide whether roof arches are
    /// needed for a segment.
    /// </summary>
    public bool InfiniteHeight
    {
        get
        {
            if (_Type == Wall.WT_TUNNEL_GREY || _Type == Wall.WT_TUNNEL_GREEN) return true;
            return false;
        }
    }
}

/// <summary>
/// Expects a MeshFilter on the same GameObject, because GenerateWalls casts the GetComponent result
/// directly and writes into its mesh.
/// </summary>
public class Walls : MonoBehaviour {
    /// <summary>
    /// Wall thickness, and also the height of solid walls above their base. Tunnel walls add
    /// MainScript.TunnelHeight on top of it, and bumpers use half of it (0.625).
    /// </summary>
    public const float wallSize = 1.25f;
    /// <summary>
    /// Scales wallSize to the radius of the open-edge rolls: 1.25 * 0.4 = 0.5.
    /// </summary>
    public const float openWallMod = 0.4f;
	// Use this for initialization
	void Start () {
		
	}

    /// <summary>
    /// Rebuilds the whole mesh on every call. The three lists stay parallel: each helper adds
    /// exactly one colour per vertex, and writes its indices relative to verts.Count as it was when
    /// that helper started.
    /// </summary>
    public void GenerateWalls(List<TrackSegment> segments)
    {

        MeshFilter mesh = (MeshFilter)GetComponent(typeof(MeshFilter));
        // Clearing first drops the old triangles. Otherwise assigning a shorter vertex array below
        // could leave indices that point past its end.
        mesh.mesh.Clear();

        List<Vector3> verts = new List<Vector3>();
        List<Color> colors = new List<Color>();
        List<int> indexes = new List<int>();


        for (int i = 0; i < segments.Count; i++)
        {
            // These are copies, so raising their heights below does not change the segment data.
            Wall l = segments[i]._WallLeft, r = segments[i]._WallRight;
            if (l.InfiniteHeight || r.InfiniteHeight)
            {
                // Both sides are lifted to the higher height so the roof and both walls meet at
                // one level. For example, BeginHeights of 2 and 3 both become 3. The raised copies
                // are also the ones passed to AddWallGeometry below.
                l.BeginHeight = r.BeginHeight = Mathf.Max(l.BeginHeight, r.BeginHeight);
                l.EndHeight = r.EndHeight = Mathf.Max(l.EndHeight, r.EndHeight);

                AddTunnelGeometry(l, r, ref verts, ref colors, ref indexes);
            }
            
            AddWallGeometry(l, ref verts, ref colors, ref indexes);
            AddWallGeometry(r, ref verts, ref colors, ref indexes);

            // Each segment is cut into NumSegments slices. Slice j spans u from j/N to (j+1)/N on
            // the Bezier surface, where N is NumSegments.
            for (int j = 0; j < segments[i].NumSegments; j++)
            {
                // Texture index -2 puts an open-edge marker on the slice's v=0 edge. Begin and End
                // are that edge's points and the heights are their y values. BeginRight and
                // EndRight point from the centre line (v=0.5) toward the edge, so they face
                // outward. Example: N=4, j=1 gives u from 0.25 to 0.5.
                if(segments[i].GetTextureIndex(j) == -2)
                {
                    Wall open = new Wall();
                    Vector3 b1height = segments[i].GetBeziSurface(new Vector2((float)j / segments[i].NumSegments, 0));
                    Vector3 b2height = segments[i].GetBeziSurface(new Vector2((float)j / segments[i].NumSegments, 0.5f));
                    Vector3 e1height = segments[i].GetBeziSurface(new Vector2((float)(j + 1) / segments[i].NumSegments, 0));
                    Vector3 e2height = segments[i].GetBeziSurface(new Vector2((float)(j + 1) / segments[i].NumSegments, 0.5f));
                    open.Begin = BRIVETOMath.ToVector2(b1height);
                    open.BeginHeight = b1height.y;
                    open.End = BRIVETOMath.ToVector2(e1height);
                    open.EndHeight = e1height.y;
                    open.BeginRight = -(b2height - b1height).normalized;
                    open.EndRight = -(e2height - e1height).normalized;
                    open._Type = Wall.WT_OPEN_RIGHT;

                    AddWallGeometry(open, ref verts, ref colors, ref indexes);
                }
                // Index -3 does the same on the v=1 edge, but Begin is at u=(j+1)/N and End at
                // u=j/N. Reversing the direction on the opposite side keeps the same handedness
                // between travel direction and outward vector as on the v=0 edge.
                if (segments[i].GetTextureIndex(j) == -3)
                {
                    Wall open = new Wall();
                    Vector3 b1height = segments[i].GetBeziSurface(new Vector2((float)(j + 1) / segments[i].NumSegments, 1));
                    Vector3 b2height = segments[i].GetBeziSurface(new Vector2((float)(j + 1) / segments[i].NumSegments, 0.5f));
                    Vector3 e1height = segments[i].GetBeziSurface(new Vector2((float)j / segments[i].NumSegments, 1));
                    Vector3 e2height = segments[i].GetBeziSurface(new Vector2((float)j / segments[i].NumSegments, 0.5f));
                    open.Begin = BRIVETOMath.ToVector2(b1height);
                    open.BeginHeight = b1height.y;
                    open.End = BRIVETOMath.ToVector2(e1height);
                    open.EndHeight = e1height.y;
                    open.BeginRight = -(b2height - b1height).normalized;
                    open.EndRight = -(e2height - e1height).normalized;
                    // Both marker kinds are tagged WT_OPEN_RIGHT, so each gets yellow on its first
                    // half and white on its second.
                    open._Type = Wall.WT_OPEN_RIGHT;

                    AddWallGeometry(open, ref verts, ref colors, ref indexes);
                }
            }
        }
        // Vertices are assigned before triangles so that the index check sees the new vertex
        // count. The colour array has the same length because every helper adds one colour per
        // vertex. Bounds and normals are then recomputed from the final data.
        mesh.mesh.vertices = verts.ToArray();
        mesh.mesh.triangles = indexes.ToArray();
        mesh.mesh.colors = colors.ToArray();
        mesh.mesh.RecalculateBounds();
        mesh.mesh.RecalculateNormals();

        mesh.mesh.Optimize();
    }

    /// <summary>
    /// Builds tunnel roofs as half-rings spanning from the left wall to the right wall. It adds an
    /// inner arch at the wall faces, an outer arch shifted by wallSize, and optional end arches
    /// when left has caps. All of them sit at height + wallSize + MainScript.TunnelHeight.
    /// </summary>
    void AddTunnelGeometry(Wall left, Wall right, ref List<Vector3> verts, ref List<Color> colors, ref List<int> indexes)
    {
        // Index of the first vertex of this arch; every index below is relative to it.
        int beginIndex = verts.Count;

        // Inner corners at the wall faces. The left wall's Begin is paired with the right wall's
        // End, and left End with right Begin, so the right wall is expected to run opposite to the
        // left.
        Vector3 begLeft = BRIVETOMath.ToVector3(left.Begin) + new Vector3(0, left.BeginHeight + wallSize + MainScript.TunnelHeight);
        Vector3 endLeft = BRIVETOMath.ToVector3(left.End) + new Vector3(0, left.EndHeight + wallSize + MainScript.TunnelHeight);
        Vector3 endRight = BRIVETOMath.ToVector3(right.End) + new Vector3(0, right.EndHeight + wallSize + MainScript.TunnelHeight);
        Vector3 begRight = BRIVETOMath.ToVector3(right.Begin) + new Vector3(0, right.BeginHeight + wallSize + MainScript.TunnelHeight);


        // The arch at this end spans begLeft to endRight around their midpoint. Its rotation axis
        // is up × offset, perpendicular to the span. The same is repeated for the other end below.
        Vector3 center = (begLeft + endRight) / 2;

        Vector3 offset = (begLeft - center);

        Vector3 normal = Vector3.Cross(Vector3.up, offset).normalized;

        Vector3 endCenter = (endLeft + begRight) / 2;

        Vector3 endOffset = (endLeft - endCenter);

        Vector3 endNormal = Vector3.Cross(Vector3.up, endOffset).normalized;

        int NUM_VERTS = 42;

        // angle runs from -0.5 to 0.5, so the rotation goes from 360 to 180 degrees. Step 0 lands
        // on begLeft (offset itself), step 41 on endRight (-offset), and step 20.5 would be at
        // 270. Each step adds an end-arch vertex and then a begin-arch vertex.
        for (int i = 0; i < NUM_VERTS; i++)
        {
            float angle = i / (NUM_VERTS-1f) - 0.5f;
            verts.Add(endCenter + Quaternion.AngleAxis(270 - 180.0f*angle, endNormal) * endOffset);
            verts.Add(center + Quaternion.AngleAxis(270 - 180.0f*angle, normal) * offset);
        }

        // One colour per vertex. The roof colour is taken from the left wall's type alone.
        int numVerts = NUM_VERTS * 2;
        for (int i = 0; i < numVerts; i++)
        {
            if(left._Type == Wall.WT_TUNNEL_GREEN)
                colors.Add(new Color(0, 0.6f, 0.2f));
            else
                colors.Add(new Color(0.75f, 0.75f, 0.75f));
        }

        // Neighbouring step pairs form quads as (2i, 2i+1, 2i+2) and (2i+2, 2i+1, 2i+3). That
        // gives 41 quads, or 82 triangles, over 84 vertices.
        for (int i = 0; i < NUM_VERTS-1; i++)
        {
            indexes.Add(beginIndex + i * 2);
            indexes.Add(beginIndex + 1 + i * 2);
            indexes.Add(beginIndex + 2 + i * 2);
            indexes.Add(beginIndex + 2 + i * 2);
            indexes.Add(beginIndex + 1 + i * 2);
            indexes.Add(beginIndex + 3 + i * 2);
        }
        // Outer arch: each corner is moved by -Right * wallSize to the wall's outer side. With a
        // unit Right vector that is 1.25 units away.
        begLeft = left.BeginRight * wallSize * -1 + BRIVETOMath.ToVector3(left.Begin) + new Vector3(0, left.BeginHeight + wallSize + MainScript.TunnelHeight);
        endLeft = left.EndRight * wallSize * -1 + BRIVETOMath.ToVector3(left.End) + new Vector3(0, left.EndHeight + wallSize + MainScript.TunnelHeight);
        endRight = right.EndRight * wallSize * -1 + BRIVETOMath.ToVector3(right.End) + new Vector3(0, right.EndHeight + wallSize + MainScript.TunnelHeight);
        begRight = right.BeginRight * wallSize * -1 + BRIVETOMath.ToVector3(right.Begin) + new Vector3(0, right.BeginHeight + wallSize + MainScript.TunnelHeight);

        center = (begLeft + endRight) / 2;

        offset = (begLeft - center);

        normal = Vector3.Cross(Vector3.up, offset).normalized;

        endCenter = (endLeft + begRight) / 2;

        endOffset = (endLeft - endCenter);

        endNormal = Vector3.Cross(Vector3.up, endOffset).normalized;

        beginIndex = verts.Count;

        NUM_VERTS = 42;

        // This sweep runs from 0 to -180 and reaches the same endpoints, but the begin-arch vertex
        // comes first in each pair. That reverses the triangle winding, so this arch faces the
        // opposite way to the inner one.
        for (int i = 0; i < NUM_VERTS; i++)
        {
            float angle = i / (NUM_VERTS - 1f);
            verts.Add(center + Quaternion.AngleAxis(-180.0f * angle, normal) * offset);
            verts.Add(endCenter + Quaternion.AngleAxis(-180.0f * angle, endNormal) * endOffset);
        }

        numVerts = NUM_VERTS * 2;
        for (int i = 0; i < numVerts; i++)
        {

            if (left._Type == Wall.WT_TUNNEL_GREEN)
                colors.Add(new Color(0, 0.6f, 0.2f));
            else
                colors.Add(new Color(0.75f, 0.75f, 0.75f));
        }

        for (int i = 0; i < NUM_VERTS - 1; i++)
        {
            indexes.Add(beginIndex + i * 2);
            indexes.Add(beginIndex + 1 + i * 2);
            indexes.Add(beginIndex + 2 + i * 2);
            indexes.Add(beginIndex + 2 + i * 2);
            indexes.Add(beginIndex + 1 + i * 2);
            indexes.Add(beginIndex + 3 + i * 2);
        }

        // Closes the roof edge at the left End / right Begin cross-section with a ring between the
        // inner and outer arches. Only the left wall's caps are checked.
        if (left.EndCap)
        {
            begLeft = BRIVETOMath.ToVector3(left.End) + new Vector3(0, left.EndHeight + wallSize + MainScript.TunnelHeight);
            endLeft = left.EndRight * wallSize * -1 + BRIVETOMath.ToVector3(left.End) + new Vector3(0, left.EndHeight + wallSize + MainScript.TunnelHeight);
            endRight = BRIVETOMath.ToVector3(right.Begin) + new Vector3(0, right.BeginHeight + wallSize + MainScript.TunnelHeight);
            begRight = right.BeginRight * wallSize * -1 + BRIVETOMath.ToVector3(right.Begin) + new Vector3(0, right.BeginHeight + wallSize + MainScript.TunnelHeight);

            center = (begLeft + endRight) / 2;

            offset = (begLeft - center);

            normal = Vector3.Cross(Vector3.up, offset).normalized;

            endCenter = (endLeft + begRight) / 2;

            endOffset = (endLeft - endCenter);

            endNormal = Vector3.Cross(Vector3.up, endOffset).normalized;

            beginIndex = verts.Count;

            NUM_VERTS = 42;

            for (int i = 0; i < NUM_VERTS; i++)
            {
                float angle = i / (NUM_VERTS - 1f) - 0.5f;
                verts.Add(endCenter + Quaternion.AngleAxis(270 - 180.0f * angle, endNormal) * endOffset);
                verts.Add(center + Quaternion.AngleAxis(270 - 180.0f * angle, normal) * offset);
            }

            numVerts = NUM_VERTS * 2;
            for (int i = 0; i < numVerts; i++)
            {
                if (left._Type == Wall.WT_TUNNEL_GREEN)
                    colors.Add(new Color(0, 0.6f, 0.2f));
                else
                    colors.Add(new Color(0.75f, 0.75f, 0.75f));
            }

            for (int i = 0; i < NUM_VERTS - 1; i++)
            {
                indexes.Add(beginIndex + i * 2);
                indexes.Add(beginIndex + 1 + i * 2);
                indexes.Add(beginIndex + 2 + i * 2);
                indexes.Add(beginIndex + 2 + i * 2);
                indexes.Add(beginIndex + 1 + i * 2);
                indexes.Add(beginIndex + 3 + i * 2);
            }
        }
        // Same ring at the left Begin / right End cross-section. Its pair order is the reverse of
        // the end cap's, so it faces the other way.
        if (left.StartCap)
        {
            begLeft = BRIVETOMath.ToVector3(left.Begin) + new Vector3(0, left.BeginHeight + wallSize + MainScript.TunnelHeight);
            endLeft = left.BeginRight * wallSize * -1 + BRIVETOMath.ToVector3(left.Begin) + new Vector3(0, left.BeginHeight + wallSize + MainScript.TunnelHeight);
            endRight = BRIVETOMath.ToVector3(right.End) + new Vector3(0, right.EndHeight + wallSize + MainScript.TunnelHeight);
            begRight = right.EndRight * wallSize * -1 + BRIVETOMath.ToVector3(right.End) + new Vector3(0, right.EndHeight + wallSize + MainScript.TunnelHeight);

            center = (begLeft + endRight) / 2;

            offset = (begLeft - center);

            normal = Vector3.Cross(Vector3.up, offset).normalized;

            endCenter = (endLeft + begRight) / 2;

            endOffset = (endLeft - endCenter);

            endNormal = Vector3.Cross(Vector3.up, endOffset).normalized;

            beginIndex = verts.Count;

            NUM_VERTS = 42;

            for (int i = 0; i < NUM_VERTS; i++)
            {
                float angle = i / (NUM_VERTS - 1f) - 0.5f;
                verts.Add(center + Quaternion.AngleAxis(270 - 180.0f * angle, normal) * offset);
                verts.Add(endCenter + Quaternion.AngleAxis(270 - 180.0f * angle, endNormal) * endOffset);
            }

            numVerts = NUM_VERTS * 2;
            for (int i = 0; i < numVerts; i++)
            {
                if (left._Type == Wall.WT_TUNNEL_GREEN)
                    colors.Add(new Color(0, 0.6f, 0.2f));
                else
                    colors.Add(new Color(0.75f, 0.75f, 0.75f));
            }

            for (int i = 0; i < NUM_VERTS - 1; i++)
            {
                indexes.Add(beginIndex + i * 2);
                indexes.Add(beginIndex + 1 + i * 2);
                indexes.Add(beginIndex + 2 + i * 2);
                indexes.Add(beginIndex + 2 + i * 2);
                indexes.Add(beginIndex + 1 + i * 2);
                indexes.Add(beginIndex + 3 + i * 2);
            }
        }
    }

    /// <summary>
    /// Appends one wall's geometry according to its type. WT_NONE returns at once, and a type
    /// matched by none of the four branches adds nothing.
    /// </summary>
    void AddWallGeometry(Wall wall, ref List<Vector3> verts, ref List<Color> colors, ref List<int> indexes)
    {
        if (wall._Type == Wall.WT_NONE) return;
        // Wall faces run 100 units below their base so they reach well under the surface.
        Vector3 underground = Vector3.up * -100;
        int beginIndex = verts.Count;
        // Solid walls are three quads: inner face, top and outer face. Right is flattened to the
        // ground plane so the thickness lies horizontal.
        if(wall._Type == Wall.WT_SOLID_RED || wall._Type == Wall.WT_SOLID_WHITE)
        {
            
            Vector3 begheight = new Vector3(0, wall.BeginHeight + wallSize, 0);
            Vector3 endheight = new Vector3(0, wall.EndHeight + wallSize, 0);
            Vector3 begRight = wall.BeginRight;
            Vector3 endRight = wall.EndRight;
            begRight.y = 0;
            endRight.y = 0;
            begRight.Normalize();
            endRight.Normalize();
            Vector3 begSide = BRIVETOMath.ToVector3(wall.Begin);
            Vector3 endSide = BRIVETOMath.ToVector3(wall.End);
            verts.Add(begSide + underground);
            verts.Add(begSide + begheight);
            verts.Add(endSide + underground);
            verts.Add(endSide + endheight);
            verts.Add(begSide + begheight);
            verts.Add(begSide + begheight - begRight * wallSize);
            verts.Add(endSide + endheight);
            verts.Add(endSide + endheight - endRight * wallSize);
            verts.Add(begSide + begheight - begRight * wallSize);
            verts.Add(begSide - begRight * wallSize + underground);
            verts.Add(endSide + endheight - endRight * wallSize);
            verts.Add(endSide - endRight * wallSize + underground);

            // num counts quads of 4 vertices each, and each cap adds one. With no caps that is 3
            // quads, 12 vertices and 6 triangles; with both caps it is 5 quads and 20 vertices.
            int num = 3;
            if (wall.EndCap)
            {
                num++;
                verts.Add(endSide + underground);
                verts.Add(endSide + endheight);
                verts.Add(endSide - endRight * wallSize + underground);
                verts.Add(endSide - endRight * wallSize + endheight);
            }
            if (wall.StartCap)
            {
                num++;
                verts.Add(begSide - begRight * wallSize + underground);
                verts.Add(begSide - begRight * wallSize + begheight);
                verts.Add(begSide + underground);
                verts.Add(begSide + begheight);
            }

            int numVerts = num * 4;
            for (int i = 0; i < numVerts; i++)
            {
                if(wall._Type == Wall.WT_SOLID_RED)
                    colors.Add(new Color(1, 0, 0));
                else
                    colors.Add(new Color(1, 1, 1));
            }
            // Quad i uses vertices 4i to 4i+3, split as (a, b, c) and (c, b, d).
            for (int i = 0; i < num; i++)
            {
                indexes.Add(beginIndex + i * 4);
                indexes.Add(beginIndex + 1 + i * 4);
                indexes.Add(beginIndex + 2 + i * 4);
                indexes.Add(beginIndex + 2 + i * 4);
                indexes.Add(beginIndex + 1 + i * 4);
                indexes.Add(beginIndex + 3 + i * 4);
            }
        }
        // Tunnel walls are raised by TunnelHeight and keep Right's y component. They have only
        // inner and outer faces (2 quads), with the top edge at the level where the arches in
        // AddTunnelGeometry begin.
        if (wall._Type == Wall.WT_TUNNEL_GREEN || wall._Type == Wall.WT_TUNNEL_GREY)
        {
            Vector3 begheight = new Vector3(0, wall.BeginHeight + wallSize + MainScript.TunnelHeight, 0);
            Vector3 endheight = new Vector3(0, wall.EndHeight + wallSize + MainScript.TunnelHeight, 0);
            Vector3 begRight = wall.BeginRight;
            Vector3 endRight = wall.EndRight;
            begRight.Normalize();
            endRight.Normalize();
            Vector3 begSide = BRIVETOMath.ToVector3(wall.Begin);
            Vector3 endSide = BRIVETOMath.ToVector3(wall.End);
            verts.Add(begSide + underground);
            verts.Add(begSide + begheight);
            verts.Add(endSide + underground);
            verts.Add(endSide + endheight);
            verts.Add(begSide + begheight + begRight * -wallSize);
            verts.Add(begSide + begRight * -wallSize + underground);
            verts.Add(endSide + endheight + endRight * -wallSize);
            verts.Add(endSide + endRight * -wallSize + underground);

            int num = 2;
            if (wall.EndCap)
            {
                num++;
                verts.Add(endSide + underground);
                verts.Add(endSide + endheight);
                verts.Add(endSide + endRight * -wallSize + underground);
                verts.Add(endSide + endRight * -wallSize + endheight);
            }
            if (wall.StartCap)
            {
                num++;
                verts.Add(begSide + begRight * -wallSize + underground);
                verts.Add(begSide + begRight * -wallSize + begheight);
                verts.Add(begSide + underground);
                verts.Add(begSide + begheight);
            }

            int numVerts = num * 4;
            for (int i = 0; i < numVerts; i++)
            {
                if(wall._Type == Wall.WT_TUNNEL_GREEN)
                    colors.Add(new Color(0, 0.6f, 0.2f));
                else
                    colors.Add(new Color(0.75f, 0.75f, 0.75f));
            }

            for (int i = 0; i < num; i++)
            {
                indexes.Add(beginIndex + i * 4);
                indexes.Add(beginIndex + 1 + i * 4);
                indexes.Add(beginIndex + 2 + i * 4);
                indexes.Add(beginIndex + 2 + i * 4);
                indexes.Add(beginIndex + 1 + i * 4);
                indexes.Add(beginIndex + 3 + i * 4);
            }
        }
        // Bumpers have their base edge 0.625 above the wall height, which is half of wallSize.
        if (wall._Type == Wall.WT_BUMPER_BLUE || wall._Type == Wall.WT_BUMPER_WHITE)
        {
            Vector3 begheight = new Vector3(0, wall.BeginHeight + 0.625f, 0);
            Vector3 endheight = new Vector3(0, wall.EndHeight + 0.625f, 0);
            Vector3 begRight = wall.BeginRight;
            Vector3 endRight = wall.EndRight;
            begRight.y = 0;
            endRight.y = 0;
            begRight.Normalize();
            endRight.Normalize();
            Vector3 begSide = BRIVETOMath.ToVector3(wall.Begin);
            Vector3 endSide = BRIVETOMath.ToVector3(wall.End);

            // Right is turned a quarter turn within the ground plane, which points along the wall.
            // This gives the axis for the rounded top.
            Vector3 begLeft = begRight;
            begLeft = -new Vector3(-begLeft.z, 0, begLeft.x);
            Vector3 endLeft = endRight;
            endLeft = -new Vector3(-endLeft.z, 0, endLeft.x);



            // Twelve steps trace a semicircle of radius wallSize/2 = 0.625, centred halfway across
            // the wall. Step 0 lands on the inner top edge (side + height) and step 11 on the
            // outer top edge (side - Right * wallSize + height).
            int num = 12;
            for (int i = 0; i < num; i++)
            {
                float angle = i / (num - 1f);
                verts.Add(endSide - endRight * wallSize / 2 + endheight + Quaternion.AngleAxis(-angle*180, endLeft) * endRight * wallSize / 2);
                verts.Add(begSide - begRight * wallSize / 2 + begheight + Quaternion.AngleAxis(-angle*180, begLeft) * begRight * wallSize / 2);
            }
            // Two flat quads follow, the outer face and then the inner face, both reaching
            // underground. Bumpers ignore StartCap and EndCap.
            verts.Add(begSide + begheight - begRight * wallSize);
            verts.Add(begSide  - begRight * wallSize + underground);
            verts.Add(endSide + endheight - endRight * wallSize);
            verts.Add(endSide - endRight * wallSize + underground);
            verts.Add(begSide + underground);
            verts.Add(begSide + begheight);
            verts.Add(endSide + underground);
            verts.Add(endSide + endheight);


            // 12 * 2 + 8 = 32 vertices, drawn as 11 strip quads plus 2 flat quads.
            int numVerts = num * 2 + 4 * 2;
            for (int i = 0; i < numVerts; i++)
            {
                if(wall._Type == Wall.WT_BUMPER_BLUE)
                    colors.Add(new Color32(0, 60, 119, 255));
                else
                    colors.Add(new Color(1, 1, 1));
            }
            for (int i = 0; i < num - 1; i++)
            {
                indexes.Add(beginIndex + i * 2);
                indexes.Add(beginIndex + 1 + i * 2);
                indexes.Add(beginIndex + 2 + i * 2);
                indexes.Add(beginIndex + 2 + i * 2);
                indexes.Add(beginIndex + 1 + i * 2);
                indexes.Add(beginIndex + 3 + i * 2);
            }
            for (int i = 0; i < 2; i++)
            {
                indexes.Add(beginIndex + num * 2 + i * 4);
                indexes.Add(beginIndex + num * 2 + 1 + i * 4);
                indexes.Add(beginIndex + num * 2 + 2 + i * 4);
                indexes.Add(beginIndex + num * 2 + 2 + i * 4);
                indexes.Add(beginIndex + num * 2 + 1 + i * 4);
                indexes.Add(beginIndex + num * 2 + 3 + i * 4);
            }
        }
        // The wall is split into two halves, Begin to midpoint and midpoint to End. Each half gets
        // a roll, a flap and a hanging panel, and the halves use opposite colours to make stripes.
        if (wall._Type == Wall.WT_OPEN_LEFT || wall._Type == Wall.WT_OPEN_RIGHT)
        {
            Vector3 begheight = new Vector3(0, wall.BeginHeight+0, 0);
            Vector3 midheight = Vector3.Lerp(begheight, new Vector3(0, wall.EndHeight+0, 0), 0.5f);
            Vector3 begRight = wall.BeginRight;
            Vector3 midRight = Vector3.Lerp(begRight, wall.EndRight, 0.5f);
            Vector3 begSide = BRIVETOMath.ToVector3(wall.Begin);
            Vector3 midSide = Vector3.Lerp(begSide, BRIVETOMath.ToVector3(wall.End), 0.5f);

            // The Down axes are up × Right, so they are horizontal and perpendicular to Right.
            // Right is not normalised here, so the roll radius scales with its length.
            Vector3 begDown = Vector3.Cross(Vector3.up, begRight).normalized;
            Vector3 midDown = Vector3.Cross(Vector3.up, midRight).normalized;

            int num = 12;
            // begOffset belongs to the midpoint and endOffset to the begin point. Each is Right
            // turned 90 degrees about its axis and scaled to the radius (0.5 for unit Right).
            Vector3 begOffset = Quaternion.AngleAxis(90, midDown) * midRight * wallSize*openWallMod;
            Vector3 endOffset = Quaternion.AngleAxis(90, begDown) * begRight * wallSize*openWallMod;
            // The rotation runs from -90 to -270 degrees. Step 0 cancels the offset and lands on
            // the edge point itself, and step 11 lands on side + 2 * offset, giving a semicircle
            // 1.0 across for unit Right.
            for (int i = 0; i < num; i++)
            {
                float angle = i / (num - 1f);
                verts.Add(midSide + begOffset + midheight + Quaternion.AngleAxis(-angle * 180 - 90, midDown) * midRight * wallSize*openWallMod);
                verts.Add(begSide + endOffset + begheight + Quaternion.AngleAxis(-angle * 180 - 90, begDown) * begRight * wallSize*openWallMod);
            }
            // From the far end of the roll, a flap reaches 5 units along Right, and a panel at 4
            // units along Right hangs 100 units down.
            verts.Add(begSide + begheight + 2*endOffset);
            verts.Add(begSide + begheight + 2*endOffset + begRight * 5);
            verts.Add(midSide + midheight+ 2*begOffset);
            verts.Add(midSide + midheight+ 2*begOffset + midRight * 5);
            verts.Add(begSide + begheight + 2 * endOffset + begRight * 4);
            verts.Add(begSide + begheight + 2 * endOffset + begRight * 4 + new Vector3(0,-100,0));
            verts.Add(midSide + midheight + 2 * begOffset + midRight * 4);
            verts.Add(midSide + midheight + 2 * begOffset + midRight * 4 + new Vector3(0, -100, 0));


            // 32 vertices per half. WT_OPEN_RIGHT colours this half yellow and the next white;
            // WT_OPEN_LEFT swaps them.
            int numVerts = num * 2 + 4 * 2;
            for (int i = 0; i < numVerts; i++)
            {
                if(wall._Type != Wall.WT_OPEN_LEFT)
                    colors.Add(new Color32(243, 220, 80, 255));
                else 
                    colors.Add(new Color32(255, 255, 255, 255));
            }
            for (int i = 0; i < num - 1; i++)
            {
                indexes.Add(beginIndex + i * 2);
                indexes.Add(beginIndex + 1 + i * 2);
                indexes.Add(beginIndex + 2 + i * 2);
                indexes.Add(beginIndex + 2 + i * 2);
                indexes.Add(beginIndex + 1 + i * 2);
                indexes.Add(beginIndex + 3 + i * 2);
            }
            for (int i = 0; i < 2; i++)
            {
                indexes.Add(beginIndex + num * 2 + i * 4);
                indexes.Add(beginIndex + num * 2 + 1 + i * 4);
                indexes.Add(beginIndex + num * 2 + 2 + i * 4);
                indexes.Add(beginIndex + num * 2 + 2 + i * 4);
                indexes.Add(beginIndex + num * 2 + 1 + i * 4);
                indexes.Add(beginIndex + num * 2 + 3 + i * 4);
            }

            beginIndex = verts.Count;

            // For the second half the "mid" variables take the End values and the "beg" variables
            // take the midpoint. begheight still holds the Begin height when it is lerped here, so
            // this order is needed to get the midpoint height.
            midheight = new Vector3(0, wall.EndHeight + 0, 0);
            begheight = Vector3.Lerp(begheight, midheight, 0.5f);
            midRight = wall.EndRight;
            begRight = Vector3.Lerp(wall.BeginRight, midRight, 0.5f);
            midSide = BRIVETOMath.ToVector3(wall.End);
            begSide = Vector3.Lerp(BRIVETOMath.ToVector3(wall.Begin), midSide, 0.5f);


            begDown = Vector3.Cross(Vector3.up, begRight).normalized;
            midDown = Vector3.Cross(Vector3.up, midRight).normalized;

            num = 12;
            begOffset = Quaternion.AngleAxis(90, midDown) * midRight * wallSize * openWallMod;
            endOffset = Quaternion.AngleAxis(90, begDown) * begRight * wallSize * openWallMod;
            for (int i = 0; i < num; i++)
            {
                float angle = i / (num - 1f);
                verts.Add(midSide + begOffset + midheight + Quaternion.AngleAxis(-angle * 180 - 90, midDown) * midRight * wallSize * openWallMod);
                verts.Add(begSide + endOffset + begheight + Quaternion.AngleAxis(-angle * 180 - 90, begDown) * begRight * wallSize * openWallMod);
            }
            verts.Add(begSide + begheight + 2 * endOffset);
            verts.Add(begSide + begheight + 2 * endOffset + begRight * 5);
            verts.Add(midSide + midheight + 2 * begOffset);
            verts.Add(midSide + midheight + 2 * begOffset + midRight * 5);
            verts.Add(begSide + begheight + 2 * endOffset + begRight * 4);
            verts.Add(begSide + begheight + 2 * endOffset + begRight * 4 + new Vector3(0, -100, 0));
            verts.Add(midSide + midheight + 2 * begOffset + midRight * 4);
            verts.Add(midSide + midheight + 2 * begOffset + midRight * 4 + new Vector3(0, -100, 0));


            numVerts = num * 2 + 4 * 2;
            for (int i = 0; i < numVerts; i++)
            {
                if (wall._Type != Wall.WT_OPEN_LEFT)
                    colors.Add(new Color32(255, 255, 255, 255));
                else
                    colors.Add(new Color32(243, 220, 80, 255));
            }
            for (int i = 0; i < num - 1; i++)
            {
                indexes.Add(beginIndex + i * 2);
                indexes.Add(beginIndex + 1 + i * 2);
                indexes.Add(beginIndex + 2 + i * 2);
                indexes.Add(beginIndex + 2 + i * 2);
                indexes.Add(beginIndex + 1 + i * 2);
                indexes.Add(beginIndex + 3 + i * 2);
            }
            for (int i = 0; i < 2; i++)
            {
                indexes.Add(beginIndex + num * 2 + i * 4);
                indexes.Add(beginIndex + num * 2 + 1 + i * 4);
                indexes.Add(beginIndex + num * 2 + 2 + i * 4);
                indexes.Add(beginIndex + num * 2 + 2 + i * 4);
                indexes.Add(beginIndex + num * 2 + 1 + i * 4);
                indexes.Add(beginIndex + num * 2 + 3 + i * 4);
            }
        }
    }

	// Update is called once per frame
	void Update () {
		
	}
}
