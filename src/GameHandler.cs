/*
 * Runs an endless-runner loop in which obstacles spawn at z 90 and scenery props at z 120, then
 * move back toward the camera and are destroyed once they pass behind. A single globalSpeed rises
 * every unpaused frame and drives the movement speeds, spawn intervals and ground texture scroll.
 * Obstacles move in FixedUpdate and score through UIHandler when they pass, while props move in
 * Update. When the static PlayerHandler.alive flag turns false, every spawned obstacle is hidden
 * and given a particle, and all movement stops until Restart clears the lists and resets the
 * timers and speeds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameHandler : MonoBehaviour
{
    public List<GameObject> Obstacles = new List<GameObject>();
    private List<GameObject> _spawned = new List<GameObject>();

    public List<GameObject> Props = new List<GameObject>();
    private List<GameObject> _spawnedProps = new List<GameObject>();

    public float globalSpeed = 1, _speed = 5f, _obstacleSpeed = 10f, spawnTimerProps = 0.5f;
    private float spawnTimer = 1f;
    public float MaxSpeed;
    private float lastGlobalSpeed;

    private float _currentTime;
    private float _currentPropTime;

    private float colliderActivationTimer = 0f;
    public List<GameObject> ground = new List<GameObject>();
    private List<Renderer> groundrend = new List<Renderer>();

    private const float _groundMinPosX = 4.5f;
    public float _groundStartPosY;
    private const float _groundStartPosZ = 90f;

    public UIHandler uIHandler;
    public PlayerHandler playerHandler;
    public ParticleSystem deadParticle;
    private bool spawnedParticles = false;    

    private float offset;
    private float groundMoveSpeed;

    private void Start()
    {
        Restart();
        foreach (GameObject g in ground)
        {
            groundrend.Add(g.GetComponent<Renderer>());
        }
    }

    public void Restart()
    {
        foreach (GameObject spawn in _spawned)
            Destroy(spawn);

        foreach (GameObject spawn in _spawnedProps)
            Destroy(spawn);

        // Destroy takes effect at the end of the frame, so the loops above can safely run over the
        // old lists before they are replaced.
        _spawned = new List<GameObject>();
        _spawnedProps = new List<GameObject>();

        _currentTime = 0;
        _currentPropTime = 0;
        colliderActivationTimer = 0;

        globalSpeed = 1; 
        _speed = 5f;
        _obstacleSpeed = 10f;
        spawnTimer = 1f;
        spawnTimerProps = 0.5f;

        groundMoveSpeed = 0f;
        spawnedParticles = false;
        // Update and FixedUpdate both check this static flag, so setting it again resumes spawning
        // and movement.
        PlayerHandler.alive = true;
    }

    private void Update()
    {
        // globalSpeed grows on nearly every frame, so this block usually runs every frame.
        // Example: globalSpeed 2 gives _speed 20, _obstacleSpeed 20 and a ground scroll of 0.1 per
        // frame.
        if (lastGlobalSpeed != globalSpeed)
        {
            lastGlobalSpeed = globalSpeed;
            _speed = globalSpeed * 10;
            _obstacleSpeed = globalSpeed / 0.1f;
            groundMoveSpeed = globalSpeed / 20f;
        }

        // Spawn intervals shrink as the game speeds up. At globalSpeed 2, props spawn every 0.35 s
        // and obstacles every 0.6 s.
        spawnTimerProps = 0.7f / globalSpeed;
        spawnTimer = 1.2f / globalSpeed;
        // The step is per frame, not per second, so acceleration depends on frame rate; none while paused.
        globalSpeed = Mathf.Clamp(globalSpeed + 0.0015f * Time.timeScale, 0.1f, MaxSpeed);

        if (!PlayerHandler.alive)
        {
            // This flag makes the death effect run once per death, and Restart clears it.
            if (!spawnedParticles)
            {
                spawnedParticles = true;

                foreach (var item in _spawned)
                {
                    // Removing the Rigidbody stops physics from moving the obstacle, and zero
                    // scale hides it. The object stays in _spawned, and Restart destroys it.
                    if (item.GetComponentInChildren<Rigidbody>() != null) Destroy(item.GetComponentInChildren<Rigidbody>());
                    Instantiate(deadParticle, item.transform.position, Quaternion.identity);
                    item.transform.localScale = Vector3.zero;
                }
            }

            return;
        }

        if (Time.timeScale > 0)
        {
            // The reset is checked before the step is added, so offset can go past 1 by at most
            // one step.
            if (offset >= 1f) offset = 0f;
            offset += groundMoveSpeed;


            // Using .material gives each renderer its own material instance. Only the y offset
            // changes; x is copied back unchanged.
            foreach(Renderer r in groundrend) r.material.mainTextureOffset = new Vector2(r.material.mainTextureOffset.x, offset);
        }

        // The timer builds up while colliderCount is 2 and is reset only by Restart. Once it
        // passes 0.5 s, each such frame makes all current non-Star, non-Crystal obstacles solid
        // colliders, including new ones.
        if (playerHandler.colliderCount == 2)
        {
            colliderActivationTimer += Time.deltaTime;
            if (colliderActivationTimer > 0.5f)
            {
                foreach (var item in _spawned)
                {
                    if (!item.CompareTag("Star") && !item.CompareTag("Crystal")) item.GetComponent<Collider>().isTrigger = false;
                }
            }
        }

        _currentTime += Time.deltaTime;
        // Resetting to 0 drops any leftover time, so at most one item spawns per frame.
        if (_currentTime >= spawnTimer)
        {
            _spawn();
            _currentTime = 0;
        }

        _currentPropTime += Time.deltaTime;
        if (_currentPropTime >= spawnTimerProps)
        {
            _spawnProp();
            _currentPropTime = 0;
        }

        // The loop runs backwards so that removing an item does not skip the one after it.
        for (int i = _spawnedProps.Count - 1; i >= 0; i--)
        {
            var item = _spawnedProps[i];

            if (item.transform.position.z <= -1f)
            {
                _spawnedProps.Remove(item);
                Destroy(item);
            }
            else item.transform.position += Vector3.back * Time.deltaTime * _obstacleSpeed;
        }
    }

    private void FixedUpdate()
    {
        if (!PlayerHandler.alive) return;

        for (int i = _spawned.Count - 1; i >= 0; i--)
        {
            var item = _spawned[i];
            
            // Stars and Crystals give no score and are removed only at z -20, while other
            // obstacles score and are removed at z -1.
            if (!item.CompareTag("Star") && !item.CompareTag("Crystal"))
            {
                if (item.transform.position.z <= -1f)
                {
                    uIHandler.AddScore(item);
                    _spawned.Remove(item);
                    Destroy(item);
                    continue;
                }

            }
            else
            {
                if (item.transform.position.z <= -20f)
                {
                    _spawned.Remove(item);
                    Destroy(item);
                    continue;
                }
            }

            // Lerp from p to p+back with t = deltaTime*_speed moves back t units, capped at 1. For
            // example, a step of 0.02 with _speed 10 moves 0.2 units.
            item.transform.position = Vector3.Lerp(item.transform.position, item.transform.position + Vector3.back, Time.deltaTime * _speed);
        }
    }

    private void _spawn()
    {
        // The int overload excludes the upper bound, so any index can be picked. Obstacles must
        // not be empty.
        var go = Instantiate(Obstacles[Random.Range(0, Obstacles.Count)]);
        // The int overload excludes 5, giving -4..4. The half-unit shift puts -4..0 on -4.5..-0.5
        // and 1..4 on 1.5..4.5.
        float randX = Random.Range(-4, 5);
        randX += (randX > 0) ? 0.5f : -0.5f;

        // Crystals are placed at height 0.5; all other obstacles at height 1.
        if (!go.CompareTag("Crystal"))
            go.transform.position = new Vector3(randX, 1f, _groundStartPosZ);
        else 
            go.transform.position = new Vector3(randX, 0.5f, _groundStartPosZ);

        _spawned.Add(go);
    }

    private void _spawnProp()
    {
        var go = Instantiate(Props[Random.Range(0, Props.Count)]);

        // rand picks which side of the track the prop lands on.
        int rand = Random.Range(0, 2);

        if (go.name.Contains("Stone"))
        {
            // Stones land 7 to 25 units off-centre on either side, then get a random rotation and
            // a random scale of 5 to 15 on each axis.
            float posX = rand == 0 ? Random.Range(-25f, -7f) : Random.Range(7f, 25f);

            go.transform.position = new Vector3(posX, _groundStartPosY, _groundStartPosZ + 30);

            go.transform.rotation = Quaternion.Euler(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f));
            go.transform.localScale = new Vector3(Random.Range(5f, 15f), Random.Range(5f, 15f), Random.Range(5f, 15f));
        }
        else if (go.name.Contains("Mountain"))
        {
            // Mountains are placed further out, 25 to 50 units from the centre.
            float posX = rand == 0 ? Random.Range(-50f, -25f) : Random.Range(25, 50f);

            go.transform.position = new Vector3(posX, _groundStartPosY, _groundStartPosZ + 30);
        }
        else
        {
            float posX = rand == 0 ? Random.Range(-25f, -7f) : Random.Range(7f, 25f);

            go.transform.position = new Vector3(posX, _groundStartPosY, _groundStartPosZ + 30);
        }

        _spawnedProps.Add(go);
    }
}
