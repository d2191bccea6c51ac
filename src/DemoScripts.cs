/*
 * Small MonoBehaviours that move or orient demo objects, each acting only on its own transform.
 * One orbits the object around a point while a shared static flag is set. Two pick a direction in
 * Start and then translate every frame. One sets a random rotation once in Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

#region Auto Rotate Camera
public class CFX_Demo_RotateCamera : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance reads the same flag, and setting it from anywhere pauses or
    /// resumes all orbiting cameras.
    /// </summary>
    public static bool rotating = true;

    public Transform rotationCenter;
    public float speed = 30f;

    void Update()
    {
        if (rotating)
        {
            // Speed is in degrees per second around world up, and scaling by deltaTime keeps the
            // orbit rate independent of frame rate.
            transform.RotateAround(rotationCenter.position, Vector3.up, speed * Time.deltaTime);
        }
    }
}
#endregion

#region Simple Translate
public class CFX_Demo_Translate : MonoBehaviour
{
    public bool gravity = false;

    private Vector3 dir;
    public float speed = 30f;
    public Vector3 rotation = Vector3.forward;
    public Vector3 axis = Vector3.forward;

    void Start()
    {
        //Set random direction
        dir = new Vector3(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f));
        // Scale multiplies component by component, so rotation works as a mask: the default
        // (0,0,1) keeps only a random roll around Z.
        dir.Scale(rotation);
        transform.localEulerAngles = dir;
    }

    void Update()
    {
        transform.Translate(axis * speed * Time.deltaTime, Space.Self);
    }
}
#endregion

#region Random Direction Translate
public class CFX_Demo_RandomDirectionTranslate : MonoBehaviour
{
    public bool gravity = false;

    private Vector3 dir;
    public float speed = 30f;
    public Vector3 baseDir = Vector3.zero;
    public Vector3 axis = Vector3.forward;

    void Start()
    {
        //Set random direction
        dir = new Vector3(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f)).normalized;
        // Each component of the normalized random vector lies in 0..1, and the axis mask zeroes
        // the others, so the default (0,0,1) leaves only a z value in 0..1 before baseDir is
        // added.
        dir.Scale(axis);
        dir += baseDir;
    }

    void Update()
    {
        transform.Translate(dir * speed * Time.deltaTime);
        if (gravity)
        {
            // This moves by gravity times deltaTime each frame, a constant drift rather than an
            // accelerating fall, and Translate applies it in local space.
            transform.Translate(Physics.gravity * Time.deltaTime);
        }
    }
}
#endregion

#region Random Direction Rotation
public class CFX_Demo_RandomDir : MonoBehaviour
{
    public Vector3 min = new Vector3(0, 0, 0);
    public Vector3 max = new Vector3(0, 360, 0);

    void Start()
    {
        transform.eulerAngles = new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z));
    }
}
#endregion
