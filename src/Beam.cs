/*
 * Builds a ribbon-like mesh along a Catmull-Rom curve through Points. Setting Points, or Start,
 * runs RegenerateGeometry. It samples SPLINE_SMOOTH positions per segment into a buffer shared by
 * every Beam, emits two three-vertex half rings per sample, and stitches consecutive samples with
 * quads. Points whose w is above 0.5 keep the curve from looking past them, and samples whose w is
 * above 0.99 get separate incoming and outgoing rings. Intensity only tints the material.
 */
using UnityEngine;
using System.Collections.Generic;

public class Beam : MonoBehaviour {
	
	/// <summary>
	/// Write-only: sets the material's _TintColor to a grey level and an alpha both equal to value,
	/// e.g. 0.5 gives (0.5, 0.5, 0.5, 0.5).
	/// </summary>
	public float Intensity {
		set{
			MeshRenderer mr = (MeshRenderer) GetComponent(typeof(MeshRenderer));
			mr.material.SetColor("_TintColor", new Color(value, value, value, value));
		}
	}
	/// <summary>
	/// Vertices per half ring; the angle step 180/(RING_COUNT-1) gives 0, 90 and 180 degrees, and
	/// each sample emits two half rings, so 6 vertices.
	/// </summary>
	public const int RING_COUNT = 3;
	public const int SPLINE_SMOOTH = 6;
	
	/// <summary>
	/// xyz is a control point position; w above 0.5 makes the curve treat that point as a corner.
	/// </summary>
	private List<Vector4> _Points = new List<Vector4>();
	public List<Vector4> Points {
		
		get {
			return _Points;
		}
		// Assigning a list rebuilds the mesh at once; editing the returned list in place does not,
		// until the next assignment or Start.
		set {
			_Points = value;
			
			RegenerateGeometry();
		}
	}
	
