/*
 * Generates an endless strip of terrain tiles along world z, ahead of the main camera. Start sets
 * the first start point just left of the view and picks a random start height. Each Update adds
 * tiles until the last tile's far end passes the camera's right edge plus a tolerance. AddTile
 * builds one mesh per tile and spawns rocks now and then. Each tile starts at the z and height
 * where the previous tile ended, so the surface stays continuous.
 */
using UnityEngine;

public class CreateMesh : MonoBehaviour {

	public GameObject flagPrefab;
	public GameObject rockPrefab;
	public GameObject tilePrefab;
	
	public Vector2 tileWidthRange;				//x = min width, y = max width
	public Vector2 tileDepthRange;
	public Vector2 yTopRange;					//x = min and y = max
	public float yBottom;	
	
	private float lastTileEndHeight;
	private float lastHorizontalPoint;
	private int numTiles;
	
	public float camHorizontalTolerance;
	
	private Vector3 camRightEdge;
	
	private Camera cam;
	private Transform camT;
	
	// Use this for initialization
	void Start () {
		cam = Camera.main;
		camT = cam.transform;
	
		// The viewport depth is taken from the camera's x position. Subtracting the tolerance
		// starts the first tile slightly past the left edge.
		lastHorizontalPoint = cam.ViewportToWorldPoint(new Vector3(0, 0, camT.position.x)).z - camHorizontalTolerance;
		this.lastTileEndHeight = Random.Range(this.yTopRange.x, yTopRange.y);
	}
	
	void AddTile() {
		float tileWidth = Random.Range(tileWidthRange.x, tileWidthRange.y);
		
		// The object sits at height yBottom while the mesh tops are at the yTop values, so the
		// world top height is yBottom plus yTop.
		Vector3 tilePos = new Vector3(camT.position.x - tileDepthRange.x, this.yBottom, this.lastHorizontalPoint);
		GameObject newTileGo = Instantiate(tilePrefab, tilePos, Quaternion.identity) as GameObject;
		
		float thisTileYTop = Random.Range(this.yTopRange.x, yTopRange.y);
		float lastTileYTop = lastTileEndHeight;
		
		Vector3[] vertices = new Vector3[6];
		Vector2[] uv = new Vector2[vertices.Length];
		int vertexIdx = 0;
		
		// Triangles 0-3-1 and 1-3-4 form the sloped top between the back and front edges.
		// Triangles 1-4-2 and 2-4-5 form the front face down to yBottom.
		int[] tri = new int[]{
			    0, 3, 1,
				1, 3, 4,
				1, 4, 2,
				2, 4, 5 } ;
				
		Vector3 vertex = Vector3.zero;
		
		// Vertices 0 to 2 form the start cross-section at the previous tile's end height, which
		// joins this tile to it.
		vertices[vertexIdx++] = new Vector3(-(this.tileDepthRange.y - this.tileDepthRange.x), lastTileYTop, 0);
		vertices[vertexIdx++] = new Vector3(0, lastTileYTop, 0);
		vertices[vertexIdx++] = new Vector3(0, this.yBottom, 0);
				
		vertices[vertexIdx++] = new Vector3(-(this.tileDepthRange.y - this.tileDepthRange.x), thisTileYTop, tileWidth);
		vertices[vertexIdx++] = new Vector3(0, thisTileYTop, tileWidth);
		vertices[vertexIdx++] = new Vector3(0, this.yBottom, tileWidth);		
		
		Mesh mesh = new Mesh();
		
		mesh.vertices = vertices;
		mesh.triangles = tri;
				
		for(int i = 0; i < vertices.Length; i++){
			vertex = vertices[i];
			// With width 20 and a top of 5, vertex 4 gets uv (0.2, 0.05), so the texture tiles
			// every 100 units.
			uv[i] = new Vector2(vertex.z / 100f, vertex.y / 100f);
		}
		mesh.uv = uv;

		mesh.RecalculateNormals();
		
		MeshFilter meshFilter = newTileGo.GetComponent<MeshFilter>();
		meshFilter.mesh = mesh;
		
		MeshCollider mc = newTileGo.GetComponent<MeshCollider>();
		mc.sharedMesh = mesh;
		
		this.lastHorizontalPoint = tilePos.z + tileWidth;
		this.lastTileEndHeight = thisTileYTop;
		
		numTiles++;
		
		// The divisor is a new random integer from 15 to 34 for each tile. For example, tile 30
		// spawns a rock when 15 is drawn.
		if(this.numTiles % Random.Range(15, 35) == 0) {
			// Make a location to spawn the rock, put it in the middle-ish
			Vector3 rockLoc = Vector3.zero;
			
			rockLoc.x = tilePos.x - (this.tileDepthRange.y - this.tileDepthRange.x) + 4.9f;
			rockLoc.y = (lastTileYTop + thisTileYTop) / 2 + this.yBottom;
			rockLoc.z = tilePos.z + tileWidth / 2;
			
			SpawnRock(rockLoc);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		camRightEdge = cam.ViewportToWorldPoint(new Vector3(1, 0, camT.position.x));
		
		while(this.lastHorizontalPoint - camHorizontalTolerance < camRightEdge.z)
		{
			this.AddTile();
		}
	}
	
	void SpawnRock(Vector3 pos) {
		print("Rock spawned " + Time.time.ToString());
		Instantiate(rockPrefab, pos, rockPrefab.transform.rotation);
	}
}
