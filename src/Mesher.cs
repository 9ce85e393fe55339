/*
 * Builds Unity meshes from a Terrain heightmap, either as a flat height grid or as a patch pushed
 * onto a sphere. Both builders read an n×n block of heights and fill vertex, UV and tangent arrays
 * in row-major order. They then emit two triangles per grid cell, plus a reversed copy when
 * twoSided is set. Above 65535 vertices they switch to 32-bit indices and attach the result to a
 * new GameObject with a MeshFilter and a MeshRenderer. Each call overwrites widthSegments,
 * lengthSegments, anchor, yCoef and xzCoef, and reads width, length and twoSided.
 */
using UnityEngine;
using System;

public class Mesher {
	public int widthSegments;
	public int lengthSegments;
	public Orientation orientation; 
	public bool twoSided;
	public string optionalName = "";
	public int xSize,ySize,zSize,roundness;

	public float width = 1f; // Width scale
	public float length = 1f;
	public AnchorPoint anchor = AnchorPoint.Center;
	public bool createAtOrigin = true;

	Mesh planetMesh;
	Vector3[] vertices;
	Vector3[] normals;
	Color32[]  cubeUV;

	float yCoef;
	float xzCoef;

	float[,] heights;

	/// <summary>
	/// Chooses the corner or edge midpoint that the grid is offset from. Only the switch in
	/// createMeshFromTerrain reads it.
	/// </summary>
	public enum AnchorPoint  {
		TopLeft,
		TopHalf,
		TopRight,
		RightHalf,
		BottomRight,
		BottomHalf,
		BottomLeft,
		LeftHalf,
		Center
	}

	/// <summary>
	/// In the shown code this only picks the H or V letter in the generated path string.
	/// </summary>
	public enum Orientation {
		Horizontal,
		Vertical
	}

	/// <summary>
	/// Keeps only the direction of surfacePos and scales it to radius plus height. For example,
	/// (3,4,0) with radius 10 and height 2 gives (7.2,9.6,0).
	/// </summary>
	public static Vector3 SurfaceVectorToCoordinates(Vector3 surfacePos,float radius,float height) {
		Vector3 norm = surfacePos;
		norm.Normalize();
		return (norm*(radius+height));
	}

