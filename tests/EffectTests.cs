/*
 * Exercises the effect and demo scripts by building a small scene inside a callback, advancing the
 * frame loop with Engine.Run or Engine.Frame, and then checking transforms, activity, particle
 * state, mesh data or console output. Scene hands the callback to Engine.Build before loading, so
 * every object a test uses is created there. Those objects are captured in locals that only hold
 * values once Scene has returned. Add and Particles build named objects for the tests, and Near
 * compares vectors within a 0.01 tolerance.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The effect and demo pack scripts, on objects of a small scene run by the frame loop.</summary>
public class EffectTests : EngineTest
{
    static void Scene(Action build)
    {
        // Build is assigned before Load is called, so the callback is already in place when the
        // "Effects" scene is loaded; the argument passed to Build is ignored.
        Engine.Build = _ => build();
        Engine.Load("Effects");
    }

    /// <summary>
    /// Every call makes a new object, so several objects may share the default name "Effect"; tests
    /// keep the returned component rather than looking objects up by name.
    /// </summary>
    static T Add<T>(string name = "Effect") where T : Component => new GameObject(name).AddComponent<T>();

    /// <summary>
    /// The actual vector is passed as the failure message, so a failing check shows where the
    /// object really ended up.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.01f, actual.ToString());

    static GameObject Particles(string name, float duration, params Type[] components)
    {
        // Prepend puts ParticleSystem first in the component list, so the scripts passed in are
        // added after the particle system they read.
        var go = new GameObject(name, components.Prepend(typeof(ParticleSystem)).ToArray());
        go.GetComponent<ParticleSystem>().duration = duration;
        return go;
    }

    [Fact]
    public void AutoDestructShurikenClearsItsObjectOnceNothingIsAlive()
    {
        GameObject destroyed = null, deactivated = null, parent = null;
        Scene(() =>
        {
            // All three scripted systems last 1 second, so after 1.6 seconds none of their own
            // particles should be alive.
            destroyed = Particles("destroyed", 1, typeof(CFX_AutoDestructShuriken));
            deactivated = Particles("deactivated", 1, typeof(CFX_AutoDestructShuriken));
            deactivated.GetComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;
            parent = Particles("parent", 1, typeof(CFX_AutoDestructShuriken));
            // The child lasts 2 seconds, which keeps the parent alive past the first check until
            // the second Run brings the total to 2.6 seconds.
            Particles("child", 2).transform.parent = parent.transform;
        });
        Engine.Run(1.6f);
        // A destroyed object compares equal to null through UnityEngine.Object's == even though
        // the C# reference is still held.
        Assert.True(destroyed == null);
        Assert.False(deactivated.activeSelf);
        Assert.True(parent != null);
        Engine.Run(1f);
        Assert.True(parent == null);
    }

    [Fact]
    public void AutoStopLoopedEffectStopsAfterItsDurationAgainAfterReenabling()
    {
        GameObject effect = null;
        Scene(() =>
        {
            effect = Particles("looped", 1, typeof(CFX_AutoStopLoopedEffect), typeof(CFX_Demo_Translate));
            effect.GetComponent<ParticleSystem>().loop = true;
            // With effectDuration 1, the checks at 0.9 and 1.1 seconds land on either side of the
            // stop.
            effect.GetComponent<CFX_AutoStopLoopedEffect>().effectDuration = 1;
        });
        Engine.Run(0.9f);
        Assert.True(effect.GetComponent<ParticleSystem>().IsAlive(true));
        Engine.Run(0.2f);
        Assert.False(effect.GetComponent<ParticleSystem>().IsAlive(true));
        // Stopping the effect also disables the CFX_Demo_Translate on the same object.
        Assert.False(effect.GetComponent<CFX_Demo_Translate>().enabled);
        effect.SetActive(false);
        // Deactivating and reactivating restarts the count, so the same 0.9 and 1.1 second checks
        // hold a second time.
        effect.SetActive(true);
        Engine.Run(0.9f);
        Assert.True(effect.GetComponent<ParticleSystem>().IsAlive(true));
        Engine.Run(0.2f);
        Assert.False(effect.GetComponent<ParticleSystem>().IsAlive(true));
    }

    [Fact]
    public void RotationScriptsTurnTheirObjects()
    {
        CFX_AutoRotate rotate = null;
        randomParticleRotation random = null;
        CFX_Demo_RandomDir dir = null;
        CFX_Demo_RotateCamera orbit = null;
        Scene(() =>
        {
            rotate = Add<CFX_AutoRotate>();
            // At 90 degrees per second for one second, the expected yaw is 90.
            rotate.rotation = new Vector3(0, 90, 0);
            random = Add<randomParticleRotation>();
            random.y = true;
            dir = Add<CFX_Demo_RandomDir>();
            dir.min = new Vector3(10, 20, 30);
            dir.max = new Vector3(20, 40, 60);
            orbit = Add<CFX_Demo_RotateCamera>("Camera");
            orbit.transform.position = new Vector3(0, 0, -10);
            orbit.rotationCenter = new GameObject("Center").transform;
            orbit.speed = 90;
        });
        Engine.Run(1);
        Assert.Equal(90, rotate.transform.eulerAngles.y, 0.01f);
        Vector3 angles = random.transform.localEulerAngles;
        Assert.True(angles.x == 0 && angles.z == 0);
        random.gameObject.SetActive(false);
        random.gameObject.SetActive(true);
        // Reactivation picks a new random yaw, while the x and z angles stay at zero.
        Assert.NotEqual(angles.y, random.transform.localEulerAngles.y);
        Vector3 e = dir.transform.eulerAngles;
        // Each Euler angle must fall within its min to max pair, allowing 0.01 for float error.
        Assert.True(e.x >= 10 - 0.01f && e.x <= 20.01f && e.y >= 19.99f && e.y <= 40.01f && e.z >= 29.99f && e.z <= 60.01f, e.ToString());
        // The camera starts 10 units from the center at the origin and turns 90 degrees in one
        // second, a quarter turn from (0, 0, -10) to (-10, 0, 0).
        Near(new Vector3(-10, 0, 0), orbit.transform.position);
        // rotating is static and shared by every instance, so it is set back to true right after
        // the paused run, before the assert, and later tests start with orbiting on.
        CFX_Demo_RotateCamera.rotating = false;
        Engine.Run(1);
        CFX_Demo_RotateCamera.rotating = true;
        Near(new Vector3(-10, 0, 0), orbit.transform.position);
    }

    [Fact]
    public void TranslateScriptsMoveTheirObjects()
    {
        CFX_Demo_Translate straight = null, turned = null;
        CFX_Demo_RandomDirectionTranslate based = null, falling = null;
        Scene(() =>
        {
            straight = Add<CFX_Demo_Translate>();
            straight.rotation = Vector3.zero;
            straight.speed = 2;
            turned = Add<CFX_Demo_Translate>();
            turned.rotation = Vector3.up;
            based = Add<CFX_Demo_RandomDirectionTranslate>();
            based.axis = Vector3.zero;
            based.baseDir = Vector3.right;
            based.speed = 2;
            falling = Add<CFX_Demo_RandomDirectionTranslate>();
            falling.axis = Vector3.zero;
            falling.gravity = true;
        });
        Engine.Run(1);
        // Speed 2 with zero rotation moves the object along +z: 2 units/s × 1 s gives (0, 0, 2).
        Near(new Vector3(0, 0, 2), straight.transform.position);
        // A rotation of Vector3.up turns the object only about y.
        Assert.True(turned.transform.localEulerAngles.x == 0 && turned.transform.localEulerAngles.z == 0);
        // With axis zero, the direction stays baseDir, so speed 2 for one second gives (2, 0, 0).
        Near(new Vector3(2, 0, 0), based.transform.position);
        // speed is left at its default here, so the -9.81 on y comes from gravity alone.
        Near(new Vector3(0, -9.81f, 0), falling.transform.position);
    }

    [Fact]
    public void ReverseNormalsFlipsNormalsAndWindingAndHandsTheMeshToTheCollider()
    {
        var mesh = new Mesh { normals = new[] { Vector3.up, Vector3.right } };
        // Two submeshes are set so that both are checked: (0,1,2) should become (1,0,2), and
        // (6,7,8) should become (7,6,8).
        mesh.SetTriangles(new[] { 0, 1, 2, 3, 4, 5 }, 0);
        mesh.SetTriangles(new[] { 6, 7, 8 }, 1);
        GameObject go = null;
        Scene(() =>
        {
            go = new GameObject("Sphere", typeof(MeshFilter), typeof(MeshCollider), typeof(ReverseNormals));
            go.GetComponent<MeshFilter>().mesh = mesh;
        });
        Engine.Frame();
        // Each normal is negated: up becomes down and right becomes left.
        Assert.True(mesh.normals[0] == -Vector3.up && mesh.normals[1] == Vector3.left);
        Assert.Equal(new[] { 1, 0, 2, 4, 3, 5 }, mesh.GetTriangles(0));
        Assert.Equal(new[] { 7, 6, 8 }, mesh.GetTriangles(1));
        // Assert.Same requires the collider to receive the very mesh instance that was edited, not
        // a copy.
        Assert.Same(mesh, go.GetComponent<MeshCollider>().sharedMesh);
    }

    [Fact]
    public void SoundManagerPlaysItsAudioSource()
    {
        Scene(() => new GameObject("ClickSound", typeof(AudioSource), typeof(DEMO_SoundManager)).GetComponent<AudioSource>().clip = new AudioClip { name = "click" });
        GameObject.Find("ClickSound").GetComponent<DEMO_SoundManager>().PlayClickSound();
        // Playback is checked through the "[sound] object: clip" line written to the console that
        // EngineTest captures.
        Assert.Contains("[sound] ClickSound: click", console.ToString());
    }

    [Fact]
    public void ShareLinkWindowOpensOnceUntilItsCloseButtonDestroysIt()
    {
        DEMO_CreateWindowShareLink button = null;
        Scene(() =>
        {
            button = Add<DEMO_CreateWindowShareLink>("bt_ShareLink");
            var window = new GameObject("ShareLinkWindow");
            new GameObject("bt_Close", typeof(DEMO_DestroyWindow)).transform.parent = window.transform;
            button.windowPrefab = Engine.Prefab(window);
        });
        button.CreateWindow();
        // The second call must not open another window, as shown by the Single check on the clone
        // after one frame.
        button.CreateWindow();
        Engine.Frame();
        GameObject opened = Assert.Single(Engine.Objects, g => g.name == "ShareLinkWindow(Clone)");
        // The close button is the window's only child; calling DestroyWindowParent removes the
        // whole clone, and the null check follows one frame.
        opened.transform.GetChild(0).GetComponent<DEMO_DestroyWindow>().DestroyWindowParent();
        Engine.Frame();
        Assert.True(opened == null);
        // Once the first window is gone, the button can open a new one.
        button.CreateWindow();
        Assert.NotNull(GameObject.Find("ShareLinkWindow(Clone)"));
    }
}
