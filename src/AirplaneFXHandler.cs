using System.Collections;
using UnityEngine;

/// <summary>
/// Drives the plane's visual effects for PlayerController. Initialize must run first, because the
/// other members use the arrays and transforms it sets up.
/// </summary>
public class AirplaneFXHandler
{
    private PlayerController parent;
    private FXController fxLib;

	// reference to our airplane model
	private Transform airplaneTransform;
    // our airplane (we move the mesh too)
	private Transform airplaneMeshTransform;
	// materials of our airplane
	private Material[] airplaneMaterials;
	// transforms of our visual-airplane's jet-exhausts
	private Transform[] airplaneJetExhaustMeshes;
	// the current scale of each exhaust
	private float[] airplaneJetExhaustCurrentScale;
	// the scale each exhaust moves towards
	private float[] airplaneJetExhaustTargetScale;

    // all jets in a single particle system
	private ParticleSystem airplaneJetExhaustParticles;
	// emission rate of the exhaust particles
	private float jetExhaustParticleEmissionRate = 500;
	// speed at which the exhaust scales to its target-scale size
	private float jetExhaustScaleSpeed = 3;
	
	// speed-cone that shoots out the back (outside of exhaust)
	private Transform airplaneSpeedCone;

	// the default mesh scale of our airplane (used for some math)
	private float airplaneMeshStartScale = 1;
	
	//our speed-lines when ultra-fast
	private Transform speedlinesTransform;
	private ParticleSystem speedlinesParticles;

	// Which booster should we briefly animate? (The booster consumed by the JET movement)
	private int speedBoostersStart;
	/// <summary>
	/// -1 means no boost effect is running. CheckBoostFXBusy and GetBoostProgress test for this
	/// exact value.
	/// </summary>
	private float speedBoostTimestamp = -1;

	private Material speedConeMaterial;

	public void Initialize(PlayerController parent)
	{
        this.parent = parent;
		GameObject airplaneGO = GameObject.FindGameObjectWithTag("Player");
        fxLib = GameplayAccesPoint.Instance.fxController;

		if(airplaneGO == null)
			return;

		//Grab references to our main objects
		airplaneTransform = airplaneGO.transform;
		airplaneMeshTransform = airplaneTransform.FindChildRecursively("PaperPlane");
		// Kept so the exhaust scales can cancel the mesh's own scale (see UpdateExhaustScale).
		airplaneMeshStartScale = airplaneMeshTransform.localScale.x;
		airplaneMaterials = MaterialHelper.GetAllMaterials( airplaneMeshTransform.gameObject );
		// The booster count at a given moment is used as the index of the exhaust mesh that gets
		// the boost animation.
		speedBoostersStart = parent.boosterHandler.Boosters;

		// Load our visual-airplane effect
		GameObject go = (GameObject) MonoBehaviour.Instantiate(Resources.Load("SystemPrefabs/r_AirplaneSpeedVisuals"));
		Transform airplaneSpeedVisualsTransform = go.transform;
		
		// The prefab is placed on the plane before its children are reparented. Assigning a parent
		// keeps the world pose, so the prefab's offsets become offsets from the plane.
		airplaneSpeedVisualsTransform.position = airplaneTransform.position;
		airplaneSpeedVisualsTransform.rotation = airplaneTransform.rotation;
		
		// let's find our jet exhausts, among which are also the exhaust-particle and exhaust-mesh
		Transform airPlaneJetExhaustParticlesTransform = airplaneSpeedVisualsTransform.FindChildRecursively("r_JetExhaustParticles");
		// Exhaust particles and meshes follow the mesh, while the speed cone follows the plane
		// root.
		airPlaneJetExhaustParticlesTransform.parent = airplaneMeshTransform;
		airplaneSpeedCone = airplaneSpeedVisualsTransform.FindChildRecursively("r_SpeedCone");
		airplaneSpeedCone.parent = airplaneTransform;
		// Get the jet meshes
		airplaneJetExhaustMeshes = airplaneSpeedVisualsTransform.FindChildrenRecursively("r_JetExhaustMesh");
		// init a list of the currentScale
		airplaneJetExhaustCurrentScale = new float[airplaneJetExhaustMeshes.Length];
		airplaneJetExhaustTargetScale = new float[airplaneJetExhaustMeshes.Length];
		// now reassign them all to our plane mesh
		for( int i = 0; i < airplaneJetExhaustMeshes.Length; i++)
		{
			airplaneJetExhaustMeshes[i].parent = airplaneMeshTransform;
			// Exhausts start invisible and grow to full size, which takes 1/3 s of game time at
			// scale speed 3.
			airplaneJetExhaustCurrentScale[i] = 0;
			airplaneJetExhaustTargetScale[i] = 1;
		}
		
		// at the offstart we want zero exhaust
		if (airPlaneJetExhaustParticlesTransform != null)
		{
			airplaneJetExhaustParticles = airPlaneJetExhaustParticlesTransform.GetComponent<ParticleSystem>();
			if (airplaneJetExhaustParticles != null)
				airplaneJetExhaustParticles.emissionRate = 0;
		}
		
		// we want no speed-cone at the offstart
		if (airplaneSpeedCone != null)
		{
			airplaneSpeedCone.gameObject.SetActive(false);
			// This is a shared material, so the _Alpha written during a boost affects every
			// renderer that uses it.
			if (airplaneSpeedCone.renderer != null)
				speedConeMaterial = airplaneSpeedCone.renderer.sharedMaterial;
		}
		
		// lets load our speedlines
		if (airplaneGO != null)
		{
			// we need to determine all settings up-front so that the anchoring is applied properly (order matters)
			Vector3 startPos = airplaneGO.transform.position;
			GameObject speedLines = (GameObject) MonoBehaviour.Instantiate(Resources.Load("SystemPrefabs/r_Speedlines"), startPos, Quaternion.identity);
			
			if( speedLines != null){
				speedlinesTransform = speedLines.transform;
				
				speedlinesParticles = speedLines.GetComponentInChildren<ParticleSystem>();
				if( speedlinesParticles != null)
					speedlinesParticles.enableEmission = false;
			}
		}
		else Jets.LogWarning("airplaneGO not found");
	}