	/// <summary>
	/// Create a Mesh in width, length with widthSegments, lengthSegments.
	/// Origin is at the bottom left hand corner.
	/// </summary>
	/// <returns>The mesh.</returns>
	public GameObject createPlanetFromTerrain(Terrain terrain,Vector3 relativeCenter,Vector3 dx,Vector3 dy) {
		relativeCenter *= .5f; // we're currently using a plane whose coords go from 0-1.. make it -.5 - .5 manually

		// A resolution of n gives n samples per side and n-1 cells. For example, 513 gives 512
		// segments and 263169 vertices, which later forces 32-bit indices.
		int n = terrain.terrainData.heightmapResolution;
		int n1 = n-1;
		widthSegments = n1;
		lengthSegments = n1;
		anchor = AnchorPoint.BottomLeft;
		float[,] terrain_heights = terrain.terrainData.GetHeights(0,0,n,n);

		// GetHeights returns normalized 0..1 values, so heights here range from 0 to half the
		// terrain's y size.
		yCoef = terrain.terrainData.size.y/2;
		xzCoef = terrain.terrainData.size.x;

		var holder = new GameObject();
		holder.name = terrain.name;

		string anchorName = "C";
		Vector2 _anchorOffset = Vector2.zero;

		MeshFilter mf;
		mf = (MeshFilter)holder.AddComponent (typeof(MeshFilter));
		holder.AddComponent (typeof(MeshRenderer));

		string path = holder.name+widthSegments+"x"+lengthSegments+"W"+width+"L"+length+((orientation == Orientation.Horizontal)? "H":"V")+anchorName+".asset";

		Mesh m = new Mesh ();
		m.name = holder.name;
		int hCount = (widthSegments+1);
		int vCount = (lengthSegments+1);
		int numTriangles = (widthSegments * lengthSegments)*6;
		if (twoSided) {
			numTriangles*=2;
		}
		int numVertices = hCount*vCount;

		Vector3[] vertices = new Vector3[numVertices];
		Vector2[] uvs = new Vector2[numVertices];
		int[] triangles = new int[numTriangles];
		Vector4[] tangents = new Vector4[numVertices];
		Vector4 _tangent = new Vector4(1f, 0f, 0f, -1f);

		int index = 0;
		float uvFactorX = 1.0f/n1;
		float uvFactorY = 1.0f/n1;
		// This equals 2·size.x/π. For example, size.x 1000 gives a radius of about 636.6.
		float radius = xzCoef * 4f/Mathf.PI / 2;

		for(int y = 0; y < n; y++) {
			for (int x = 0; x < n; x++) {
				// The heights array is indexed row first, so y selects the row and x the column.
				float yh = terrain_heights[y,x]*yCoef;

				index = n*y + x;

				// x and y run from 0 to n1, and n1/2 is integer division. With n1 512, x 0 gives
				// -0.5·dx and x 512 gives +0.5·dx, so the patch spans one dx by one dy around
				// relativeCenter before it is projected onto the sphere.
				var relativePoint = relativeCenter + dx/n1*(x-n1/2) + dy/n1*(y-n1/2);

				vertices[index] = SurfaceVectorToCoordinates(relativePoint,radius,yh);

				tangents[index] = _tangent;
				uvs[index] = new Vector2(x*uvFactorX, y*uvFactorY);
			}
		}
		index = 0;
		// Cell (x,y) has corner a = y*hCount+x and builds triangles (a, a+hCount, a+1) and
		// (a+hCount, a+hCount+1, a+1). For example, with hCount 3, cell (0,0) gives 0,3,1 and
		// 3,4,1.
		for (int y = 0; y < lengthSegments; y++) {
			for (int x = 0; x < widthSegments; x++) {
				triangles[index] = (y*hCount) + x;
				triangles[index+1] = ((y+1)*hCount) + x;
				triangles[index+2] = (y*hCount) + x + 1;

				triangles[index+3] = ((y+1)*hCount) + x;
				triangles[index+4] = ((y+1)*hCount) + x + 1;
				triangles[index+5] = (y*hCount) + x + 1;
				index += 6;
			}

			// The back faces repeat each cell of this row with reversed winding, so the surface
			// also renders from below. They fill the second half of the doubled triangle count.
			if (twoSided) {
				for (int x = 0; x < widthSegments; x++) {
					triangles[index] = (y*hCount) + x;
					triangles[index+1] = (y*hCount) + x + 1;
					triangles[index+2] = ((y+1)*hCount) + x;

					triangles[index+3] = ((y+1)*hCount) + x;
					triangles[index+4] = (y*hCount) + x + 1;
					triangles[index+5] = ((y+1)*hCount) + x + 1;
					index += 6;
				}
			}
		}
		// 16-bit indices can address at most 65535 vertices, so larger grids need UInt32.
		if (numVertices > 65535) {
			m.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
		}
		// Vertices must be assigned before triangles, because Unity checks the triangle indices
		// against the current vertex count. Normals are recalculated afterwards from the finished
		// triangles.
		m.vertices = vertices;
		m.uv = uvs;
		m.triangles = triangles;
		m.tangents = tangents;
		m.RecalculateNormals();

		mf.sharedMesh = m;

		m.RecalculateBounds();

		return holder;
	}

