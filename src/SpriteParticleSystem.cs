using UnityEngine;

/// <summary>
/// Pools numberOfParticles child SpriteRenderers and animates them by hand. Inactive sprites are
/// unspawned or dead.
/// </summary>
public class SpriteParticleSystem : MonoBehaviour 
{
	public Sprite sprite; //This will allow for setting the sprite in the Unity designer

	public int numberOfParticles = 50; //It's probably not advisable to modify this to high numbers. Keep below a few hundred.May cause issues

	public float lifetime = 1;

	public float speed = 1;

	public float minSize = 1; //minimum size of a single particle
	public float maxSize = 1; //maximum size of a single particle

	public float minRotationOverTime = 0; //minimum rotation a pariclce will rotate over its lifetime (always linerarly)
	public float maxRotationOverTime = 0; //maximum rotation a pariclce will rotate over its lifetime (always linerarly)

	public AnimationCurve speedOverTime; // curves defining how the speed, size, and color should ebb and flow in magnitude as the paritlcle ages
	public AnimationCurve sizeOverTime;
	public Gradient colorOverTime;

	/// <summary>
	/// The spawn interval is 1 / particlesPerSecond, so 0 gives an infinite interval and no timed
	/// spawns.
	/// </summary>
	public int particlesPerSecond = 20; //how many particles to spawn per second. Must be mroe than 1!.
	
	public int particlesToSpawn = 50; //how many total particles to spawn

	public float spawnAngleMin;
	public float spawnAngleMax = 359;

	public int orderInLayer = 0;

	BetterList<SpriteRenderer> pSprites = new BetterList<SpriteRenderer>();

	Vector3[] pDirection; //direction parallel to the parent particle system. Each index corresponds to a particle in its Sprite transform.
	
	float[] pLifetime; //a tick-up timer for each particle: Each index correscponds to a particle in its Sprite transform.
	
	float[] pRotation;
	
	float[] pStartSize; // a start size for each particle, again by index

	public float playbackSpeed {get; set;}
	public bool isPlaying{ get{ return playing; } }

	bool playing;

	int particlesSpawned;
	float particleSpawnTimer;
	float particleSpawnInterval;

	void Awake () 
	{
		playbackSpeed = 1;

		Setup();
	}

	void Update()
	{
		if(playing)
		{
			float delta = Time.deltaTime * playbackSpeed;

			bool particleEmitEnded = true;
			
			// Assumes the pool size equals numberOfParticles. Changing the count without Play or
			// Setup breaks indexing.
			for (int i = 0; i < numberOfParticles; i++)
			{
				if(pSprites[i].gameObject.activeSelf) //if this sprite is inactive, it hasnt been spawned yet
				{
					pLifetime [i] += delta;

					float normalizedLifetime = pLifetime [i] / lifetime;

					if (normalizedLifetime > 1) 
					{
						SceneToolbox.SetActive(pSprites[i].gameObject, false);
					}
					else
					{
						//update live particles
						float frameSpeed = speed * speedOverTime.Evaluate(normalizedLifetime);
						float frameSize = pStartSize[i] * sizeOverTime.Evaluate(normalizedLifetime);
						Color frameColor = colorOverTime.Evaluate(normalizedLifetime);
						
						
						pSprites[i].transform.localPosition += frameSpeed * pDirection[i] * delta;
						pSprites [i].transform.localScale = new Vector3 (frameSize, frameSize, 1);
						// The angle is absolute rather than incremental, interpolated from 0 to
						// pRotation over the lifetime.
						pSprites[i].transform.rotation = Quaternion.Euler(0, 0, Mathf.Lerp(0, pRotation[i], normalizedLifetime));
						pSprites[i].color = frameColor;
					}


					
					// Any active particle keeps playing true. Playback stops on the first frame
					// with none active.
					if (particleEmitEnded) 
					{
						particleEmitEnded = false;
					}
				}
			}

			//spawn code
			if(particlesSpawned < particlesToSpawn)
			{
				// delta already includes playbackSpeed, so the spawn timer scales linearly with
				// it.
				particleSpawnTimer += delta;

				if(particleSpawnTimer > particleSpawnInterval)
				{
					particleSpawnTimer = 0;

					//default to 1 particle per tick, unless the particle interval is less than the frame rate
					int numToSpawnThisFrame = 1;

					// Example: an interval of 0.01 and a delta of 0.033 spawns 3 this tick. The
					// leftover time is discarded when the timer resets.
					if(particleSpawnInterval < delta) 
					{
						//we spawn more than 1 particle per frame, so calculate how much 
						numToSpawnThisFrame = (int)(delta / particleSpawnInterval);
					}

					for(int i = 0; i < numToSpawnThisFrame && particlesSpawned < particlesToSpawn; i++)
					{
						// Slots are filled in spawn order, so a pool index is never reused within
						// one Play.
						SpawnParticle(particlesSpawned);
					}
				}
			}

			
			if (particleEmitEnded)
			{
				playing = false;
			}
		}
	}



