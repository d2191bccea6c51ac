using UnityEngine;

public class MaterialSample : MonoBehaviour {
    /// <summary> Current material index
    /// </summary>
    private int index = 0;
    /// <summary>
    /// Plain accessor for index; any value is accepted, with no range check.
    /// </summary>
    public int Index
    {
        set { index = value; }
        get { return index; }
    }
}
