/*
 * Tests standalone parts: block items that expire and clear with the track, UIBleed floating text
 * with its shadow, the Beam mesh built from spline points, SVG path parsing and triangulation in
 * BRIVETO2DHull, and the BRIVETOMath geometry helpers. The component tests step a Game through
 * frames, while the geometry tests call the static methods directly. Near compares vectors to
 * within 0.01, and Cross gives the 2D cross product used for signed areas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PartsTests
{
    [Fact]
    public void BlocksExpireOfflineAndClearWithTheTrack()
    {
        using (Game game = new Game())
        {
            game.Frames(Game.FrameTime);
            // A spawned block lasts more than 44.5 s and is gone by 45.5 s.
            BlockItem block = ((GameObject)UnityEngine.Object.Instantiate(MainScript.Instance.BlockPrefab)).GetComponent<BlockItem>();
            game.Frames(44.5f, 0.5f);
            Assert.Contains(block, BlockItem.Blocks);
            game.Frames(1f, 0.5f);
            Assert.True(block == null);
            // ReferenceEquals is used because Unity's == already makes a destroyed block equal to
            // null.
            Assert.DoesNotContain(BlockItem.Blocks, b => ReferenceEquals(b, block));

            // The tutorial course has no blocks; course 10 of track 1 has mid-blocks pieces.
            MainScript.Instance.RandomSeed = "10";
            MainScript.Instance.StartSinglePlayer(1);
            game.Frames(Game.FrameTime);
            // Destroyed entries are filtered out so that only the course's live blocks are kept
            // for the check after ClearTrack.
            BlockItem[] course = BlockItem.Blocks.Where(b => b != null).ToArray();
            Assert.NotEmpty(course);
            block = ((GameObject)UnityEngine.Object.Instantiate(MainScript.Instance.BlockPrefab)).GetComponent<BlockItem>();
            game.Frames(Game.FrameTime);
            Assert.Contains(block, BlockItem.Blocks);

            // ClearTrack removes the course's blocks and the spawned one alike, leaving no live
            // entry in BlockItem.Blocks.
            MainScript.Instance.ClearTrack();
            game.Frames(Game.FrameTime);
            Assert.All(course, b => Assert.True(b == null));
            Assert.True(block == null);
            Assert.DoesNotContain(BlockItem.Blocks, b => b != null);
        }
    }

    /// <summary>
    /// Good picks the tint: light blue, light red or white. Each bleed gets one child shadow with
    /// the same text, no UIBleed of its own, black at alpha 0.85 and an offset of (0.3, -0.3,
    /// -0.3). The bleed rises at 1 unit a second, faces the camera and is destroyed with its shadow
    /// just after 2.5 s.
    /// </summary>
    [Fact]
    public void BleedShadowsRisesFadesFacingTheCameraAndGoes()
    {
        using (Game game = new Game())
        {
            Transform anchor = new GameObject("Anchor").transform;
            anchor.position = new Vector3(4, 2, 30);
            int[] kinds = { UIBleed.GOOD, UIBleed.BAD, UIBleed.NORMAL };
            Color[] colors = { new Color(0.7f, 0.7f, 1f), new Color(1f, 0.7f, 0.7f), Color.white };
            GameObject[] bleeds = kinds.Select(kind =>
            {
                GameObject o = new GameObject("Bleed");
                o.AddComponent<TextMesh>().text = "+10";
                o.AddComponent<UIBleed>().Good = kind;
                o.transform.parent = anchor;
                o.transform.localPosition = Vector3.zero;
                return o;
            }).ToArray();

            // Start, then the first half of its life: full alpha.
            game.Frames(1f, 1f);
            GameObject[] shadows = bleeds.Select(b => b.transform.GetChild(0).gameObject).ToArray();
            Vector3 camera = Camera.main.transform.position;
            for (int i = 0; i < bleeds.Length; i++)
            {
                Transform t = bleeds[i].transform;
                Assert.Equal(1, t.childCount);
                GameObject shadow = shadows[i];
                Assert.Null(shadow.GetComponent<UIBleed>());
                Near(new Vector3(0.3f, -0.3f, -0.3f), shadow.transform.localPosition);
                Assert.Equal(new Color(0, 0, 0, 0.85f), shadow.GetComponent<TextMesh>().color);
                Assert.Equal("+10", shadow.GetComponent<TextMesh>().text);
                Near(new Vector3(0, 1, 0), t.localPosition);
                Assert.Equal(new Color(colors[i].r, colors[i].g, colors[i].b, 1f), bleeds[i].GetComponent<TextMesh>().color);
                Assert.True(Vector3.Dot(t.forward, (camera - t.position).normalized) > 0.999f);
            }

            // 0.625 s left of 2.5: alpha sqrt(0.5).
            game.Frames(0.875f, 0.875f);
            // At 1.875 s the height is 1.875, still 1 unit a second. The shadow's alpha follows
            // the text's, scaled by 0.85.
            Near(new Vector3(0, 1.875f, 0), bleeds[0].transform.localPosition);
            Assert.Equal(Mathf.Sqrt(0.5f), bleeds[1].GetComponent<TextMesh>().color.a, 4);
            Assert.Equal(Mathf.Sqrt(0.5f) * 0.85f, shadows[1].GetComponent<TextMesh>().color.a, 4);
            // At exactly 2.5 s the bleed still exists, and the frame after it is destroyed
            // together with its shadow.
            game.Frames(0.625f, 0.625f);
            Assert.True(bleeds[2] != null);
            game.Frames(Game.FrameTime);
            Assert.All(bleeds.Concat(shadows), b => Assert.True(b == null));
        }
    }

    /// <summary>
    /// A beam with no points has an empty mesh. Setting Points rebuilds the mesh at once, the
    /// normals holding sample positions, and Intensity sets the tint colour.
    /// </summary>
    [Fact]
    public void BeamMeshFollowsTheSplineWithHardCornersAndTint()
    {
        using (Game game = new Game())
        {
            GameObject o = new GameObject("Beam");
            Mesh mesh = o.AddComponent<MeshFilter>().mesh;
            o.AddComponent<MeshRenderer>();
            Beam beam = o.AddComponent<Beam>();
            game.Frames(Game.FrameTime);
            Assert.Equal(0, mesh.vertexCount);

            Vector4[] points = { new Vector4(0, 0, 0, 0), new Vector4(10, 0, 0, 0), new Vector4(10, 0, 10, 0), new Vector4(20, 0, 10, 0) };
            beam.Points = points.ToList();
            // 3 segments of 6 samples, 6 vertices a sample (two half rings); 4 quads join a sample
            // to the next. Normals carry each sample's position: the points at samples 0, 6, 12, 17.
            Assert.Equal(18 * 6, mesh.vertexCount);
            // 17 gaps between samples, 4 quads each, and 2 triangles of 3 indices a quad.
            Assert.Equal(17 * 4 * 6, mesh.triangles.Length);
            Assert.True(mesh.triangles.Max() < mesh.vertexCount);
            Vector3[] samples = mesh.normals;
            for (int p = 0; p < 4; p++)
                Near(points[p], samples[Math.Min(p * 6, 17) * 6]);
            // Among the first 6 samples some dip below z = 0, so the curve toward the third point
            // already bends the first segment.
            Assert.Contains(samples.Take(36), s => s.z < -0.1f);
            Vector3[] vertices = mesh.vertices;
            for (int v = 0; v < vertices.Length; v++)
                Assert.InRange((vertices[v] - samples[v]).magnitude, 0.4f, 1.9f);

            // A hard corner at the second point: the first segment runs straight into it, and its
            // sample has a second ring turned to the outgoing side.
            points[1].w = 1;
            beam.Points = points.ToList();
            samples = mesh.normals;
            Assert.Equal(19 * 6, mesh.vertexCount);
            Assert.Equal(17 * 4 * 6, mesh.triangles.Length);
            // The first segment is now straight, with every one of its 6 samples at z = 0. Samples
            // 6 and 7 both lie on the corner point.
            Assert.All(samples.Take(36), s => Assert.Equal(0, s.z, 4));
            Near(points[1], samples[36]);
            Near(points[1], samples[42]);

            beam.Intensity = 0.4f;
            // All four channels of _TintColor take the intensity value.
            Assert.Equal(new Color(0.4f, 0.4f, 0.4f, 0.4f), o.GetComponent<MeshRenderer>().material.GetColor("_TintColor"));
        }
    }

    [Fact]
    public void SvgPathBecomesPointsAndTrianglesCoveringIt()
    {
        // A 20 by 20 square: the right side a half circle (out with sweep 1, in with 0), the left
        // a curve bulging out; the same path in relative commands gives the same points.
        List<Vector2> outward = BRIVETO2DHull.ParseSVGString("M 0,0 L 20,0 A 10,10 0 0 1 20,20 L 0,20 C -5,15 -5,5 0,0 z");
        List<Vector2> relative = BRIVETO2DHull.ParseSVGString("m 0,0 l 20,0 a 10,10 0 0 1 0,20 l -20,0 c -5,-5 -5,-15 0,-20 z");
        List<Vector2> inward = BRIVETO2DHull.ParseSVGString("M 0,0 L 20,0 A 10,10 0 0 0 20,20 L 0,20 C -5,15 -5,5 0,0 z");
        Assert.Equal(outward.Count, relative.Count);
        for (int i = 0; i < outward.Count; i++)
            Near(outward[i], relative[i]);
        Near(new Vector2(0, 0), outward[0]);
        Near(new Vector2(20, 0), outward[1]);
        Assert.All(outward.GetRange(1, 50), p => Assert.Equal(10f, (p - new Vector2(20, 10)).magnitude, 3));
        Near(new Vector2(30, 10), outward[26]);
        Near(new Vector2(10, 10), inward[26]);
        Near(new Vector2(20, 20), outward[51]);
        Near(new Vector2(0, 20), outward[52]);
        Assert.True(outward.Count > 55);
        Assert.All(outward.Skip(53), p => Assert.True(p.x < 0 && p.y > 0 && p.y < 20));

        // A close-path, or the end of the string, emits the corner it leaves; an arc may end it.
        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(20, 0), new Vector2(20, 20) }, BRIVETO2DHull.ParseSVGString("M 0,0 L 20,0 L 20,20 z"));
        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(20, 0), new Vector2(20, 20) }, BRIVETO2DHull.ParseSVGString("M 0,0 20,0 L 20,20"));
        Near(new Vector2(20, 20), BRIVETO2DHull.ParseSVGString("M 0,0 L 20,0 A 10,10 0 0 1 20,20").Last());

        // A quarter of an ellipse 20 by 10 about (10,5), turned 30 degrees, from its minor axis
        // to its major one: every sample lies on it and the middle one halfway in its angle.
        List<Vector2> arc = BRIVETO2DHull.ParseSVGString("M 15,-3.660254 A 20,10 30 0 1 27.320508,15");
        Near(new Vector2(15, -3.660254f), arc[0]);
        // The middle sample, index 25 of 51, lies halfway along the arc's angle.
        Near(new Vector2(25.783f, 5.947f), arc[25]);
        Near(new Vector2(27.320508f, 15), arc[50]);
        Vector2 major = new Vector2(Mathf.Cos(30 * Mathf.Deg2Rad), Mathf.Sin(30 * Mathf.Deg2Rad));
        // In the frame turned 30 degrees about the centre, (along/20)² + (across/10)² is 1 for
        // every sample.
        Assert.All(arc, p => Assert.Equal(1, Mathf.Pow(Vector2.Dot(p - new Vector2(10, 5), major) / 20, 2) + Mathf.Pow(Cross(major, p - new Vector2(10, 5)) / 10, 2), 3));

        // Dotted decimals read the same where the machine writes a decimal comma.
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // The current culture is switched to de-DE and restored in finally, so that later tests
        // run under the earlier culture.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            Assert.Equal(new Vector2(0.5f, 1.25f), BRIVETO2DHull.ParseSVGString("M 0.5,1.25 L 20,0 z")[0]);
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }

        // Counter-clockwise as given; the y-flip of FixPoints makes the concave one clockwise.
        foreach (var (outline, direction) in new[] { (outward, -1), (BRIVETO2DHull.FixPoints(inward, new Vector2(10, -10)), 1) })
        {
            List<BRIVETO2DHull.Triangle> triangles = BRIVETO2DHull.Triangulate(outline, direction);
            // A triangulated polygon of n corners has n - 2 triangles, and their total area must
            // match the shoelace area of the outline.
            Assert.Equal(outline.Count - 2, triangles.Count);
            float area = 0;
            for (int i = 0; i < outline.Count; i++)
                area += Cross(outline[i], outline[(i + 1) % outline.Count]) / 2;
            float covered = triangles.Sum(t => Math.Abs(Cross(t.v1 - t.v0, t.v2 - t.v0)) / 2);
            Assert.Equal(Math.Abs(area), covered, 0.01);
        }
    }

    [Fact]
    public void IntersectionReflectionAndSplineEnds()
    {
        Vector2 a = new Vector2(0, 0), b = new Vector2(10, 10), c = new Vector2(0, 10), d = new Vector2(10, 0);
        // The two diagonals of the square cross at (5, 5).
        Assert.True(BRIVETOMath.SegmentsIntersect(a, b, c, d));
        // The segment from (0,0) to (4,4) stops short of the other diagonal.
        Assert.False(BRIVETOMath.SegmentsIntersect(a, new Vector2(4, 4), c, d));
        // The bottom and top edges are parallel, so they never meet.
        Assert.False(BRIVETOMath.SegmentsIntersect(a, d, c, b));
        // The right triangle with legs of 10 has area 50.
        Assert.Equal(50, BRIVETOMath.TriangleArea(a, c, d));
        // The lines meet even where the segments do not; parallel lines give zero.
        Near(new Vector2(5, 5), BRIVETOMath.FindIntersection(a, new Vector2(4, 4), c, d));
        Near(new Vector2(0, 0), BRIVETOMath.FindIntersection(a, d, c, b));

        // A wall along x: percent 1 mirrors the velocity, 0 keeps only the slide along it.
        Vector2 v = new Vector2(3, -4);
        // With the wall along x, the default reflection and percent 1 both flip y from -4 to 4,
        // whichever end of the wall comes first.
        Near(new Vector2(3, 4), BRIVETOMath.Reflect(a, d, v));
        Near(new Vector2(3, 4), BRIVETOMath.Reflect(d, a, v, 1));
        Near(new Vector2(3, 0), BRIVETOMath.Reflect(a, d, v, 0));
        // Percent 0.5 keeps the slide of 3 and half of the mirrored normal, giving y = 2.
        Near(new Vector2(3, 2), BRIVETOMath.Reflect(a, d, v, 0.5f));

        Vector4 p0 = new Vector4(-3, 1, 2, 0), p1 = new Vector4(1, 2, 3, 1), p2 = new Vector4(5, -1, 0, 0.5f), p3 = new Vector4(9, 9, 9, 9);
        // The spline passes through p1 at t = 0 and p2 at t = 1 exactly, w included, and the
        // Vector3 overload passes through the same points.
        Assert.Equal(p1, BRIVETOMath.CatmullRomSpline(0, p0, p1, p2, p3));
        Assert.Equal(p2, BRIVETOMath.CatmullRomSpline(1, p0, p1, p2, p3));
        Near(p1, BRIVETOMath.CatmullRomSpline(0, (Vector3)p0, (Vector3)p1, (Vector3)p2, (Vector3)p3));
        Near(p2, BRIVETOMath.CatmullRomSpline(1, (Vector3)p0, (Vector3)p1, (Vector3)p2, (Vector3)p3));
        // Halfway on evenly spaced points lies halfway.
        Near(new Vector3(2, 0, 0), BRIVETOMath.CatmullRomSpline(0.5f, new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(3, 0, 0), new Vector3(4, 0, 0)));
    }

    /// <summary>
    /// The z of the 3D cross product: positive when b turns counter-clockwise from a.
    /// </summary>
    private static float Cross(Vector2 a, Vector2 b)
    {
        return a.x * b.y - a.y * b.x;
    }

    /// <summary>
    /// Passes when the difference is shorter than 0.01. Vector2 arguments widen with z = 0, and
    /// Vector4 arguments drop w.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", got " + actual);
    }
}
