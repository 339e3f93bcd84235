using UnityEngine;

/// <summary>
/// Destroys its object once every child particle system has stopped. With no particle systems, it
/// is destroyed on the first Update.
/// </summary>
public class ParticleAutoDestruction : MonoBehaviour {

	private ParticleSystem[] particleSystems;

	// Use this for initialization
	void Start () {
	
		particleSystems = this.GetComponentsInChildren<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
	
		bool isParticleStopped = true;

		foreach (ParticleSystem particleSytem in particleSystems) {
		
			if(!particleSytem.isStopped){
				isParticleStopped = false;
			}

		}

		if(isParticleStopped){
			Destroy(gameObject);
		}

	}
}
