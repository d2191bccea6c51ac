using UnityEngine;

public class DEMO_CreateWindowShareLink : MonoBehaviour {

    /// <summary>
    /// The share-link window; its close button carries DEMO_DestroyWindow, which sets windowIndicator back to 0.
    /// </summary>
    public GameObject windowPrefab;
    /// <summary>
    /// 1 while a window is open, so a second click opens no second one.
    /// </summary>
    public int windowIndicator = 0;

    public void CreateWindow()
    {
        if (windowIndicator == 0)
        {
            Instantiate(windowPrefab);
            windowIndicator = 1;
        }
    }
}
