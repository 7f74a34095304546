/*
 * The start does the engine's part: Build makes the arena scene in code from the game's classes,
 * as the scene and the civilian prefab would hold them, and Feed holds the input of one line for
 * its frames and says what stands.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Builds the arena in code and drives it from text. Start sets the collision matrix, registers
/// Build as the scene and loads it. Feed then sets the held input and runs frames, and Status
/// reports the result.
/// </summary>
public static class Arena
{
    /// <summary>
    /// The key under which Build is registered in Engine.scenes and then loaded.
    /// </summary>
    public const string Name = "Arena";
    // Layers: each AOI meets only other minions' Geo AOI, the spell box only minion bodies.
    const int Body = 8, GeoAOI = 9, DiscoverAOI = 10, AttackAOI = 11, Spell = 12, Heroes = 13;

    public static void Start()
    {
        // Every pair among these layers, Default (0) included, is set to ignore except the three
        // pairs in meets, checked in both orders. So GeoAOI and DiscoverAOI touch, while Heroes
        // and Default touch nothing, not even themselves.
        int[] layers = { 0, Body, GeoAOI, DiscoverAOI, AttackAOI, Spell, Heroes };
        var meets = new[] { (DiscoverAOI, GeoAOI), (AttackAOI, GeoAOI), (Spell, Body) };
        foreach (int a in layers)
            foreach (int b in layers)
                Physics.IgnoreLayerCollision(a, b, !meets.Contains((a, b)) && !meets.Contains((b, a)));
        // Build must be registered before Load, which runs it and only afterwards wakes the active
        // objects it made, so no Awake sees a half-built scene.
        Engine.scenes[Name] = Build;
        Engine.Load(Name);
    }

    /// <summary>
    /// Parents first and sets localPosition after, so x and z are offsets from the parent, and y is
    /// always 0. Deactivating comes last, so an inactive object is already placed and parented.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, float x = 0, float z = 0, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        go.transform.localPosition = new Vector3(x, 0, z);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Makes a child object called name with one new T on it, e.g. a Text under the canvas.
    /// </summary>
    static T Add<T>(string name, GameObject parent, bool active = true) where T : Component, new() =>
        Make(name, parent, active: active).AddComponent<T>();

    /// <summary>
    /// The layer goes on the whole object, because overlap checks read gameObject.layer. So a
    /// sphere needs its own object when its layer differs from its owner's, as the AOIs below have.
    /// </summary>
    static SphereCollider Sphere(GameObject go, int layer, float radius, bool isTrigger)
    {
        go.layer = layer;
        var sphere = go.AddComponent<SphereCollider>();
        sphere.radius = radius;
        sphere.isTrigger = isTrigger;
        return sphere;
    }

    /// <summary>
    /// Fills GM's fields with objects made here. These are walls at z ±10 and x ±15, spawn points
    /// near the corners, field areas scaled 6 by 4, named sprites, UI parts, six levels, the
    /// civilian template and both heroes. The camera and the level layouts follow.
    /// </summary>
    static void Build()
    {
        var gm = Make("GM").AddComponent<GM>();
        gm.walls = new[] { Make("Top Wall", z: 10), Make("Bottom Wall", z: -10), Make("Left Wall", null, -15), Make("Right Wall", null, 15) }.Select(w => w.transform).ToArray();
        gm.spawnPts = new[] { Make("Spawn NW", null, -14, 8), Make("Spawn NE", null, 14, 8), Make("Spawn SW", null, -14, -8), Make("Spawn SE", null, 14, -8) }.Select(s => s.transform).ToArray();
        gm.field = new[] { Make("Field NW", null, -6, 4), Make("Field NE", null, 6, 4), Make("Field SW", null, -6, -4), Make("Field SE", null, 6, -4) }.Select(f => f.transform).ToArray();
        foreach (var f in gm.field) f.localScale = new Vector3(6, 1, 4);
        gm.m0 = new Sprite { name = "Civilian" };
        gm.m1 = new Sprite { name = "Blue Soldier" };
        gm.m2 = new Sprite { name = "Red Soldier" };
        gm.m1Icon = new Sprite { name = "Blue Icon" };
        gm.m2Icon = new Sprite { name = "Red Icon" };
        // Both armies start as one shared empty array.
        gm.p1Army = gm.p2Army = new GameObject[0];
        gm.fireworks = Add<ParticleSystem>("Fireworks", null);
        // Fireworks neither start on waking nor loop, so they play only when asked and stop being
        // alive one second after Play.
        gm.fireworks.playOnAwake = gm.fireworks.loop = false;
        gm.fireworks.duration = 1;
        var canvas = Make("Canvas");
        gm.blueScore = Add<Text>("Blue Score", canvas);
        gm.redScore = Add<Text>("Red Score", canvas);
        gm.levelText = Add<Text>("Level", canvas);
        gm.timerBar = Add<Image>("Timer Bar", canvas);
        gm.timerBar.color = new Color(0.2f, 1, 0.2f);
        gm.titleScreen = Add<Animator>("Title Screen", canvas).gameObject;
        // The title particles start inactive under the title screen, and the Messenger holds them
        // in parti.
        gm.titleScreen.AddComponent<Messenger>().parti = Make("Title Particles", gm.titleScreen, active: false);
        gm.gameOverScreen = Add<Animator>("Game Over Screen", canvas).gameObject;
        gm.winImage = new[] { "P1 Wins", "P2 Wins", "Draw" }.Select(n => Make(n, gm.gameOverScreen, active: false)).ToArray();
        gm.blueTint = new Color(0.3f, 0.5f, 1);
        gm.redTint = new Color(1, 0.35f, 0.3f);
        // Level i gets amount 6 + 2i and duration 10 + 2i: level 0 has 6 and 10, level 5 has 16
        // and 20.
        gm.levelDesign = Enumerable.Range(0, 6).Select(i => new GM.Setups { amount = 6 + 2 * i, duration = 10 + 2 * i }).ToArray();
        // The civilian is an inactive template, so it is never woken itself. Count("Civ") skips it
        // because tag lookups see only active objects.
        gm.civs = Civilian();
        // The heroes stand at x = -5 and x = 5 on the centre line.
        gm.P1 = Player(1, -5);
        gm.P2 = Player(2, 5);

        // The camera sits 20 above and 12 behind the centre.
        Make("Main Camera").AddComponent<CamMaster>().transform.position = new Vector3(0, 20, -12);
        var ld = Make("LD").AddComponent<LD>();
        // The three layouts start inactive under LD.
        ld.lvls = new[] { "Layout A", "Layout B", "Layout C" }.Select(n => Make(n, ld.gameObject, active: false)).ToArray();
    }

    /// <summary>
    /// Plays the part of the civilian prefab: a body sphere on Body, one NavMeshAgent shared by
    /// Minion and Wandering, a sprite with three animator controllers, and three AOI spheres, each
    /// on its own child so its layer can differ.
    /// </summary>
    static GameObject Civilian()
    {
        var civ = Make("Civ", active: false);
        civ.tag = "Civ";
        Sphere(civ, Body, 0.5f, false);
        var minion = civ.AddComponent<Minion>();
        var wander = civ.AddComponent<Wandering>();
        civ.AddComponent<AnimMaster>();
        // Minion and Wandering hold the same agent, so a destination set by either moves the one
        // body.
        minion.agent = wander.agent = civ.AddComponent<NavMeshAgent>();
        wander.sr = Add<SpriteRenderer>("Sprite", civ);
        wander.animCiv = wander.sr.gameObject.AddComponent<Animator>();
        wander.civController = wander.animCiv.runtimeAnimatorController = new RuntimeAnimatorController { name = "Civilian" };
        wander.bluController = new RuntimeAnimatorController { name = "Blue" };
        wander.redController = new RuntimeAnimatorController { name = "Red" };
        Add<TextMesh>("Info", civ);
        Make("Geo", civ);
        Sphere(Make("Geo AOI", civ), GeoAOI, 0.5f, false);
        // Discover reaches 4 and Attack reaches 1. Each meets only the 0.5 Geo AOI of another
        // minion, so another minion is found once the centres are under 4.5 apart and is in attack
        // reach under 1.5.
        Sphere(Make("Discover AOI", civ), DiscoverAOI, 4, true).gameObject.AddComponent<MinionDiscover>();
        Sphere(Make("Attack AOI", civ), AttackAOI, 1, true).gameObject.AddComponent<MinionAttack>();
        var bar = Make("Health Bar", civ);
        Make("Blue Bar Scale", bar);
        Make("Red Bar Scale", bar);
        bar.AddComponent<HealthBar>();
        wander.beaconIcon = Add<SpriteRenderer>("Beacon Icon", civ);
        wander.beaconIcon.enabled = false;
        wander.lr = Add<LineRenderer>("Path", civ);
        wander.lr.enabled = false;
        wander.parti = Add<ParticleSystem>("Particles", civ);
        wander.iconRoot = Make("Icon Root", civ, active: false).transform;
        wander.icon = Add<SpriteRenderer>("Icon", wander.iconRoot.gameObject);
        return civ;
    }

    /// <summary>
    /// Builds hero number player at x on the Heroes layer, which touches no layer. The spell box,
    /// nodes and effects are its children, and it gets its own beacon at the scene root.
    /// </summary>
    static GameObject Player(int player, float x)
    {
        var hero = Make("P" + player, x: x);
        hero.layer = Heroes;
        hero.AddComponent<Player>().playerType = player;
        var control = hero.AddComponent<PlayerControl>();
        control.player = player;
        control.CC = hero.AddComponent<CharacterController>();
        control.SR = hero.AddComponent<SpriteRenderer>();
        control.anim = hero.AddComponent<Animator>();
        control.leftNode = Make("Left Node", hero, -1.5f).transform;
        control.rightNode = Make("Right Node", hero, 1.5f).transform;
        // The spell box sits 1.5 to the hero's right and starts inactive. On Spell with radius 2,
        // it reaches bodies whose centres are under 2.5 from it.
        var box = Make("SpellBox", hero, 1.5f, active: false);
        Sphere(box, Spell, 2, true);
        control.spellBox = box.AddComponent<SpellBox>();
        control.transmission = Add<ParticleSystem>("Transmission", hero);
        control.lightning = Add<ParticleSystem>("Lightning", hero, false);

        // The beacon has no parent, so it stays put while the hero moves.
        var beacon = Make("Beacon P" + player).AddComponent<Beacon>();
        control.beacon = beacon;
        beacon.owner = player;
        // Its Root starts inactive; Hero reads root.activeSelf to tell whether the beacon is
        // shown.
        beacon.root = Make("Root", beacon.gameObject, active: false).transform;
        beacon.ring = Make("Ring", beacon.root.gameObject).transform;
        beacon.icon = Add<SpriteRenderer>("Icon", beacon.root.gameObject);
        beacon.parti = Add<ParticleSystem>("Particles", beacon.root.gameObject);
        return hero;
    }

    // Holds the names of one input line for its frames, then says what stands.
    public static string Feed(string line)
    {
        // Words are split on runs of spaces. A first word that is not a whole number returns the
        // usage line and runs no frame.
        var words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || !int.TryParse(words[0], out int frames))
            return "write <frames> [Name[=value] ...], e.g. 50 Hori_p1=-1 Cast_p2 (Cast, Mode, Hori, Verti with _p1 or _p2; H, Y)";
        // The held set is replaced, not merged, so a name left off this line is released. A bare
        // name holds 1, and Name=value holds the value read with a point decimal, so Hori_p1=-1
        // gives -1. A name written twice makes ToDictionary throw. A button counts as pressed only
        // in the first frame it is held, so pressing it again needs a line without it in between.
        Input.held = words.Skip(1).Select(w => w.Split('=')).ToDictionary(w => w[0], w => w.Length > 1 ? float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture) : 1);
        // Zero or negative frames run nothing and only report.
        for (int i = 0; i < frames; i++)
            Engine.Frame();
        return Status();
    }

    static string Status()
    {
        var gm = GM.instance;
        // The first active win image gives the winner: index 0 is P1, 1 is P2 and 2 a draw, while
        // none gives -.
        int win = System.Array.FindIndex(gm.winImage, w => w.activeInHierarchy);
        return string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "t={0:F2} level={1} blue={2} red={3} bar={4:F2} {5} civ={6} army1={7} army2={8} {9} {10} win={11}",
            Time.time, gm.levelText.text, gm.blueScore.text, gm.redScore.text, gm.timerBar.fillAmount, gm.timerBar.color,
            Count("Civ"), Count("Army1"), Count("Army2"), Hero(gm.P1, "Army1"), Hero(gm.P2, "Army2"),
            win < 0 ? "-" : new[] { "P1", "P2", "draw" }[win]);
    }

    /// <summary>
    /// Counts only active objects with the tag.
    /// </summary>
    static int Count(string tag) => GameObject.FindGameObjectsWithTag(tag).Length;

    static string Hero(GameObject hero, string army)
    {
        var control = hero.GetComponent<PlayerControl>();
        var beacon = control.beacon.transform.position;
        // Members without a Wandering count as not walking, since the null from ?. is not equal to
        // true.
        int walking = GameObject.FindGameObjectsWithTag(army).Count(m => m.GetComponent<Wandering>()?.beaconEngaged == true);
        // The beacon position and walkers are shown only while its root is active; otherwise it
        // reads beacon=-.
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}=({1:F1},{2:F1},{3}) beacon={4}",
            hero.name, hero.transform.position.x, hero.transform.position.z, control.mode,
            control.beacon.root.gameObject.activeSelf ? $"({beacon.x:F1},{beacon.z:F1}) walking={walking}" : "-");
    }
}