	/// <summary>
	/// Static, so one sample buffer serves every Beam; it is reallocated only when
	/// (Points.Count-1)*SPLINE_SMOOTH changes, e.g. 4 points need 18 entries.
	/// </summary>
	private static Vector4[] splinePoints;
	private void RegenerateGeometry () {
		
		MeshFilter mf = (MeshFilter) GetComponent(typeof(MeshFilter));
		
		// Cleared first so that fewer than two points leave an empty mesh, and so that new
		// vertices are not checked against stale triangle indices.
		mf.mesh.Clear();
		
		if(_Points.Count > 1){
			
			if(splinePoints == null || splinePoints.Length != ((Points.Count-1) * SPLINE_SMOOTH)){
				splinePoints = new Vector4[((_Points.Count-1) * SPLINE_SMOOTH)];
			}
		
			for(int i=0; i < _Points.Count-1; i++){
				int prev = i-1;//track backwards
				if(prev < 0)prev = 0;//prev can't be pulled back farther than 0
				int next = i+1;//next point after done
				int aft = i+2;//aftermath of next point
				// A corner flag on the far point sets aft to next, and one on the near point sets
				// prev to i, so the tangent at that end ignores points beyond the corner.
				if(_Points[i+1].w > 0.5f)aft = next;
				if(_Points[i].w > 0.5f)prev = i;
				if(aft > _Points.Count-1)aft = _Points.Count-1;//aft can't go past the last point
				for(int intPos = 0; intPos < SPLINE_SMOOTH; intPos++){
					// The last segment divides by SPLINE_SMOOTH-1 so its final sample reaches t =
					// 1 at the last point; other segments stop at 5/6 because the next segment
					// starts at t = 0 there. With 3 points: 0..5/6 in steps of 1/6, then 0..1 in
					// steps of 0.2, 12 samples.
					if(i == _Points.Count-2){
						splinePoints[(i) * SPLINE_SMOOTH + intPos] = BRIVETOMath.CatmullRomSpline(((float)intPos) / ((float)(SPLINE_SMOOTH-1)), _Points[prev], _Points[i], _Points[next], _Points[aft]);
					}else{
						splinePoints[(i) * SPLINE_SMOOTH + intPos] = BRIVETOMath.CatmullRomSpline(((float)intPos) / ((float)(SPLINE_SMOOTH)), _Points[prev], _Points[i], _Points[next], _Points[aft]);
					}
				}
			}
		
	
			//v3 +v3 = vertices, normals, normals, uv, triangles
			List<Vector2> uvs = new List<Vector2>(); 
		    List<Vector3> vertices = new List<Vector3>(); 
		    List<Vector3> normals = new List<Vector3>(); 
		    List<Color> colors = new List<Color>();
			List<int> triangles = new List<int>();
			for(int spPos = 0; spPos < splinePoints.Length; spPos++){
				// Index of this sample's first vertex; the quads below join vertices
				// vertCount..vertCount+5 to the next sample's six at +6.
				int vertCount = vertices.Count;
				
				//UV FOR THE SPLINEPOINT DEPENDS ON -THE- SPLINEPOINT POSITION - TYP: uv.x = i / ((splinePoints.Length-1)); uv.y = beamDirection / (beamDirectionCount-1);  
				
				Vector3 ctrlPointDist = Vector3.zero;
				
				// Corner sample: one ring is aligned to the incoming direction and closes the
				// previous sample's quads, and another is aligned to the outgoing direction and
				// starts the next quads.
				if(splinePoints[spPos].w > 0.99f){
					//ring up
					if(spPos > 0){
						ctrlPointDist = (Vector3)(splinePoints[spPos] - (splinePoints[spPos - 1]));
						// right is horizontal and perpendicular to the direction (dot product xz -
						// zx = 0), so rotating it about the direction sweeps a circle; forward is
						// that circle's 90 degree point.
						Vector3 right = new Vector3(ctrlPointDist.z, 0, -ctrlPointDist.x).normalized;
						Vector3 forward = Quaternion.AngleAxis(90, ctrlPointDist) * right;
						
						for(int beamDirection = 0; beamDirection < RING_COUNT; beamDirection ++ ){
							
							// This half ring sits at 0, 90 and 180 degrees and is shifted back by
							// half of forward; the next loop covers 180, 270 and 360 degrees
							// shifted by 1.5 forward.
							Vector3 vertex = (Vector3)(splinePoints[spPos]) + (Quaternion.AngleAxis(180 * (beamDirection*1.0f/(RING_COUNT-1)), ctrlPointDist) * right);
							
							// u runs from 0 at the first sample to 1 at the last; v is 0, 0.5 and
							// 1 across each half ring.
							Vector2 uv = new Vector2(((float)(spPos))/((float)(splinePoints.Length-1)), beamDirection*1.0f / (RING_COUNT-1.0f));
							uvs.Add(uv);
							vertices.Add(vertex - 0.5f * forward);
							if(beamDirection == 1){
								colors.Add(Color.white);
							}else{
								colors.Add(Color.white);
							}
							normals.Add((Vector3)splinePoints[spPos]);//uneeded time colors!		
						}
						for(int beamDirection = 0; beamDirection < RING_COUNT; beamDirection ++ ){
							
							Vector3 vertex = (Vector3)(splinePoints[spPos]) + (Quaternion.AngleAxis(180 + 180 * (beamDirection*1.0f/(RING_COUNT-1)), ctrlPointDist) * right);
							
							Vector2 uv = new Vector2(((float)(spPos))/((float)(splinePoints.Length-1)), beamDirection*1.0f / (RING_COUNT-1.0f));
							uvs.Add(uv);
							vertices.Add(vertex + forward * 1.5f);
							if(beamDirection == 1){
								colors.Add(Color.white);
							}else{
								colors.Add(Color.white);
							}
							normals.Add((Vector3)splinePoints[spPos]);//uneeded time colors!		
						}
						
					}
					
					if(spPos < splinePoints.Length - 1){
						// Reset so that the outgoing ring, not the incoming one, is the base of
						// this sample's quads.
						vertCount = vertices.Count;
						ctrlPointDist = (Vector3)(splinePoints[spPos + 1] - (splinePoints[spPos]));
						Vector3 right = new Vector3(ctrlPointDist.z, 0, -ctrlPointDist.x).normalized;
						Vector3 ctr = Quaternion.AngleAxis(90, ctrlPointDist) * right;
						
						for(int beamDirection = 0; beamDirection < RING_COUNT; beamDirection ++ ){
							
							Vector3 vertex = Vector3.zero;
							
							// right, ctr and -right are the 0, 90 and 180 degree points that the
							// rotated form yields; the next loop's -right, -ctr and right match
							// 180, 270 and 360.
							if(beamDirection == 0){
								vertex = (Vector3)(splinePoints[spPos]) + right;
							}
							if(beamDirection == 1){
								vertex = (Vector3)(splinePoints[spPos]) + ctr;
							}
							if(beamDirection == 2){
								vertex = (Vector3)(splinePoints[spPos]) - right;
							}
							Vector2 uv = new Vector2(((float)(spPos))/((float)(splinePoints.Length-1)), beamDirection*1.0f /  (RING_COUNT-1.0f));
							uvs.Add(uv);
							vertices.Add(vertex - ctr * 0.5f);
							if(beamDirection == 1){
								colors.Add(Color.white);
							}else{
								colors.Add(Color.white);
							}
							normals.Add((Vector3)splinePoints[spPos]);//uneeded time colors!		
							
							
						}
						for(int beamDirection = 0; beamDirection < RING_COUNT; beamDirection ++ ){
							Vector3 vertex = Vector3.zero;
							
							if(beamDirection == 0){
								vertex = (Vector3)(splinePoints[spPos]) - right;
							}
							if(beamDirection == 1){
								vertex = (Vector3)(splinePoints[spPos]) - ctr;
							}
							if(beamDirection == 2){
								vertex = (Vector3)(splinePoints[spPos]) + right;
							}
							Vector2 uv = new Vector2(((float)(spPos))/((float)(splinePoints.Length-1)), beamDirection*1.0f /  (RING_COUNT-1.0f));
							uvs.Add(uv);
							vertices.Add(vertex + ctr * 1.5f);
							if(beamDirection == 1){
								colors.Add(Color.white);
							}else{
								colors.Add(Color.white);
							}
							normals.Add((Vector3)splinePoints[spPos]);//uneeded time colors!		
						}
						
						if(spPos < splinePoints.Length - 1){
						    
					        // Quads join vertices b and b+1 to b+6 and b+7 of the next sample; b =
					        // 2 would bridge one half ring's end to the other's start. With
					        // vertCount 12 and b = 0, the triangles are (13, 18, 12) and (13, 19,
					        // 18).
					        for(int beamDirection = 0; beamDirection < RING_COUNT*2 - 1; beamDirection += 1){
								
								if(beamDirection != 2){//skip a triangle
					           		triangles.Add(beamDirection + vertCount + 1);
					           		triangles.Add(beamDirection + vertCount + RING_COUNT*2);
					            	triangles.Add(beamDirection + vertCount);
					            	triangles.Add(beamDirection + vertCount + 1);
					            	triangles.Add(beamDirection + vertCount + RING_COUNT*2 + 1);
					            	triangles.Add(beamDirection + vertCount + RING_COUNT*2);
								}
								
					        }
						}
					}
				}else{
					
					// The direction averages the backward and forward differences and is halved
					// only when both exist, so the first and last samples use their single
					// neighbour.
					int influenceCount = 0;
					if(spPos > 0){
						influenceCount++;
						ctrlPointDist += (Vector3)(splinePoints[spPos] - (splinePoints[spPos - 1]));	
					}
					if(spPos < splinePoints.Length - 1){
						influenceCount++;
						ctrlPointDist += (Vector3)(splinePoints[spPos + 1] - (splinePoints[spPos]));	
					}
					if(influenceCount > 1){
						ctrlPointDist *= 0.5f;
					}
					
					Vector3 right = new Vector3(ctrlPointDist.z, 0, -ctrlPointDist.x).normalized;
					Vector3 forward = Quaternion.AngleAxis(90, ctrlPointDist) * right;
						
					for(int beamDirection = 0; beamDirection < RING_COUNT; beamDirection ++ ){				
						Vector3 vertex = (Vector3)(splinePoints[spPos]) + (Quaternion.AngleAxis(180 * (beamDirection*1.0f/(RING_COUNT-1)), ctrlPointDist) * right);
						Vector2 uv = new Vector2(((float)(spPos))/((float)(splinePoints.Length-1)), beamDirection*1.0f / (RING_COUNT-1.0f));
						uvs.Add(uv);
						vertices.Add(vertex - 0.5f*forward);
						if(beamDirection == 1){
							colors.Add(Color.white);
						}else{
							colors.Add(Color.white);
						}
						normals.Add((Vector3)splinePoints[spPos]);//uneeded time colors!		
					}
					for(int beamDirection = 0; beamDirection < RING_COUNT; beamDirection ++ ){				
						Vector3 vertex = (Vector3)(splinePoints[spPos]) + (Quaternion.AngleAxis(180 + 180 * (beamDirection*1.0f/(RING_COUNT-1)), ctrlPointDist) * right);
						Vector2 uv = new Vector2(((float)(spPos))/((float)(splinePoints.Length-1)), beamDirection*1.0f / (RING_COUNT-1.0f));
						uvs.Add(uv);
						vertices.Add(vertex + forward * 1.5f);
						if(beamDirection == 1){
							colors.Add(Color.white);
						}else{
							colors.Add(Color.white);
						}
						normals.Add((Vector3)splinePoints[spPos]);//uneeded time colors!		
					}
					
					if(spPos < splinePoints.Length - 1){
					    
				        for(int beamDirection = 0; beamDirection < RING_COUNT*2 - 1; beamDirection += 1){
							
							if(beamDirection != 2){//skip a triangle
				           		triangles.Add(beamDirection + vertCount + 1);
				           		triangles.Add(beamDirection + vertCount + RING_COUNT*2);
				            	triangles.Add(beamDirection + vertCount);
				            	triangles.Add(beamDirection + vertCount + 1);
				            	triangles.Add(beamDirection + vertCount + RING_COUNT*2 + 1);
				            	triangles.Add(beamDirection + vertCount + RING_COUNT*2);
							}
				        }
					}
				}
			}
		
				
			// Vertices are assigned before triangles so the indices refer to an array of the right
			// size; normals hold each sample's position, not a direction.
			mf.mesh.vertices = vertices.ToArray();
			mf.mesh.triangles = triangles.ToArray();			
			mf.mesh.colors = colors.ToArray();
			mf.mesh.uv = uvs.ToArray();
			mf.mesh.normals = normals.ToArray();//dummy
		}
	}
	
	// Use this for initialization
	void Start () {
		// Builds from whatever Points holds; an empty list only clears the mesh.
		RegenerateGeometry();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