	/// <summary>
	/// Create a Mesh in width, length with widthSegments, lengthSegments.
	/// Origin is at the bottom left hand corner.
	/// </summary>
	/// <returns>The mesh.</returns>
	public GameObject createMeshFromTerrain(Terrain terrain) {
		int n = terrain.terrainData.heightmapResolution;
		int n1 = n-1;
		widthSegments = n1;
		lengthSegments = n1;
		anchor = AnchorPoint.BottomLeft;
		float[,] terrain_heights = terrain.terrainData.GetHeights(0,0,n,n);

		// The flat mesh uses the full terrain height, unlike the planet builder, which halves it.
		yCoef = terrain.terrainData.size.y;
		xzCoef = terrain.terrainData.size.x;

		var holder = new GameObject();
		holder.name = terrain.name;

		string anchorName = "";
		Vector2 _anchorOffset = Vector2.zero;

		// anchor was just set to BottomLeft, so this switch takes that case and yields an offset
		// of (-width/2, -length/2).
		switch (anchor) {
		case AnchorPoint.TopLeft:
			_anchorOffset = new Vector2(-width/2f,length/2f);
			anchorName = "TL";
			break;
		case AnchorPoint.TopHalf:
			_anchorOffset = new Vector2(0,length/2f);
			anchorName = "TH";
			break;
		case AnchorPoint.TopRight:
			_anchorOffset = new Vector2(width/2f,length/2f);
			anchorName = "TR";
			break;
		case AnchorPoint.RightHalf:
			_anchorOffset = new Vector2(width/2f,0);
			anchorName = "RH";
			break;
		case AnchorPoint.BottomRight:
			_anchorOffset = new Vector2(width/2f,-length/2f);
			anchorName = "BR";
			break;
		case AnchorPoint.BottomHalf:
			_anchorOffset = new Vector2(0,-length/2f);
			anchorName = "BH";
			break;
		case AnchorPoint.BottomLeft:
			_anchorOffset = new Vector2(-width/2f,-length/2f);
			anchorName = "BL";
			break;
		case AnchorPoint.LeftHalf:
			_anchorOffset = new Vector2(-width/2f,0);
			anchorName = "LH";
			break;
		case AnchorPoint.Center:
		default:
			_anchorOffset = Vector2.zero;
			anchorName = "C";
			break;
		}

		MeshFilter mf;
		mf = (MeshFilter)holder.AddComponent (typeof(MeshFilter));
		holder.AddComponent (typeof(MeshRenderer));

		string path = holder.name+widthSegments+"x"+lengthSegments+"W"+width+"L"+length+((orientation == Orientation.Horizontal)? "H":"V")+anchorName+".asset";

		Mesh m = new Mesh ();
		m.name = holder.name;
		int hCount = (widthSegments+1);
		int vCount = (lengthSegments+1);
		int numTriangles = (widthSegments * lengthSegments)*6;
		if (twoSided) {
			numTriangles*=2;
		}
		int numVertices = hCount*vCount;

		Vector3[] vertices = new Vector3[numVertices];
		Vector2[] uvs = new Vector2[numVertices];
		int[] triangles = new int[numTriangles];
		Vector4[] tangents = new Vector4[numVertices];
		Vector4 _tangent = new Vector4(1f, 0f, 0f, -1f);

		int index = 0;
		float uvFactorX = 1.0f/widthSegments;
		float uvFactorY = 1.0f/lengthSegments;
		// With width and length 1 the grid spans the terrain's x and z size. Example: size.x 1000
		// and 512 segments give a spacing of about 1.953.
		float scaleX = width/widthSegments * xzCoef;
		float scaleY = length/lengthSegments * terrain.terrainData.size.z;

		// The float counters are floored back to ints to index the heightmap. index advances row
		// by row, matching the layout that the triangle loop assumes.
		for(float y = 0.0f; y < vCount; y++) {
			for (float x = 0.0f; x < hCount; x++) {
				float yh = terrain_heights[Mathf.FloorToInt(y),Mathf.FloorToInt(x)]*yCoef;
				// The -width/2 and -length/2 terms cancel against the BottomLeft offset. With
				// width 1, -0.5 - (-0.5) is 0, so the first vertex sits at the origin and the grid
				// extends along +x and +z.
				vertices[index] = new Vector3((x*scaleX) - width/2f - _anchorOffset.x,yh,(y*scaleY) - length/2f - _anchorOffset.y);
				tangents[index] = _tangent;
				uvs[index++] = new Vector2(x*uvFactorX, y*uvFactorY);
			}
		}
		index = 0;
		for (int y = 0; y < lengthSegments; y++) {
			for (int x = 0; x < widthSegments; x++) {
				triangles[index] = (y*hCount) + x;
				triangles[index+1] = ((y+1)*hCount) + x;
				triangles[index+2] = (y*hCount) + x + 1;

				triangles[index+3] = ((y+1)*hCount) + x;
				triangles[index+4] = ((y+1)*hCount) + x + 1;
				triangles[index+5] = (y*hCount) + x + 1;
				index += 6;
			}

			if (twoSided) {
				for (int x = 0; x < widthSegments; x++) {
					triangles[index] = (y*hCount) + x;
					triangles[index+1] = (y*hCount) + x + 1;
					triangles[index+2] = ((y+1)*hCount) + x;

					triangles[index+3] = ((y+1)*hCount) + x;
					triangles[index+4] = (y*hCount) + x + 1;
					triangles[index+5] = ((y+1)*hCount) + x + 1;
					index += 6;
				}
			}
		}
		if (numVertices > 65535) {
			m.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
		}
		m.vertices = vertices;
		m.uv = uvs;
		m.triangles = triangles;
		m.tangents = tangents;
		m.RecalculateNormals();

		mf.sharedMesh = m;

		m.RecalculateBounds();

		return holder;
	}
}
