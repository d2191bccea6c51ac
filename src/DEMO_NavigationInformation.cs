/*
 * Exposes public current, previous and next object references, and has no behaviour of its own.
 */
using UnityEngine;

public class DEMO_NavigationInformation : MonoBehaviour {
    public GameObject currentEnableObject;
    public GameObject prevEnableObject;
    public GameObject nextEnableObject;
    // Use this for initialization
    void Start () {
	
	}

}
