using UnityEngine;

public class DEMO_SoundManager : MonoBehaviour {


	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
    public void PlayClickSound()
    {
        // Needs an AudioSource on this object; GetComponent runs on every click.
        GetComponent<AudioSource>().Play();
    }
}
