/*
 * Closes a window by destroying its parent object, after setting windowIndicator to 0 on the
 * button found by the name bt_ShareLink.
 */
using UnityEngine;

public class DEMO_DestroyWindow : MonoBehaviour {

    private GameObject parentWindow;
    private GameObject callButton;

    public void Start()
    {
    }

    public void DestroyWindowParent ()
    {
        Debug.Log("destroy window");
        callButton = GameObject.Find("bt_ShareLink");
        callButton.GetComponent<DEMO_CreateWindowShareLink>().windowIndicator = 0;
        Destroy(transform.parent.gameObject);
    }
}
