// The rules the jobs rest on, and the effect components run by the stand-in's frames.
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// Each test gets a new instance and so a freshly started arena with one frame run.
    /// </summary>
    public RuleTests()
    {
        Arena.Start();
        Arena.Feed("1");
    }

    /// <summary>
    /// Frames are stepped through the engine directly, with no input string.
    /// </summary>
    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame();
    }

    [Fact]
    public void HealthBarClampsAtEitherEndAndPushingBackClearsTheType()
    {
        var go = new GameObject("Health Bar");
        var blue = new GameObject("Blue Bar Scale").transform;
        var red = new GameObject("Red Bar Scale").transform;
        blue.parent = red.parent = go.transform;
        var bar = go.AddComponent<HealthBar>();
        // Blue moves health toward −100. Adding 80 and then 30 gives −110, which clamps to −100
        // and counts as full with type 1.
        bar.IncreaseBlueHealth(80);
        Assert.False(bar.IsHealthBarFull());
        bar.IncreaseBlueHealth(30);
        Assert.Equal(-100, bar.health);
        Assert.Equal(1, bar.GetCurrentType());
        Assert.True(bar.IsHealthBarFull());
        // Adding 50 red from −100 gives −50. That clears the type to 0 and sets the blue scale to
        // 50/100 = 0.5.
        bar.IncreaseRedHealth(50);
        Assert.Equal(0, bar.GetCurrentType());
        Assert.Equal(0.5f, blue.localScale.x, 4);
        Assert.Equal(0, red.localScale.x);
        // Adding 500 red clamps health at 100, giving type 2 and a full red scale.
        bar.IncreaseRedHealth(500);
        Assert.Equal(100, bar.health);
        Assert.Equal(2, bar.GetCurrentType());
        Assert.Equal(1, red.localScale.x);
    }

    [Fact]
    public void RemapClampsRunsBackwardsAndIsNaNOnEqualBounds()
    {
        foreach (var remap in new System.Func<float, float, float, float, float, float>[] { GM.Remap, HealthBar.Remap, Minion.Remap })
        {
            // All three Remap versions must agree. With input 0..10 and output 0.25..0, the value
            // 5 is halfway and maps to 0.125. Inputs of 12 and −3 clamp to the output ends. Equal
            // input bounds divide 0 by 0, which gives NaN.
            Assert.Equal(0.125f, remap(5, 0, 10, 0.25f, 0), 5);
            Assert.Equal(0, remap(12, 0, 10, 0.25f, 0));
            Assert.Equal(0.25f, remap(-3, 0, 10, 0.25f, 0));
            Assert.True(float.IsNaN(remap(1, 1, 1, 0, 1)));
        }
    }

    [Fact]
    public void HSBColorKeepsEachHueSector()
    {
        var colors = new[] { new Color(1, 0.5f, 0), new Color(0.5f, 1, 0), new Color(0, 1, 0.5f), new Color(0, 0.5f, 1), new Color(0.5f, 0, 1), new Color(1, 0, 0.5f, 0.3f), new Color(0.4f, 0.4f, 0.4f) };
        // Each color must come back unchanged at ToString's three-decimal precision. The set
        // covers all six hue sectors, a partial alpha and a gray with no hue.
        foreach (var color in colors)
            Assert.Equal(color.ToString(), new HSBColor(color).ToColor().ToString());
        // Pure green maps to hue 1/3. Green 1 with half red is 30° before it, at 90°, which is hue
        // 0.25.
        Assert.Equal(0.25f, new HSBColor(new Color(0.5f, 1, 0)).h, 5);
    }

    [Fact]
    public void BeaconCallsOnlyTheNearestFreeMemberWithin100Units()
    {
        var members = new[] { 5f, 12f, 150f }.Select(x => JobTests.Civ(x, 0)).ToList();
        foreach (var member in members)
            member.GetComponent<Minion>().ChangeTeam(2);
        var beacon = GM.instance.P2.GetComponent<PlayerControl>().beacon;
        beacon.transform.position = Vector3.zero;
        // The member at 5 is already engaged, so the first Plant must call the one at 12. The
        // second Plant finds only the member at 150, past the 100-unit limit, and calls nobody.
        members[0].GetComponent<Wandering>().beaconEngaged = true;
        beacon.Plant();
        Assert.True(members[1].GetComponent<Wandering>().beaconEngaged);
        beacon.Plant();
        Assert.False(members[2].GetComponent<Wandering>().beaconEngaged);

        var empty = GM.instance.P1.GetComponent<PlayerControl>().beacon;
        // P1 has no team-1 members, so Plant and UnDeployMinions run with nobody to call.
        empty.Plant();
        empty.UnDeployMinions();
    }

    [Fact]
    public void AutoDestructDeactivatesOrDestroysOnceItsSystemsStop()
    {
        var go = new GameObject("Effect");
        var system = go.AddComponent<ParticleSystem>();
        system.loop = false;
        system.duration = 0.7f;
        go.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;
        // A non-looping 0.7-second system must keep the object active through 49 frames and
        // deactivate it by frame 51.
        Frames(49);
        Assert.True(go.activeSelf);
        Frames(2);
        Assert.False(go.activeSelf);
        go.GetComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = false;
        go.SetActive(true);
        system.Play();
        // With OnlyDeactivate cleared, the object must drop out of the hierarchy while activeSelf
        // stays true.
        Frames(51);
        Assert.True(go.activeSelf && !go.activeInHierarchy);
    }

    [Fact]
    public void AutoStopLoopedEffectStopsItsSystemsAfterEachEnable()
    {
        var go = new GameObject("Looped");
        // Components are added while the object is inactive, so the auto-stop timer starts at the
        // later SetActive(true).
        go.SetActive(false);
        var system = go.AddComponent<ParticleSystem>();
        new GameObject("Child").transform.parent = go.transform;
        var child = go.transform.Find("Child").gameObject.AddComponent<ParticleSystem>();
        var translate = go.AddComponent<CFX_Demo_Translate>();
        go.AddComponent<CFX_AutoStopLoopedEffect>().effectDuration = 0.5f;
        go.SetActive(true);
        Frames(20);
        Assert.True(system.IsAlive(true));
        // After 0.5 s of effect, the root and child systems must both be stopped and the Translate
        // component disabled.
        Frames(10);
        Assert.False(system.IsAlive(true) || child.IsAlive(false));
        Assert.False(translate.enabled);
        // Disabling and enabling again restarts the timer: the system is alive after 20 frames and
        // stopped after 30.
        go.SetActive(false);
        go.SetActive(true);
        system.Play();
        Frames(20);
        Assert.True(system.IsAlive());
        Frames(10);
        Assert.False(system.IsAlive());
    }

    [Fact]
    public void EffectsTurnAndMoveAsSet()
    {
        var rotate = new GameObject("Rotate").AddComponent<CFX_AutoRotate>();
        rotate.rotation = new Vector3(0, 90, 0);
        rotate.space = Space.World;
        var randomDir = new GameObject("Random Dir").AddComponent<CFX_Demo_RandomDir>();
        randomDir.min = new Vector3(10, 20, 30);
        randomDir.max = new Vector3(11, 21, 31);
        var fly = new GameObject("Fly").AddComponent<CFX_Demo_RandomDirectionTranslate>();
        fly.speed = 1;
        fly.gravity = true;
        var orbit = new GameObject("Camera").AddComponent<CFX_Demo_RotateCamera>();
        orbit.rotationCenter = new GameObject("Center").transform;
        orbit.transform.position = new Vector3(10, 0, 0);
        orbit.speed = 90;
        var translate = new GameObject("Translate").AddComponent<CFX_Demo_Translate>();
        translate.speed = 2;
        translate.rotation = Vector3.up;
        Frames(50);

        Assert.Equal(90, rotate.transform.eulerAngles.y, 2);
        var euler = randomDir.transform.eulerAngles;
        Assert.InRange(euler.x, 10, 11);
        Assert.InRange(euler.y, 20, 21);
        Assert.InRange(euler.z, 30, 31);
        Assert.Equal(0, fly.transform.position.x, 4);
        Assert.Equal(-9.81f, fly.transform.position.y, 2);
        Assert.InRange(fly.transform.position.z, 0, 1);
        // The camera starts at x = 10 around the origin. After 50 frames at speed 90 it must be at
        // (0, 0, −10), a quarter turn.
        Assert.Equal(-10, orbit.transform.position.z, 2);
        Assert.Equal(0, orbit.transform.position.x, 2);
        var expected = translate.transform.rotation * Vector3.forward * 2;
        Assert.Equal(expected.x, translate.transform.position.x, 3);
        Assert.Equal(expected.z, translate.transform.position.z, 3);
        Assert.Equal(0, translate.transform.eulerAngles.x, 3);
        // rotating is static, so it is set back to true for other tests. The ten frames between
        // must not move the camera.
        CFX_Demo_RotateCamera.rotating = false;
        Frames(10);
        CFX_Demo_RotateCamera.rotating = true;
        Assert.Equal(-10, orbit.transform.position.z, 2);
    }
}
