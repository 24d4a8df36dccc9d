/*
 * Collectible pickup behaviour shared by subclasses, which choose the particle prefab and may
 * override the sound. Start caches the effects library, the starting scale and the controller
 * references. Init turns colliders back on, reads the classification and places or removes the
 * shadow quad. A trigger contact turns colliders off and plays the collect effects, and Reset
 * restores scale and shrink progress so the object can be used again.
 */
using UnityEngine;
using System.Collections;

public class BasePickupComponent : BaseFXComponent {
    protected FXController lib;

    //Particle resource file name
    protected GameObject particleResource;


    /// <summary>
    /// Shrink progress from 0 to 1; Animate stops at 1, and Reset sets it back to 0 so the next
    /// collect animates again.
    /// </summary>
    protected float lerp;
	
	//prefab name, to be set by child classes
	protected string audioResourceName;
    /// <summary>
    /// Captured in Start so that Animate and Reset scale relative to the object's own starting
    /// size.
    /// </summary>
    protected Vector3 initialScale;
	
	//subtype, to be set by init
	protected PickupClassification classification;
	
	//references
	protected PlayerController playerController = null;
	protected GameSessionDataController gameSessionDataController = null;
	
    protected virtual void Start () {
        // Subclasses read lib after calling base.Start to pick their particle prefab, so they must
        // call the base first.
        lib = GameplayAccesPoint.Instance.fxController;




		initialScale = transform.localScale;
		
		//store references
		playerController = GameplayAccesPoint.Instance.playerController;
		gameSessionDataController = GameplayAccesPoint.Instance.gameSessionDataController;
	}
	
	void OnDestroy() {
		playerController = null;
		gameSessionDataController = null;
	}
	
	public override void Reset () {
		lerp = 0;
		transform.localScale = initialScale;
	}
	
    protected virtual void PlaySound()
	{
		if(audioResourceName!=null)
            AudioManager.Instance.Play(AudioChannelIDX.GameSceneFX, audioResourceName);
		else
			Jets.LogWarning("Audio resource file for "+gameObject.name+" is missing!");
	}
	
	private void SetCollidersState(bool state) {
		// Passing true includes inactive children, so colliders on disabled child objects are
		// switched as well.
		Collider[] colliders = gameObject.GetComponentsInChildren<Collider>(true);
		foreach(Collider col in colliders) {
			col.enabled = state;
		}
	}
	
	private GameObject SpawnParticles() {
		if(particleResource!=null) {
			// The instance has no parent, so it stays where the pickup was while the pickup
			// shrinks or is reused.
			GameObject o = (GameObject)Instantiate(particleResource,transform.position,Quaternion.identity);
			o.AddComponent<DestroyOnOutOfParticles>();
            return o;
	    }
        return null;
	}
	
	private IEnumerator Animate() {
		while(lerp < 1f){
			// Advances by ten times the smoothed frame time, so the shrink lasts about 0.1 s;
			// Mathf.Min makes the last step land exactly on 1 and ends the loop.
			lerp = Mathf.Min(lerp + Time.smoothDeltaTime*10,1f);
			transform.localScale = initialScale * MathHelper.EaseInQ(1f-lerp,0f,1f,1f);
			yield return null;
		}
	}
	
	public override void Init(SpawnpointLocation.Type type, object customParam)
	{
		SetCollidersState(true);
		
		// Only an exact PickupClassification value replaces the classification; null or any other
		// type keeps the value from an earlier Init.
		if (customParam != null && customParam.GetType() == typeof(PickupClassification))
		{
			classification = this.CastToEnum<PickupClassification>(customParam);
		}

		//find shadow quad, and set its height using a raycast
		Transform s = transform.Find("shadowQuad");
		if(s!=null) {
			if(!GlobalGameplaySettings.Values.World.PickupHasShadows) {
				Destroy(s.gameObject);
			} else {
				RaycastHit hit;
				// Mask with only the Environment_Chunks bit set, so the 20-unit downward ray
				// ignores every other layer.
				int layerMask =  1 << LayerMask.NameToLayer("Environment_Chunks");
				if(Physics.Raycast(transform.position, -Vector3.up, out hit, 20,layerMask)) {
					// Lifts the shadow 0.1 above the ground hit; if the ray misses, the quad keeps
					// its current position.
					s.position = hit.point + new Vector3(0,0.1f,0);
				}
			}
		}
	}


	protected virtual void OnTriggerEnter(Collider collider)
	{
		// Colliders go off on any contact, so a pickup triggers once until the next Init turns
		// them back on.
		SetCollidersState(false);
		
		 int layer = collider.gameObject.layer;
		// Layer 12 contact gets the full collect: particles, the shrink animation and the sound.
		if (layer == 12) {
			SpawnParticles();
			
			StartCoroutine(Animate());
			
			PlaySound();
        }
        else if (layer == 16)
        {
            // Layer 16 contact only spawns particles, tinted grey; the pickup keeps its scale and
            // plays no sound.
            GameObject particles = SpawnParticles();

            if (particles != null)
            {
                ParticleSystem[] ps = particles.GetComponentsInChildren<ParticleSystem>();

                foreach(ParticleSystem p in ps)
                    p.startColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            }
        }
	}
	
	//utils
	protected T CastToEnum<T>(object o) {
		// Goes through the value's name string; Enum.Parse throws if that text is not a member of
		// T.
		T customType = (T)System.Enum.Parse(typeof(T), o.ToString());
		
		return customType;
	}
}
