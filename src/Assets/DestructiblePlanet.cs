/*
 * Keeps a writable copy of a planet texture that impacts carve holes into, and answers distance
 * queries against radii taken from world origin. Awake copies the pixels, builds a 50x50 disc
 * mask, derives squared radii from the colliders and registers with GameLogic. ImpactNotify looks
 * for an opaque pixel under the impact circle, clears a disc there and raises _hasChanged.
 * LateUpdate then uploads the texture and swaps in a new sprite. Reset restores the original
 * pixels.
 */
using UnityEngine;

public class DestructiblePlanet : MonoBehaviour
{
	public SpriteRenderer	MainRenderer;
	public Texture2D		MainTexture;
	public GameObject		Atmosphere = null;
	public GameObject		MainCollision = null;
	public float			HeatRadius;
	
	private SpriteRenderer	MyRenderer;
	private Texture2D		MyTexture;
	private bool			_hasChanged;
	
	private float 			AtmosphereRadius_sq;
	private float			MyRadius_sq;
	private float			HighOrbitRadius_sq;
	private float			MyHeatRadius_sq;
	
	public float			RadiusSquared
	{
		get
		{
			return MyRadius_sq;
		}
	}
	
	/// <summary>
	/// Holds 0 inside a radius-25 circle and 1 outside it, so multiplying it into alpha clears a
	/// disc; cell (25,25) gets 0, while corner (0,0) gives 1250 &gt; 625 and gets 1.
	/// </summary>
	private float[]	 Mask = new float[2500];
	
	private void Awake()
	{
		MyRenderer = MainRenderer;
		MyTexture = new Texture2D(MainTexture.width, MainTexture.height, TextureFormat.ARGB32, false);
		MyTexture.SetPixels(MainTexture.GetPixels(0));
		
		int i = 0;
		for(int y = 0; y < 50; ++y)
		{
			for(int x = 0; x < 50; ++x)
			{
				if((x - 25) * (x - 25) + (y - 25) * (y - 25) <= 625)
					Mask[i] = 0.0f;
				else Mask[i] = 1.0f;
			
				i++;
			}
		}
		
		/*  Establish radii of atmosphere, main collider, and original sprite
			--  Atmosphere is a trigger collider
			--  Main collider is a non-trigger collider
			--	Original sprite is used to determine the "high rbit" zone
			--		that should not be connected by guide maps
			*/
		CircleCollider2D temp_collider;
		temp_collider = Atmosphere.collider2D as CircleCollider2D;
		if(temp_collider != null)
		{
			// Scaled by the larger axis; HighOrbitRadius_sq holds the plain atmosphere radius
			// until it is squared below.
			AtmosphereRadius_sq = temp_collider.radius * Mathf.Max(Atmosphere.transform.lossyScale.x, Atmosphere.transform.lossyScale.y);
			HighOrbitRadius_sq = AtmosphereRadius_sq;
			AtmosphereRadius_sq *= AtmosphereRadius_sq;
		}
		temp_collider = MainCollision.collider2D as CircleCollider2D;
		if(temp_collider != null)
		{
			MyRadius_sq = temp_collider.radius * Mathf.Max(MainCollision.transform.lossyScale.x, MainCollision.transform.lossyScale.y);
			// Moves the high orbit outward by 1.5 times the gap between atmosphere and planet; for
			// radii 3 and 2 it gives 3 + 1 × 1.5 = 4.5, squared to 20.25.
			HighOrbitRadius_sq += (HighOrbitRadius_sq - MyRadius_sq) * 1.5f;
			MyRadius_sq *= MyRadius_sq;
		}
		HighOrbitRadius_sq *= HighOrbitRadius_sq;
		
		MyHeatRadius_sq = HeatRadius * HeatRadius;
		
		GameLogic.RegisterPlanet(this);
	}
	
	public bool ImpactNotify(Vector3 position, Vector2 direction, float radius, Vector3 origin, bool hit_by_rocket)
	{	
		int r2, x, y, width, height, i;
		// Uses 100 pixels per world unit, with world origin at pixel 256; position (1,0) and
		// radius 0.1 give r = 10, x = 346, width 20.
		int r = (int)(radius * 100);
		r2 = r * r;
		
		Vector2 p = new Vector2(position.x, position.y);
		x = (int)(256.0f + (p.x - radius) * 100);
		width = 2 * r;
		y = (int)(256.0f + (p.y - radius) * 100);
		height = 2 * r;
		
		Color[] M = MyTexture.GetPixels(x, y, width, height);
		int M_idx = 0;
		
		for(i = 0; i < height; ++i)
		{
			for(int j = 0; j < width; ++j)
			{	
				// Only a fully opaque pixel inside the impact circle counts; the first one found
				// carves and returns.
				if(((i - r) * (i - r) + (j - r) * (j - r)) <= r2 && M[M_idx].a == 1)
				{
					// The carve area is 50x50 around the impact point, clipped at 0 and at 512.
					x = Mathf.Max((int)(256 + p.x*100-25), 0);
					y = Mathf.Max((int)(256 + p.y*100-25), 0);
					width = Mathf.Min (50, 512 - x);
					height = Mathf.Min (50, 512 - y);
					M = MyTexture.GetPixels(x, y, width, height);
					M_idx = 0;
					
					// This reuses i, which is safe only because the method returns straight after.
					for(i = 0; i < height; ++i)
					{
						for(int k = 0; k < width; ++k)
						{
							M[M_idx].a *= Mask[M_idx];
							M_idx++;
						}
					}
					
					MyTexture.SetPixels(x, y, width, height, M);
					// The upload is left to LateUpdate, so several hits in one frame cost a single
					// Apply.
					_hasChanged = true;
					GameLogic.NotifyPlanetHit(position, direction, origin, hit_by_rocket);
					
					return true;
				}
				M_idx++;
			}
		}
		return false;
	}
	
	public bool IsInHighOrbit(Vector2 position)
	{
		// All these queries measure from world origin, not from this object's transform.
		return (position.x * position.x + position.y * position.y >= HighOrbitRadius_sq);
	}
	
	public bool IsInAtmosphere(Vector2 position)
	{
		return (position.x * position.x + position.y * position.y <= AtmosphereRadius_sq);
	}
	
	public bool IsInsidePlanet(Vector2 position)
	{
		return (position.x * position.x + position.y * position.y <= MyRadius_sq);
	}
	
	public bool IsInsideHeatZone(Vector2 position)
	{
		return (position.x * position.x + position.y * position.y <= MyHeatRadius_sq);
	}
	
	public void Reset()
	{
		MyTexture.SetPixels(MainTexture.GetPixels(0));
		// This uploads at once and keeps the current sprite.
		MyTexture.Apply();
	}
	
	public void LateUpdate()
	{  
		if(_hasChanged)
		{
			MyTexture.Apply();
			Sprite old_sprite = MyRenderer.sprite;
			// The new sprite keeps the same rect, a centre pivot and 100 pixels per unit. The old
			// one is destroyed only if it was built on MyTexture, so the starting sprite is left
			// alone.
			MyRenderer.sprite = Sprite.Create(MyTexture, MyRenderer.sprite.rect, new Vector2(0.5f, 0.5f), 100.0f);
			if(old_sprite.texture == MyTexture)
				Destroy(old_sprite);
			_hasChanged = false;
		}
	}
}
