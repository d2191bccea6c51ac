using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerHandler : MonoBehaviour
{
    public UIHandler uiHandler;
    private const int MAX_MOVE = 10;
    public float smoothTime = 5.3f;
    private Vector3 target;
    private Vector3 velocity = Vector3.zero;
    private float speed = 400f;
    /// <summary>
    /// Lanes run 1 to MAX_MOVE; the player starts in lane 5.
    /// </summary>
    private int currentMove = 5;
    private bool move;

    /// <summary>
    /// Static: shared by all instances and not reset on scene reload.
    /// </summary>
    public static bool alive = true;

    private Renderer charRenderer;
    public int colliderCount;

    public AudioSource audioSource;
    public AudioClip deadScreenSound;
    public AudioClip hitSound;
    public ParticleSystem starParticles;
    public AudioClip starSound;
    public ParticleSystem crystalParticles;
    public AudioClip crystalSound;
    public List<AudioClip> music;

    // Use this for initialization
    void Start ()
    {
        charRenderer = GetComponent<Renderer>();
        target = transform.position;

        // Music settings
        GameObject _oldMusic = GameObject.Find("Music"); // the song of the scene loaded before
        if (_oldMusic != null) Destroy(_oldMusic);
        GameObject _Music = new GameObject("Music"); // instantiate new music
        AudioSource _musicAudioSource = _Music.AddComponent<AudioSource>(); // add a new audio clip component
        // Integer Random.Range excludes the maximum; an empty list makes the index throw.
        int _randomMusicValue = Random.Range(0, music.Count); // a random number for the song choice

        _musicAudioSource.PlayOneShot(music[_randomMusicValue]); // plays a new random song
        DontDestroyOnLoad(_Music); // sets the song to not be destroyed
    }

    // Update is called once per frame
    void Update () {
    }
    
    public void MoveRight()
    {
        // The lane index changes at once, before the move coroutine finishes.
        if(currentMove + 1 > MAX_MOVE)
        {
            return;
        }
        currentMove++;
        // At 60 fps the speed argument is about 0.0167 * 400 = 6.7.
        StartCoroutine(MoveFromTo(transform.position, target += Vector3.right, Time.deltaTime * speed));
    }

    public void MoveLeft()
    {
        if (currentMove - 1 < 1)
        {
            return;
        }
        currentMove--;
        StartCoroutine(MoveFromTo(transform.position, target += Vector3.left, Time.deltaTime * speed));
    }

    IEnumerator MoveFromTo(Vector3 a, Vector3 b, float speed)
    {
        // Set the step to equal 1 over the estimated necessary steps. Note that we aren't
        // checking to ensure that we are getting closer, so it is assumed that speed is > 0.
        float step = speed / (a - b).magnitude * Time.fixedDeltaTime;

        // Move until we've reached 1 on our "scale".
        float t = 0;
        // With speed 6.7, a one-unit move and a 0.02 s fixed step, step is about 0.13: roughly 8
        // steps.
        while (t <= 1)
        {
          // Lerp clamps t, so overshooting 1 on the last step lands exactly on b.
          t += step;

          // Move from our previous location toward our new location, using
          // Lerp (linear interpolation) to describe our motion.
          transform.position = Vector3.Lerp(a, target, t);

          // Wait for one frame before continuing the loop. Use FixedUpdate
          // if you are performing physics-based updates.
          yield return new WaitForFixedUpdate();
        }

        // Finally, set our target destination.
        transform.position = target;
      }

    void OnCollisionEnter(Collision collision)
    {
        Debug.Log(collision.gameObject.name);
        // Any collision not named Ground is fatal: flags death, takes one bar, then shows the dead
        // screen.
        if (!collision.gameObject.name.Contains("Ground"))
        {
            alive = false;
            uiHandler.RemoveOneHealthBar();
            audioSource.PlayOneShot(deadScreenSound, 1);
            uiHandler.DeadScreen();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!other.gameObject.CompareTag("Star") && !other.gameObject.CompareTag("Crystal") && !other.gameObject.name.Contains("Ground")) // if we run into an object that isn't a star or crystal
        {
            audioSource.PlayOneShot(hitSound, 1);
            colliderCount++;
            uiHandler.RemoveOneHealthBar();
            // Only the first two hits blink; the third and later still remove a bar.
            if (colliderCount < 3)
            {
                StartCoroutine(DoBlinks(3, 0.2f));
            }
        } else if (other.gameObject.CompareTag("Star")) // if we run into a star
        {
            uiHandler.AddScore(other.gameObject, 30);
            GameObject _starParticles = Instantiate(starParticles.gameObject, other.transform.position, Quaternion.identity);
            Destroy(_starParticles, 2);
            // The pickup is hidden, not destroyed; its collider is left untouched.
            other.GetComponentInChildren<Renderer>().enabled = false;
            
            audioSource.PlayOneShot(starSound, 1);
        } else if (other.gameObject.CompareTag("Crystal")) // if we run into a crystal
        {
            uiHandler.AddScore(other.gameObject, 50);
            GameObject _crystalParticles = Instantiate(crystalParticles.gameObject, other.transform.position, Quaternion.identity);  
            Destroy(_crystalParticles, 2);
            other.GetComponentInChildren<Renderer>().enabled = false;
            
            audioSource.PlayOneShot(crystalSound, 1);
        } else // if we run into something else 
        {

        }
    }

    IEnumerator DoBlinks(int numBlinks, float seconds)
    {
        // Each blink is two toggles, so 3 blinks at 0.2 s last 1.2 s.
        for (int i = 0; i < numBlinks * 2; i++)
        {
                charRenderer.enabled = !charRenderer.enabled;
                yield return new WaitForSeconds(seconds);
        } 
        charRenderer.enabled = true;
    }
}
