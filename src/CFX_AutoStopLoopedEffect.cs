using UnityEngine;

[RequireComponent (typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
	public float effectDuration = 2.5f; //duration in seconds
	private float d;
	
	void OnEnable()
    {
		// Re-arming in OnEnable lets a re-enabled effect stop again after its duration.
		d = effectDuration;
	}
	
	//Update is called once per frame
	void Update () {
		// Once d reaches zero the stop runs a single time.
		if(d > 0f)
        {
			d -= Time.deltaTime;
			if(d <= 0f)
            {
				GetComponent<ParticleSystem>().Stop(true); //Stop Emitter and all particles
				
				CFX_Demo_Translate trans = gameObject.GetComponent<CFX_Demo_Translate>();
				if(trans != null)
                {
					trans.enabled = false;
				}
			}
		}
	}
}
