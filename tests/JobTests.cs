// The jobs, played through the example's scene with input given as a player gives it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// Each test reads the GM captured after the constructor's first frame; the restart test
    /// compares it with GM.instance to see whether a new game manager replaced it.
    /// </summary>
    GM gm;

    /// <summary>
    /// xUnit builds a new JobTests for every test, so each test begins from a freshly started
    /// arena. The assembly attribute turns off parallel runs because all tests share GM.instance
    /// and the scene's tag lookups.
    /// </summary>
    public JobTests()
    {
        Arena.Start();
        Arena.Feed("1");
        gm = GM.instance;
    }

    // A civilian of the prefab put down where GM spawns them, with one frame to start.
    public static GameObject Civ(float x, float z)
    {
        // The copy is placed at ground height, and one frame runs before the caller uses it. The
        // method is public and static so RuleTests can place members the same way.
        var civ = Object.Instantiate(GM.instance.civs, new Vector3(x, 0, z), Quaternion.identity);
        Arena.Feed("1");
        return civ;
    }

    // A quiet arena: the match that Cast starts spawns nobody near the members a test puts down.
    void Quiet()
    {
        // Setting every level's amount to zero means any level the match starts spawns no
        // civilians, so the members a test places are the only ones near the heroes.
        foreach (var level in gm.levelDesign)
            level.amount = 0;
    }

    /// <summary>
    /// Conversion changes a member's tag, so counting "Civ", "Army1" or "Army2" tracks how many
    /// members each side holds.
    /// </summary>
    static int Count(string tag) => GameObject.FindGameObjectsWithTag(tag).Length;

    [Fact]
    public void CastOnTitleRunsLevelsThatSpawnCiviliansWhileTheTimerBarTurnsRed()
    {
        // Cast_p2 on the title screen is expected to set the title Animator's "startGame" float to
        // 1. No civilians appear within the next 20 frames, but the first level appears within
        // another 10.
        Arena.Feed("1 Cast_p2");
        Assert.Equal(1, gm.titleScreen.GetComponent<Animator>().GetFloat("startGame"));
        Arena.Feed("20");
        Assert.Equal(0, Count("Civ"));
        Arena.Feed("10");
        Assert.Equal("1/6", gm.levelText.text);
        Assert.Equal(gm.levelDesign[0].amount, Count("Civ"));
        // The bar's hue must be 0.25 × (1 − fill). A full bar gives hue 0, which is red; a fill of
        // 0.9 gives 0.025. Saturation stays 0.8 and brightness stays 1.
        foreach (int frames in new[] { 5, 470 })
        {
            Arena.Feed(frames.ToString());
            var hue = new HSBColor(gm.timerBar.color);
            Assert.Equal(0.25f * (1 - gm.timerBar.fillAmount), hue.h, 3);
            Assert.Equal(0.8f, hue.s, 3);
            Assert.Equal(1, hue.b, 3);
        }
        // After 475 frames the bar is still at least 0.9 full. Thirty frames later the second
        // level has added its own amount to the first.
        Assert.InRange(gm.timerBar.fillAmount, 0.9f, 1);
        Arena.Feed("30");
        Assert.Equal("2/6", gm.levelText.text);
        Assert.Equal(gm.levelDesign[0].amount + gm.levelDesign[1].amount, Count("Civ"));
    }

    [Fact]
    public void HSpawnsCiviliansThatWalkIntoAFieldWaitThenWander()
    {
        Arena.Feed("1 H");
        var civs = GameObject.FindGameObjectsWithTag("Civ");
        // Pressing H is expected to spawn between 4 and 9 civilians.
        Assert.InRange(civs.Length, 4, 9);
        // Each civilian moves through three phases: 0 while walking out, 1 once it stands still
        // inside a field, and 2 once it walks again. All must reach phase 2 within 600 frames.
        var phase = civs.ToDictionary(c => c, c => 0);
        for (int i = 0; i < 600; i++)
        {
            Arena.Feed("1");
            foreach (var civ in civs)
            {
                bool walking = civ.GetComponent<UnityEngine.AI.NavMeshAgent>().velocity.sqrMagnitude > 0;
                // This is a box test on each field. On each axis it takes the distance from the
                // field's centre minus half the field's scale, then keeps the larger of the two. A
                // value of 0.1 or less counts as inside. For example, a field 10 wide at x = 0
                // accepts x = 5.05, because 5.05 − 5 = 0.05.
                bool inField = gm.field.Any(f => Mathf.Max(System.Math.Abs(civ.transform.position.x - f.position.x) - f.localScale.x / 2,
                    System.Math.Abs(civ.transform.position.z - f.position.z) - f.localScale.z / 2) <= 0.1f);
                // Because && binds tighter than ||, this reads as (phase 0, standing and in a
                // field) or (phase 1 and walking).
                if (phase[civ] == 0 && !walking && inField || phase[civ] == 1 && walking)
                    phase[civ]++;
            }
        }
        Assert.All(phase.Values, p => Assert.Equal(2, p));
    }

    [Fact]
    public void AxesWalkTheHeroAndTurnHisSpriteAndSpellBox()
    {
        var control = gm.P1.GetComponent<PlayerControl>();
        // Fifty frames with the horizontal axis at −1 and the vertical axis at 1 must take P1 to x
        // = −12, z = 7. They must also flip his sprite and move the spell box to the left node.
        Arena.Feed("50 Hori_p1=-1 Verti_p1=1");
        Assert.Equal(-12, gm.P1.transform.position.x, 2);
        Assert.Equal(7, gm.P1.transform.position.z, 2);
        Assert.True(control.SR.flipX);
        Assert.Equal(control.leftNode.localPosition, control.spellBox.transform.localPosition);
        Arena.Feed("1 Hori_p1=1");
        Assert.False(control.SR.flipX);
        Assert.Equal(control.rightNode.localPosition, control.spellBox.transform.localPosition);
    }

    [Fact]
    public void SwitchingToBeaconModeWhileCastingEndsTheCast()
    {
        var control = gm.P1.GetComponent<PlayerControl>();
        Arena.Feed("1 Cast_p1");
        // Pressing Mode while Cast is held must hide the spell box at once.
        Arena.Feed("1 Cast_p1 Mode_p1");
        Assert.False(control.spellBox.gameObject.activeSelf);
        Arena.Feed("1");
        // After a second Mode press, ten frames to the right must move the hero past x = −4.5, and
        // the "transmit" float must stay 0.
        Arena.Feed("1 Mode_p1");
        Arena.Feed("10 Hori_p1=1");
        Assert.True(gm.P1.transform.position.x > -4.5f);
        Assert.Equal(0, control.anim.GetFloat("transmit"));
    }

    [Fact]
    public void HoldingCastConvertsACivilianWithFireworksAndAShake()
    {
        Quiet();
        // The civilian is placed at x = −3.5, where holding Cast is expected to reach it within
        // 100 frames.
        var civ = Civ(-3.5f, 0);
        var camera = CamMaster.instance.transform;
        var rest = camera.position;
        var box = gm.P1.GetComponent<PlayerControl>().spellBox.gameObject;
        Arena.Feed("1 Cast_p1");
        Assert.True(box.activeSelf);
        // The loop stops as soon as the tag changes, so the assertions see the frame of
        // conversion. At that frame the fireworks still sit on the civilian and the camera is
        // still shaken away from its rest position.
        for (int i = 0; i < 100 && civ.tag == "Civ"; i++)
            Arena.Feed("1 Cast_p1");
        var wander = civ.GetComponent<Wandering>();
        Assert.Equal("Army1", civ.tag);
        Assert.Equal(gm.blueTint, wander.sr.color);
        Assert.Same(wander.bluController, wander.animCiv.runtimeAnimatorController);
        Assert.Equal("1/180", gm.blueScore.text);
        Assert.True(gm.fireworks.IsAlive());
        Assert.Equal(civ.transform.position, gm.fireworks.transform.position);
        Assert.NotEqual(rest, camera.position);
        // Ten frames without Cast must hide the spell box and bring the camera back to exactly its
        // rest position.
        Arena.Feed("10");
        Assert.False(box.activeSelf);
        Assert.Equal(rest, camera.position);
    }

    [Fact]
    public void HeroTurnsAnEnemyMemberCivilianBeforeWinningIt()
    {
        Quiet();
        var member = Civ(6.5f, 0);
        // One hundred frames of Cast_p2 turn the member to Army2. It is then moved beside P1 at x
        // = −3.5.
        Arena.Feed("100 Cast_p2");
        Assert.Equal("Army2", member.tag);
        member.transform.position = new Vector3(-3.5f, 0, 0);
        int civilianFrames = 0;
        for (int i = 0; i < 200 && member.tag != "Army1"; i++)
        {
            Arena.Feed("1 Cast_p1");
            // The member must pass through Civ before becoming Army1, staying Civ for 100 to 130
            // frames. After that, blue scores 1 and red scores 0.
            civilianFrames += member.tag == "Civ" ? 1 : 0;
        }
        Assert.Equal("Army1", member.tag);
        Assert.InRange(civilianFrames, 100, 130);
        Assert.Equal("1/180", gm.blueScore.text);
        Assert.Equal("0/180", gm.redScore.text);
    }

    [Fact]
    public void BeaconCallsTheNearestFreeMemberWhoWalksThereAndIsFreedByMode()
    {
        Quiet();
        var near = Civ(-12, 0);
        var far = Civ(-8, 0);
        // Both members join team 1. The near one, at −12, lies closer to where the beacon ends up
        // than the far one, at −8.
        near.GetComponent<Minion>().ChangeTeam(1);
        far.GetComponent<Minion>().ChangeTeam(1);
        var beacon = gm.P1.GetComponent<PlayerControl>().beacon;
        // Mode shows P1's beacon at the hero's position with the team-1 icon.
        Arena.Feed("1 Mode_p1");
        Assert.True(beacon.root.gameObject.activeSelf);
        Assert.Equal(gm.P1.transform.position, beacon.transform.position);
        Assert.Same(gm.m1Icon, beacon.icon.sprite);
        // Walking left for 100 frames must carry the beacon to an x between −15.4 and −15.
        Arena.Feed("100 Hori_p1=-1");
        Assert.InRange(beacon.transform.position.x, -15.4f, -15);
        // Cast plants the beacon, and one frame later only the nearer member is engaged, with its
        // line and icon shown.
        Arena.Feed("1 Cast_p1");
        Arena.Feed("1");
        var walker = near.GetComponent<Wandering>();
        Assert.True(walker.beaconEngaged);
        Assert.False(far.GetComponent<Wandering>().beaconEngaged);
        Assert.True(walker.lr.enabled && walker.iconRoot.gameObject.activeSelf);
        // The walker must arrive within 150 frames, ending less than 0.5 from the beacon, with its
        // icon hidden. Within the next 100 frames it must move again on its own.
        for (int i = 0; i < 150 && walker.beaconEngaged; i++)
            Arena.Feed("1");
        Assert.False(walker.beaconEngaged);
        Assert.False(walker.iconRoot.gameObject.activeSelf);
        Assert.InRange(Vector3.Distance(near.transform.position, beacon.transform.position), 0, 0.5f);
        bool wanders = false;
        for (int i = 0; i < 100; i++)
        {
            Arena.Feed("1");
            wanders |= near.GetComponent<UnityEngine.AI.NavMeshAgent>().velocity.sqrMagnitude > 0;
        }
        Assert.True(wanders);

        // After leaving beacon mode and entering it again, planting must now engage the far
        // member. A final Mode press hides the beacon and releases that member.
        Arena.Feed("1 Mode_p1");
        Arena.Feed("1");
        Arena.Feed("1 Mode_p1");
        Arena.Feed("1 Cast_p1");
        Assert.True(far.GetComponent<Wandering>().beaconEngaged);
        Arena.Feed("1 Mode_p1");
        Assert.False(beacon.root.gameObject.activeSelf);
        Assert.False(far.GetComponent<Wandering>().beaconEngaged);
    }

    [Fact]
    public void SoldierChasesAndConvertsACivilianWhoseAttackAOIItMeets()
    {
        var soldier = Civ(0, 0);
        soldier.GetComponent<Minion>().ChangeTeam(1);
        var civ = Civ(3.5f, 0);
        var animator = soldier.GetComponent<Wandering>().animCiv;
        // The loop waits until the soldier's "move" float turns nonzero. The first nonzero value
        // must equal 3.5 × 3.5 = 12.25, the squared distance at which the civilian was placed.
        for (int i = 0; i < 70 && animator.GetFloat("move") == 0; i++)
            Arena.Feed("1");
        Assert.Equal(3.5f * 3.5f, animator.GetFloat("move"), 2);
        bool attacked = false;
        // Within 400 frames the civilian must turn Army1. The soldier must stay Army1 on every
        // frame, and "attack" must reach 1 at least once.
        for (int i = 0; i < 400 && civ.tag == "Civ"; i++)
        {
            Arena.Feed("1");
            attacked |= animator.GetFloat("attack") == 1;
            Assert.Equal("Army1", soldier.tag);
        }
        Assert.True(attacked);
        Assert.Equal("Army1", civ.tag);
        Assert.Equal(gm.blueTint, civ.GetComponent<Wandering>().sr.color);
        // One hundred frames after the conversion, the soldier's "attack" and "move" floats must
        // both be back to 0.
        Arena.Feed("100");
        Assert.Equal(0, animator.GetFloat("attack"));
        Assert.Equal(0, animator.GetFloat("move"));
    }

    /// <summary>
    /// The health value is read from the member's child named "Health Bar". Blue and red push it in
    /// opposite directions.
    /// </summary>
    static float Bar(GameObject member) => member.transform.Find("Health Bar").GetComponent<HealthBar>().health;

    [Fact]
    public void SoldierDropsTheChaseOfACivilianWhoLeavesItsDiscoverArea()
    {
        var soldier = Civ(0, 0);
        soldier.GetComponent<Minion>().ChangeTeam(1);
        var civ = Civ(3.5f, 0);
        for (int i = 0; i < 70 && soldier.transform.position.x == 0; i++)
            Arena.Feed("1");
        // Once the soldier has started moving, the civilian is moved to x = 12. After 150 frames
        // the soldier must have stopped between 0.1 and 4, and the civilian must still be Civ.
        civ.transform.position = new Vector3(12, 0, 0);
        Arena.Feed("150");
        Assert.InRange(soldier.transform.position.x, 0.1f, 4);
        Assert.Equal("Civ", civ.tag);
    }

    [Fact]
    public void ConversionGoesOnWhileAnEnemyStaysInTheAttackAreaAndStopsWhenItLeaves()
    {
        var civ = Civ(0, 0);
        var stays = Civ(4, 0);
        var leaves = Civ(-4, 0);
        stays.GetComponent<Minion>().ChangeTeam(1);
        leaves.GetComponent<Minion>().ChangeTeam(1);
        // The loop waits until both team-1 members are within 1 unit of the civilian along x. Then
        // one of them is sent 40 units away, and the conversion must still finish with the other
        // alone.
        for (int i = 0; i < 200 && (stays.transform.position.x > 1 || leaves.transform.position.x < -1); i++)
            Arena.Feed("1");
        leaves.transform.position = new Vector3(-40, 0, 0);
        for (int i = 0; i < 400 && civ.tag == "Civ"; i++)
            Arena.Feed("1");
        Assert.Equal("Army1", civ.tag);

        var soldier = Civ(0, -8);
        var enemy = Civ(4, -8);
        soldier.GetComponent<Minion>().ChangeTeam(1);
        enemy.GetComponent<Minion>().ChangeTeam(2);
        // The loop waits until the enemy has pushed the soldier's health to 5. After the enemy is
        // moved away, 50 frames must leave that value unchanged.
        for (int i = 0; i < 200 && Bar(soldier) < 5; i++)
            Arena.Feed("1");
        enemy.transform.position = new Vector3(20, 0, -8);
        float bar = Bar(soldier);
        Arena.Feed("50");
        Assert.Equal(bar, Bar(soldier), 2);
    }

    /// <summary>
    /// These members are bare GameObjects with only a tag. UpdateArmy counts them all the same.
    /// </summary>
    static List<GameObject> Army(string tag, int members) =>
        Enumerable.Range(0, members).Select(i => new GameObject("Member") { tag = tag }).ToList();

    [Fact]
    public void AnArmyPast180EndsTheGameAndCastLaterRestarts()
    {
        // 181 blue members exceed 180, which ends the game with the first win image, the blue one.
        Army("Army1", 181);
        Army("Army2", 3);
        gm.UpdateArmy();
        Assert.Equal("181/180", gm.blueScore.text);
        Assert.Equal("3/180", gm.redScore.text);
        Assert.True(gm.gameOverScreen.activeSelf);
        Assert.Equal(new[] { true, false, false }, gm.winImage.Select(w => w.activeSelf));
        // A Cast after 140 frames must not restart, since GM.instance stays the same. A Cast 20
        // frames later must replace it with a new instance that has no Army1 members.
        Arena.Feed("140");
        Arena.Feed("1 Cast_p1");
        Assert.Same(gm, GM.instance);
        Arena.Feed("20");
        Arena.Feed("1 Cast_p1");
        Assert.NotSame(gm, GM.instance);
        Assert.Equal(0, Count("Army1"));
    }

    [Fact]
    public void UpdateArmyNeedsStrictlyMoreThan180AndShowsTheWinnerOrADraw()
    {
        // Exactly 180 is not enough to end the game. 181 red against 180 blue shows the second
        // image.
        Army("Army1", 180);
        gm.UpdateArmy();
        Assert.False(gm.gameOver);
        Army("Army2", 181);
        gm.UpdateArmy();
        Assert.Equal(new[] { false, true, false }, gm.winImage.Select(w => w.activeSelf));

        // After a new Start, the gm field still points to the old manager, so the tie of 181 each
        // is checked through GM.instance. The expected result is the third image, the draw.
        Arena.Start();
        Army("Army1", 181);
        Army("Army2", 181);
        GM.instance.UpdateArmy();
        Assert.Equal(new[] { false, false, true }, GM.instance.winImage.Select(w => w.activeSelf));
    }

    [Fact]
    public void YPrintsEachCiviliansOwnerAnimatorAndMove()
    {
        Civ(0, 0);
        var output = new StringWriter();
        var console = System.Console.Out;
        // Console output is captured and then restored. Removing \r makes the expected text hold
        // on either line ending.
        System.Console.SetOut(output);
        Arena.Feed("1 Y");
        System.Console.SetOut(console);
        Assert.Equal("Getting data from: 0\nSprite (UnityEngine.Animator)\nFLOATS is : 0\n", output.ToString().Replace("\r", ""));
    }

    [Fact]
    public void LDShowsOneLayoutAndMessengerSwitchesItsObject()
    {
        // The LD is found among untagged objects, and exactly one of its layouts must be active.
        var ld = GameObject.FindGameObjectsWithTag("Untagged").Select(g => g.GetComponent<LD>()).First(l => l != null);
        Assert.Single(ld.lvls, l => l.activeSelf);
        var messenger = gm.titleScreen.GetComponent<Messenger>();
        messenger.ShowParti();
        Assert.True(messenger.parti.activeSelf);
        messenger.HideParti();
        Assert.False(messenger.parti.activeSelf);
    }
}
