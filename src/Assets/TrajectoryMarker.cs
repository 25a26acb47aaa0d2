/*
 * Draws a predicted rocket path as 16 marker objects plus a ribbon mesh, all held in static state.
 * InitTrajectoryProjection must run before any other method, since each of them dereferences the
 * markers and the mesh. ManualUpdate steps a copy of the rocket state forward with
 * Rocket.CalculateNewState and places a marker at each sample. Game, launch and launcher events
 * hide everything, and the Enabled flag decides whether ManualUpdate draws at all.
 */
using UnityEngine;

public class TrajectoryMarker
{
	private const int NUM_MARKERS = 16;
	private static GameObject[] Markers = new GameObject[NUM_MARKERS];
	private static bool[] isOn = new bool[NUM_MARKERS];
	private static bool Enabled = false;
	
	public static bool isEnabled
	{
		get
		{
			return Enabled;
		}
	}
	
	private static MeshFilter _VectorMarker;
	/// <summary>
	/// The ribbon has 15 segments of 6 unshared vertices (two triangles) each, which gives 90
	/// entries.
	/// </summary>
	private static Vector3[] _Points = new Vector3[90];
	private static Vector2[] _UVs = new Vector2[90];
	private static int[] _Tris = new int[90];
	
	public static void InitTrajectoryProjection(GameObject marker_archetype, GameObject line_archetype)
	{
		for(int i = 0; i < NUM_MARKERS; ++i)
		{
			Markers[i] = Object.Instantiate(marker_archetype) as GameObject;
			Markers[i].renderer.enabled = false;
			isOn[i] = false;
		}
		
		_VectorMarker = (Object.Instantiate(line_archetype, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<MeshFilter>();
		int t = 0;
		
		// segment_size is 15/225, which is 1/15, so u runs from 0 to 1 along the ribbon. v is 1 on
		// one edge and 0 on the other, and each triangle index simply equals its vertex index.
		for(int i = 0; i < 15; ++i)
		{
			float segment_size = 15 / 225.0f;
			_Tris[t] = t;
			_UVs[t++] = new Vector2 (i * segment_size, 1);
			_Tris[t] = t;
			_UVs[t++] = new Vector2 (i * segment_size, 0);
			_Tris[t] = t;
			_UVs[t++] = new Vector2 ((i + 1) * segment_size, 0);
			_Tris[t] = t;
			_UVs[t++] = new Vector2 (i * segment_size, 1);
			_Tris[t] = t;
			_UVs[t++] = new Vector2 ((i + 1) * segment_size, 0);
			_Tris[t] = t;
			_UVs[t++] = new Vector2 ((i + 1) * segment_size, 1);
		}
	}
	
	public static void ManualUpdate(Vector2 pos, Vector2 vel, Rocket instance)
	{
		int i = 0;
		int t;
		float dir_reverser = 0;
		
		if(!Enabled) return;
		
		for(; i < NUM_MARKERS; ++i)
		{
			if(GameLogic.IsInsidePlanet(pos))
			{
				// After the path enters the planet, the segment leading in and every later segment
				// have their vertices copied onto earlier ones, so their triangles have zero area.
				// The remaining markers are hidden. If the very first sample is inside, everything
				// collapses to the origin.
				while(i < NUM_MARKERS)
				{
					if(i == 0)
					{
						_Points[0] = Vector3.zero;
						_Points[1] = Vector3.zero;
						_Points[3] = Vector3.zero;
					}
					else
					{
						t = i * 6;
						_Points[t - 4] = _Points[t-5];
						_Points[t - 2] = _Points[t-5];
						_Points[t - 1] = _Points[t-3];
						
						if(i < 15)
						{
							_Points[t] = _Points[t-1];
							_Points[t+1] = _Points[t-2];
							_Points[t+3] = _Points[t-1];
						}
					}
					
					isOn[i] = false;
					Markers[i++].renderer.enabled = false;
				}
				break;
			}
			
			isOn[i] = true;
			if(Enabled)
			{
				Markers[i].transform.position = pos;
			
				float temp;
				Vector2 dir;
				if(i == 0)
				{
					// Rotates the scaled velocity by -90 degrees to get a half-width offset. For
					// example, vel (3,0) becomes (0.1,0) and then (0,-0.1), so the ribbon is 0.2
					// wide across the direction of travel.
					dir = vel.normalized * 0.1f;
					temp = dir.y;
					dir.y = -dir.x;
					dir.x = temp;
					
					_Points[0] = new Vector3 (pos.x + dir.x, pos.y + dir.y, 1);
					_Points[1] = new Vector3 (pos.x - dir.x, pos.y - dir.y, 1);
					_Points[3] = new Vector3 (pos.x + dir.x, pos.y + dir.y, 1);
				}
				else
				{
					dir = vel.normalized * 0.1f;
					temp = dir.y;
					dir.y = -dir.x;
					dir.x = temp;
					// With t = 6i, indices t-4, t-2 and t-1 end segment i-1, while t, t+1 and t+3
					// start segment i. Sample 15 only ends segment 14.
					t = i * 6;
					_Points[t - 4] = new Vector3 (pos.x - dir.x, pos.y - dir.y, 1);
					_Points[t - 2] = new Vector3 (pos.x - dir.x, pos.y - dir.y, 1);
					_Points[t - 1] = new Vector3 (pos.x + dir.x, pos.y + dir.y, 1);
				
					if(i < 15)
					{
						_Points[t] = new Vector3 (pos.x + dir.x, pos.y + dir.y, 1);
						_Points[t + 1] = new Vector3 (pos.x - dir.x, pos.y - dir.y, 1);
						_Points[t + 3] = new Vector3 (pos.x + dir.x, pos.y + dir.y, 1);
					}
				}
			}

			// 25 steps of 0.015 place successive markers 0.375 time units apart, and dir_reverser
			// carries over between steps.
			for(t = 0; t < 25; ++t)
			{
				Rocket.CalculateNewState(ref pos, ref vel, ref dir_reverser, instance, 0.015f, true); 
			}

		}
		// Vertices are assigned before triangles because Unity checks triangle indices against the
		// current vertex count.
		_VectorMarker.mesh.Clear();
		_VectorMarker.mesh.vertices = _Points;
		_VectorMarker.mesh.uv = _UVs;
		_VectorMarker.mesh.triangles = _Tris;
		_VectorMarker.renderer.enabled = true;
	}
	
	public static void NotifyGameStart()
	{
		for(int i = 0; i < NUM_MARKERS; ++i)
		{
			isOn[i] = false;
			Markers[i].renderer.enabled = false;
		}
		_VectorMarker.gameObject.renderer.enabled = false;
		Enabled = true;
	}

	/// <summary>
	/// Hides the markers and the ribbon but leaves Enabled set, so the next ManualUpdate draws them
	/// again.
	/// </summary>
	public static void NotifyLaunch(Rocket instance)
	{
		for(int i = 0; i < NUM_MARKERS; ++i)
		{
			isOn[i] = false;
			Markers[i].renderer.enabled = false;
		}
		_VectorMarker.gameObject.renderer.enabled = false;
	}
	
	public static void NotifyLauncherOff(RocketLauncher instance)
	{
		for(int i = 0; i < NUM_MARKERS; ++i)
		{
			isOn[i] = false;
			Markers[i].renderer.enabled = false;
		}
		_VectorMarker.gameObject.renderer.enabled = false;
	}
	
	public static void NotifyGameOver()
	{
		Debug.Log("Game over");
		for(int i = 0; i < NUM_MARKERS; ++i)
		{
			isOn[i] = false;
			Markers[i].renderer.enabled = false;
		}
		Enabled = false;
		_VectorMarker.gameObject.renderer.enabled = false;
	}
	
	public static void Enable()
	{
		Enabled = true;
	}
	
	public static void Disable()
	{
		Enabled = false;
		for(int i = 0; i < NUM_MARKERS; ++i)
		{
			Markers[i].renderer.enabled = false;
		}
		_VectorMarker.gameObject.renderer.enabled = false;
	}
}
