// Stand-in for the Unity engine (UnityEngine): the built-in components that the scripts use. No sound
// device: a played sound is a console line.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Vector2 mainTextureOffset;
    }

    public class Renderer : Behaviour
    {
        [NonSerialized] Material instance;

        /// <summary>One material instance per renderer.</summary>
        public Material material => instance ??= new Material();
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    /// <summary>
    /// An empty class: no mass, velocity or gravity act on the object, unlike Unity's Rigidbody,
    /// which moves it under physics; here it only marks which boxes may raise enter events.
    /// </summary>
    public class Rigidbody : Component { }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class Canvas : Component { }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public void Play() => PlayOneShot(clip);
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Console.WriteLine($"[sound] {gameObject.name}: {clip?.name}");
    }

    /// <summary>Alive while it emits: looping, or within its duration since it was enabled; Stop ends it.</summary>
    public class ParticleSystem : Behaviour
    {
        public bool loop;
        public float duration = 1f;
        [NonSerialized] double enabledAt;
        [NonSerialized] bool stopped;

        void OnEnable()
        {
            enabledAt = Engine.time;
            stopped = false;
        }

        public bool IsAlive(bool withChildren) => !stopped && (loop || Engine.time - enabledAt < duration)
            || withChildren && transform.children.Exists(c => c.GetComponent<ParticleSystem>()?.IsAlive(true) == true);

        public void Stop(bool withChildren)
        {
            stopped = true;
            if (withChildren) foreach (var c in transform.children) c.GetComponent<ParticleSystem>()?.Stop(true);
        }
    }

    public class Mesh : Object
    {
        public Vector3[] normals = new Vector3[0];
        readonly List<int[]> subMeshes = new List<int[]>();

        public int subMeshCount => subMeshes.Count;
        public int[] GetTriangles(int submesh) => (int[])subMeshes[submesh].Clone();

        public void SetTriangles(int[] triangles, int submesh)
        {
            while (subMeshes.Count <= submesh) subMeshes.Add(new int[0]);
            subMeshes[submesh] = (int[])triangles.Clone();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }
}