	//public interface for playing this particle system

	public void Play()
	{
		Setup();
		Stop();

		playing = true;
		particlesSpawned = 0;

		// Integer particlesPerSecond is converted to a float interval here. Example: 20 per second
		// gives 0.05 s.
		particleSpawnInterval = 1f / particlesPerSecond;

		// Clamping is permanent; it rewrites the public field.
		if(particlesToSpawn > numberOfParticles)
		{
			particlesToSpawn = numberOfParticles;
		}

		// The first particle appears immediately instead of waiting one interval.
		SpawnParticle(0);
	}


	public void Stop()
	{
		playing = false;

		//reset lifetimes
		for(int i = 0; i < pSprites.size; i++)
		{
			if(i < pLifetime.Length)
			{
				pLifetime[i] = 0;
			}
			SceneToolbox.SetActive(pSprites[i].gameObject, false);
		}
	}



	public void ChangeSprite(Sprite newSprite)
	{
		sprite = newSprite;

		for (int i = 0; i < pSprites.size; i++)
		{
			pSprites[i].sprite = newSprite;
		}
	}



	void SpawnParticle(int particleIndex)
	{
		float angle = Random.Range(spawnAngleMin, spawnAngleMax);
		float angleInRadians = Mathf.Deg2Rad * angle;
		
		pDirection[particleIndex] = new Vector3(Mathf.Cos(angleInRadians), Mathf.Sin(angleInRadians), 0);
		
		pStartSize[particleIndex] = Random.Range(minSize, maxSize);

		pRotation[particleIndex] = Random.Range(minRotationOverTime, maxRotationOverTime);

		// Each index is offset slightly along z so overlapping sprites keep a stable draw order.
		pSprites[particleIndex].transform.position = transform.position + particleIndex * -0.0001f * Vector3.forward;
		
		float frameSize = pStartSize[particleIndex] * sizeOverTime.Evaluate(0);
		
		pSprites[particleIndex].transform.localScale = new Vector3(frameSize, frameSize, 1);
		
		SceneToolbox.SetActive(pSprites[particleIndex].gameObject, true);
		pSprites[particleIndex].color = colorOverTime.Evaluate(0);


		particlesSpawned ++;
	}




	//sets up the particle sprite systems, init variables
	void Setup()
	{
		//in editor time, destroy sr if theyre there
		if(!Application.isPlaying)
		{
			// After editor cleanup pSprites is null, and the play-mode branch below would
			// dereference it.
			if(pSprites != null)
			{
				for (int i = 0; i < pSprites.size; i++)
				{
					DestroyImmediate(pSprites[i].gameObject);
				}

				pSprites = null;
			}
		}
		else
		{	//if we don't have enough particle sprites, make some more!
			// The per-particle arrays are reallocated on resize. Existing sprites are kept, and
			// new ones are added only above the current count.
			if (pSprites == null || pSprites.size != numberOfParticles) 
			{
				pDirection = new Vector3[numberOfParticles];
				pStartSize = new float[numberOfParticles];
				pLifetime = new float[numberOfParticles];
				pRotation = new float[numberOfParticles];
				
				for (int i = 0; i < numberOfParticles; i++) 
				{
					if (i > pSprites.size - 1) 
					{
						GameObject go = new GameObject("Part_" + i);
						go.layer = gameObject.layer;
						
						SpriteRenderer sr =  go.AddComponent<SpriteRenderer>();
						sr.sprite = sprite;
						sr.transform.parent = transform;
						
						sr.sortingOrder = orderInLayer;
						
						pSprites.Add(sr);
					}

					SceneToolbox.SetActive(pSprites[i].gameObject, false);
				}	
			}
		}
	}
}