	/// <summary>
	/// Deactivates only the children of the exhaust meshes. Nothing in this class turns them back
	/// on.
	/// </summary>
	public void HideRocketFX()
	{
		for (int i = 0; i < airplaneJetExhaustMeshes.Length; i++)
		{
			Transform[] children = airplaneJetExhaustMeshes[i].GetChildren();
			foreach (Transform child in children)
			{
				child.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Starts the boost effect. The booster count after consumption picks which exhaust mesh gets
	/// the cone animation.
	/// </summary>
	public void ApplyConsumeBoosterFX()
	{
		speedBoostTimestamp = GameSpeedController.globalGameTime;
		speedBoostersStart = parent.boosterHandler.Boosters;
	}
	
	public void ApplyAddBoosterFX()
	{
		// Only slots below the current booster count are set to full size. Higher slots keep their
		// current target.
		for (int i = 0; i < parent.boosterHandler.Boosters; i++)
			SetExhaustTargetScale(i, 1);
	}

	public bool CheckBoostFXBusy() 
	{ return speedBoostTimestamp != -1; }

	public float GetBoostProgress()
	{
		// When idle this reports 1, the same as a finished effect.
		if (speedBoostTimestamp == -1) return 1;
		else return Mathf.Clamp01((GameSpeedController.globalGameTime - speedBoostTimestamp) / GlobalGameplaySettings.Values.SpeedBoost.SpeedBoostFXDuration);
	}

	/// <summary>
	/// Each call starts another blink coroutine on the parent.
	/// </summary>
	public void ApplyInvulnerability()
	{ parent.StartCoroutine(UpdateInvulnerableShaders()); }

    //Called by PlayerController.Update --> need for updating FX with game-time (not always exists)
	public void UpdateGameTime(float globalGameTime, float deltaGameTime)
	{
		// Order matters: UpdateExhaustScale runs after UpdateSpeedBoostFX and overwrites the
		// boosted exhaust's scale whenever its current scale is above zero.
		UpdateSpeedLines();
		UpdateSpeedBoostFX(globalGameTime, deltaGameTime);
		UpdateExhaustScale(deltaGameTime);
	}

	//UpdateSpeedLines out of UpdateFX-method, because we want it to be frame independent, as it is visual FX only
	void UpdateSpeedLines()
	{
		// position the speed-lines right and update its values
		if (airplaneTransform != null && speedlinesTransform != null)
		{
			// x and y are fixed; only z tracks the plane.
			Vector3 anchor = new Vector3(0, 3, airplaneTransform.position.z);
			speedlinesTransform.position = anchor;
			// Maps camera percentage p to 0.1..1. For example, p 0.5 gives 0.5 (speed -32.5, alpha
			// 1, lifetime 0.25, size 0.05). Any p up to about 0.37 stays at 0.1, and p from 0.67
			// upward gives 1.
			float speedPercentage = Mathf.Clamp(GameplayAccesPoint.Instance.cameraController.GetPercentage() * 3 - 1 , .1f, 1f);
			
			speedlinesParticles.enableEmission = true;
			speedlinesParticles.startSpeed = speedPercentage * -65;
			speedlinesParticles.startColor = new Color(1f, 1f, 1f, Mathf.Clamp01(speedPercentage * 2));
			speedlinesParticles.startLifetime = speedPercentage * .5f;
			speedlinesParticles.startSize = Mathf.Lerp(.025f, .075f, speedPercentage);
		}
	}

	void UpdateSpeedBoostFX(float globalGameTime, float deltaGameTime)
	{
		if (speedBoostTimestamp == -1)
			return;

		float alpha = Mathf.Clamp01((globalGameTime-speedBoostTimestamp) / GlobalGameplaySettings.Values.SpeedBoost.SpeedBoostFXDuration);
		// Stays at 1 for the first 80% of the duration, then falls to 0. For example, alpha 0.9
		// gives 0.5.
		float inverseAlpha = Mathf.Clamp01((1 - alpha) * 5);

		Vector3 coneSize = new Vector3(inverseAlpha, inverseAlpha, inverseAlpha);
		if ( speedConeMaterial != null && airplaneSpeedCone != null )
		{
			airplaneSpeedCone.localScale = coneSize;
			speedConeMaterial.SetFloat("_Alpha", inverseAlpha);
		}

		if (speedBoostersStart < airplaneJetExhaustMeshes.Length)
			airplaneJetExhaustMeshes[speedBoostersStart].localScale = coneSize;

		if (airplaneJetExhaustParticles != null) // The visual airplane has its own Jet-Exhast
		{
			// Emission fades quadratically: alpha 0.5 gives 0.75 × 500 = 375.
			airplaneJetExhaustParticles.emissionRate = (1 - (alpha * alpha)) * jetExhaustParticleEmissionRate;
			if (!airplaneJetExhaustParticles.isPlaying) airplaneJetExhaustParticles.Play();
		}

		// render all visual plane effects?
		bool finished = alpha == 1;
		// enable/disable flame particles
		if (airplaneJetExhaustParticles != null) airplaneJetExhaustParticles.gameObject.SetActive(!finished);
		// enable/disable speed-cone
		if (airplaneSpeedCone != null ) airplaneSpeedCone.gameObject.SetActive(!finished);

		// boost effect finished
		if( finished )
		{
			if (airplaneJetExhaustParticles != null)
				airplaneJetExhaustParticles.emissionRate = 0;

			// Lets the exhaust at the current booster count shrink away through
			// UpdateExhaustScale.
			SetExhaustTargetScale(parent.boosterHandler.Boosters, 0);
			
			// Setting -1 stops further updates until the next ApplyConsumeBoosterFX.
			speedBoostTimestamp = -1;
		}
	}

	void UpdateExhaustScale(float deltaGameTime)
	{
		// gradually increase / decrease Scale
		for (int i = 0; i < airplaneJetExhaustMeshes.Length; i++)
		{
			//let's handle all of our transforms:
			Transform transform = airplaneJetExhaustMeshes[i];
			float currentScale = airplaneJetExhaustCurrentScale[i];
			float targetScale = airplaneJetExhaustTargetScale[i];
			
			// Each exhaust moves at most 3 per second of game time and never leaves the 0..1
			// range.
			float speed = deltaGameTime * jetExhaustScaleSpeed;
                
			if(currentScale < targetScale)
				currentScale = Mathf.Clamp01(currentScale + speed);
			else if(currentScale > targetScale)
				currentScale = Mathf.Clamp01(currentScale - speed);
			
			airplaneJetExhaustCurrentScale[i] = currentScale;
			
			if( currentScale > 0 )
			{
				// Exhausts are children of the mesh, so dividing by its start scale cancels it. A
				// mesh scale of 2 with current 1 gives local 0.5, which is world size 1.
				float jetsScale = currentScale / airplaneMeshStartScale;
				transform.localScale = new Vector3(jetsScale, jetsScale, jetsScale);
				transform.gameObject.SetActive(true);
			}
			else
			{
				// A shrinking exhaust is hidden once it reaches exactly 0.
				transform.gameObject.SetActive(false);
			}
		}
	}

	void SetExhaustTargetScale(int idx, float targetScale)
	{
		// Indices past the exhaust count are ignored, for example a booster count above the number
		// of meshes.
		if (idx >= airplaneJetExhaustTargetScale.Length) return;
		
		airplaneJetExhaustTargetScale[idx] = targetScale; //defaults to 1
	}

	public IEnumerator UpdateInvulnerableShaders()
	{
		if (airplaneMaterials == null) yield break;
		
		//Handle shader settings
		bool toggle = false;
		// Alpha blinks between 1 and 0 every 0.333 s, and every 0.1 s once the invulnerable state
		// passes 66.6%. The loop ends opaque when that state ends or reaches 100%. WaitForSeconds
		// uses Unity scaled time, not game time.
		while (true)
		{
			toggle = !toggle;

			float stateProgression = parent.currentState == AirplaneState.flyingInvulnerable ? parent.percentagedStateProgression : 1;
			float blinkSpeed = 0.333f;

			if (stateProgression >= 1)
			{
				SetAirplaneAlpha(1);
				yield break;
			}
			//speed up a little if we are about to be vulnerable
			if (stateProgression >= 0.666f)
				blinkSpeed = 0.1f;

			SetAirplaneAlpha(toggle ? 1f : 0);
			yield return new WaitForSeconds(blinkSpeed);				
		}
	}

	private void SetAirplaneAlpha(float alpha)
	{
		for (int i = 0; i < airplaneMaterials.Length; i++)
		{
			Material mat = airplaneMaterials[i];
			if ( mat == null )
				continue;
			mat.SetFloat("_Alpha", alpha);
		}
	}

	public void SpawnBounceCoins(int amountLost, Transform playerTransform, Vector3 reflectVector, float velocity)
	{
		//limit speed of the reflected particles
		reflectVector.y = Mathf.Min(0.25f, Mathf.Abs(reflectVector.y));
		
		Vector3 particleInitPos = playerTransform.position;

		GameObject p = fxLib.GetPrefabsByName("r_Particles_Coin_Loss");
		if( p == null )
			return;

		GameObject go = (GameObject) MonoBehaviour.Instantiate(p);
		go.transform.rotation = Quaternion.LookRotation(reflectVector);
		// Spawned 1.25 units ahead of the player on z.
		go.transform.position = particleInitPos + new Vector3(0, 0, 1.25f);

		Transform impactPlane = go.transform.Find("CollisionPlane");
		if( impactPlane != null)
		{
			RaycastHit rayHit;
			int layerMask = 1 << LayerMask.NameToLayer("Environment_Chunks"); // Raycast must be done on this layer

			// The collision plane sits 0.5 below ground found within 10 units beneath the player.
			// With no hit, it falls back to world height 0.
			if (Physics.Raycast(particleInitPos, Vector3.down, out rayHit, 10, layerMask))
			{
				impactPlane.position = rayHit.point + new Vector3(0, -0.5f, 0);
				Debug.DrawLine(impactPlane.position, particleInitPos, Color.green, 100);
			}
			else
			{
				impactPlane.position = new Vector3(particleInitPos.x, 0, particleInitPos.z);
			}
		}

		ParticleSystem coinParticles = go.GetComponentInChildren<ParticleSystem>();
		coinParticles.startSpeed = velocity * 1.75f;
		// At least 3; a game speed of 2 gives 6.
		coinParticles.gravityModifier = Mathf.Max(1f, GameSpeedController.globalGameSpeed) * 3;

		coinParticles.Emit(amountLost);

		// Removed after 5 s, whether or not particles are still alive.
		GameObject.Destroy(go, 5.0f);
	}
}
