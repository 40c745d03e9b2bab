/*
 * Builds both scenes' objects in code and registers the builders with Engine as scenes 0 and 1.
 * Each builder first makes an inactive prefabs root, then calls Common for the sound, colour,
 * cloud, event-system and camera objects that both scenes hold. It then adds its own objects and
 * wires component fields by direct assignment. Small helpers (Make, Cube, Label, Button, Named)
 * create objects with preset components, tags and names, and every asset here is a blank that
 * carries only a name. The game scene's five mode controllers are built inactive, each with its
 * block prefab parked under the prefabs root.
 */
using System;
using System.Collections.Generic;
using ShareImage;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the two scenes in code, as Unity would load them: scene 0 the menu, scene 1 the game.
/// Only the objects and field values that the scripts look up; art is blank.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Tower and Mode index this by (int)mode to name objects, so its order must follow the
    /// GameMode values; a mode whose value is 5 or more would throw IndexOutOfRangeException.
    /// </summary>
    static readonly string[] modeNames = { "tube", "cross", "tower", "rail", "ladder" };

    /// <summary>
    /// Host.Start calls this before Engine.LoadScene(0), so both builders are known before the
    /// first scene loads.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene(0, BuildMenu);
        Engine.RegisterScene(1, BuildGame);
    }

    //************************************************************

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        // The listed component types are added when the object is created; callers that need to
        // set fields on a script add it afterwards with AddComponent.
        var go = new GameObject(name, components);
        // With worldPositionStays false the child keeps its local values instead of being adjusted
        // to hold its world pose; callers set localPosition after this anyway. A null parent
        // leaves the object at the scene root.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// The BoxCollider stays enabled unless the caller turns it off, as the Tube pair does for its
    /// two parts.
    /// </summary>
    static GameObject Cube(string name, Transform parent, Vector3 localPosition, Vector3 scale, Material material)
    {
        GameObject go = Make(name, parent, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
        go.transform.localPosition = localPosition;
        go.transform.localScale = scale;
        // sharedMaterial assigns the one Material object, so every cube given floorMat or cubeMat
        // shares the same instance.
        go.GetComponent<MeshRenderer>().sharedMaterial = material;
        return go;
    }

    /// <summary>
    /// No caller here passes a tag, so every label, including the ones Button makes, is tagged
    /// textColor.
    /// </summary>
    static Text Label(string name, Transform parent, string text, string tag = "textColor")
    {
        GameObject go = Make(name, parent, typeof(RectTransform), typeof(Text), typeof(Shadow));
        go.tag = tag;
        Text t = go.GetComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// A null onClick leaves the button with no listener, as for rapid and the menu's hztest wiring
    /// aside. A null label adds no child text, so the menu buttons have none.
    /// </summary>
    static GameObject Button(string name, Transform parent, UnityAction onClick, string label = null)
    {
        GameObject go = Make(name, parent, typeof(RectTransform), typeof(Image), typeof(Button));
        go.tag = "outlineColor";
        if (onClick != null) go.GetComponent<Button>().onClick.AddListener(onClick);
        // The child is named after the button plus Label, e.g. shareLabel for share.
        if (label != null) Label(name + "Label", go.transform, label);
        return go;
    }

    /// <summary>
    /// Works for any UnityEngine.Object with a parameterless constructor;
    /// Named&lt;AudioClip&gt;("play") gives a clip named play that holds no data.
    /// </summary>
    static T Named<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

    static Material Mat(string name) => Named<Material>(name);

    /// <summary>
    /// Objects kept under an inactive parent serve as prefabs.
    /// </summary>
    static Transform Prefabs()
    {
        // Each builder calls this first, so each scene gets its own prefabs root.
        GameObject prefabs = Make("prefabs", null);
        // Made inactive before any child is added, so everything put under it is inactive in the
        // hierarchy and serves only as a template.
        prefabs.SetActive(false);
        return prefabs.transform;
    }

    /// <summary>
    /// The parts that both scenes hold: sound, colours, clouds, the event system, the camera and
    /// the background.
    /// </summary>
    static Camera Common(Transform prefabs, Vector3 cameraPosition)
    {
        GameObject sound = Make("SoundManager", null, typeof(AudioSource), typeof(SoundManager));
        SoundManager sm = sound.GetComponent<SoundManager>();
        // Clip names are 1-based, so these give perfect1 to perfect5, block1 to block3 and click1
        // to click2.
        sm.perfectBlocks = Clips("perfect", 5);
        sm.normalBlocks = Clips("block", 3);
        sm.menuClicks = Clips("click", 2);
        sm.gameOver = Named<AudioClip>("gameOver");
        sm.towerUnlock = Named<AudioClip>("towerUnlock");
        sm.play = Named<AudioClip>("play");
        sm.highscore = Named<AudioClip>("highscore");

        ColorManager cm = Make("ColorManager", null).AddComponent<ColorManager>();
        // Five full colours here and four greys on the next line.
        cm.colors = new List<Color> { new Color(0.95f, 0.3f, 0.3f), new Color(0.3f, 0.8f, 0.4f), new Color(0.3f, 0.5f, 0.95f), new Color(0.95f, 0.8f, 0.2f), new Color(0.7f, 0.4f, 0.9f) };
        cm.grayScale = new List<Color> { new Color(0.35f, 0.35f, 0.35f), new Color(0.5f, 0.5f, 0.5f), new Color(0.65f, 0.65f, 0.65f), new Color(0.8f, 0.8f, 0.8f) };
        // Three schemes; Scheme gives each one a bg sprite named day, dusk or night, and each
        // bgColor has alpha 0.5.
        cm.shemes = new List<ColorScheme>
        {
            Scheme("day", Color.white, new Color(0.2f, 0.4f, 0.8f), new Color(0.4f, 0.7f, 0.4f), new Color(0.5f, 0.75f, 1f, 0.5f)),
            Scheme("dusk", new Color(1f, 0.9f, 0.8f), new Color(0.5f, 0.2f, 0.3f), new Color(0.6f, 0.4f, 0.3f), new Color(0.95f, 0.55f, 0.4f, 0.5f)),
            Scheme("night", new Color(0.9f, 0.9f, 1f), new Color(0.1f, 0.1f, 0.3f), new Color(0.3f, 0.3f, 0.45f), new Color(0.1f, 0.1f, 0.25f, 0.5f)),
        };

        // The one cloud prefab lives under the inactive prefabs root and is used for both cloud1
        // and cloud2.
        GameObject cloud = Make("cloud", prefabs, typeof(MeshFilter), typeof(MeshRenderer), typeof(Cloud));
        cloud.GetComponent<Cloud>().movementDir = new Vector3(1, 0, 0);
        CloudSpawner cs = Make("clouds", null).AddComponent<CloudSpawner>();
        // The spawner stands at x -30, 20 units behind the origin in z.
        cs.transform.position = new Vector3(-30, 0, 20);
        cs.cloud1 = cs.cloud2 = cloud;
        cs.avMeshes = new[] { Named<Mesh>("cloudA"), Named<Mesh>("cloudB"), Named<Mesh>("cloudC") };
        cs.starMesh = Named<Mesh>("star");
        cs.starMaterial = Mat("star");
        cs.cloudMaterial = Mat("cloud");

        Make("EventSystem", null, typeof(EventSystem));

        GameObject cam = Make("Main Camera", null, typeof(Camera));
        // The MainCamera tag lets Camera.main find this camera, which Host.Screen relies on to
        // print its position.
        cam.tag = "MainCamera";
        cam.transform.position = cameraPosition;
        // As a camera child 40 units ahead, bgGrad moves with the camera; BuildGame later finds it
        // by this name for CameraController.bg.
        Make("bgGrad", cam.transform, typeof(SpriteRenderer)).transform.localPosition = new Vector3(0, 0, 40);
        return cam.GetComponent<Camera>();
    }

    /// <summary>
    /// For example Clips("click", 2) fills a two-slot array with click1 and click2.
    /// </summary>
    static AudioClip[] Clips(string name, int count)
    {
        var clips = new AudioClip[count];
        for (int i = 0; i < count; i++) clips[i] = Named<AudioClip>(name + (i + 1));
        return clips;
    }

    static ColorScheme Scheme(string name, Color text, Color outline, Color floor, Color bg) =>
        new ColorScheme { textColor = text, outlineColor = outline, floorColor = floor, bgColor = bg, bg = Named<Sprite>(name) };

    //************************************************************

    /// <summary>
    /// Scene 0: five mode towers along x, the camera that slides over them, and the menu buttons.
    /// </summary>
    static void BuildMenu()
    {
        Transform prefabs = Prefabs();
        Camera cam = Common(prefabs, new Vector3(-8, 5, -14));
        // A rigidbody with no gravity and drag 2 lets the camera coast and slow down once it has a
        // velocity.
        Rigidbody camBody = cam.gameObject.AddComponent<Rigidbody>();
        camBody.useGravity = false;
        camBody.drag = 2f;
        // With Y, Z and rotation frozen the camera can move only along x, the axis on which the
        // five towers stand.
        camBody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;

        MenuController menu = Make("MenuController", null).AddComponent<MenuController>();
        menu.mainCam = cam.transform;
        menu.soundOn = Named<Sprite>("soundOn");
        menu.soundOff = Named<Sprite>("soundOff");

        // All five towers share these two material instances.
        Material floorMat = Mat("floor"), cubeMat = Mat("cube");
        // x position, purchasable, store id, blocks needed
        Tower(ModeController.GameMode.CROSS, -8, false, string.Empty, 0, floorMat, cubeMat);
        Tower(ModeController.GameMode.TUBE, 0, true, "mode0", 300, floorMat, cubeMat);
        Tower(ModeController.GameMode.TOWER, 8, true, "mode2", 50, floorMat, cubeMat);
        Tower(ModeController.GameMode.RAIL, 16, true, "mode3", 100, floorMat, cubeMat);
        Tower(ModeController.GameMode.LADDER, 24, true, "mode4", 200, floorMat, cubeMat);

        Transform canvas = Make("Canvas", null, typeof(RectTransform)).transform;
        // The swipe label is kept on the controller; the other two labels are only found through
        // their UIEffect components.
        menu.swipeText = Label("swipe", canvas, "SWIPE TO SEE MORE MODES");
        UIEffect flashing = Label("tapToPlay", canvas, "TAP A TOWER TO PLAY").gameObject.AddComponent<UIEffect>();
        flashing.type = UIEffect.EffectType.FLASHING;
        flashing.speed = 3f;
        UIEffect billboard = Label("news", canvas, "NEW: HARDCORE MODE IN EVERY TOWER").gameObject.AddComponent<UIEffect>();
        billboard.type = UIEffect.EffectType.BILLBOARD;
        billboard.speed = 4f;

        // buts groups the six menu buttons under one UIMover, so they move together.
        Transform buts = Make("buts", canvas, typeof(RectTransform), typeof(UIMover)).transform;
        // Only the sound button's Image is kept, as soundIm, next to the soundOn and soundOff
        // sprites set above.
        menu.soundIm = Button("sound", buts, menu.SwitchSounds).GetComponent<Image>();
        Button("achievements", buts, menu.ShowAchivements);
        Button("noads", buts, menu.BuyNoAds);
        Button("rate", buts, menu.Rate);
        Button("like", buts, menu.Like);
        Button("restore", buts, menu.RestoreIAP);
        // hztest sits directly on the canvas, outside buts, so it does not move with the other
        // buttons.
        Button("hztest", canvas, menu.ShowHZ);

        GameObject loader = Make("iapLoader", canvas, typeof(RectTransform), typeof(Image));
        // The loader's Image starts disabled and its spinner child starts inactive, so neither
        // shows until something turns them on.
        loader.GetComponent<Image>().enabled = false;
        Make("spinner", loader.transform, typeof(RectTransform), typeof(Image)).SetActive(false);
    }

    static void Tower(ModeController.GameMode mode, float x, bool purchasable, string itemId, int neededBlocks, Material floorMat, Material cubeMat)
    {
        string n = modeNames[(int)mode];
        // The root has no mesh; its collider stands in for the whole tower.
        GameObject root = Make(n, null, typeof(BoxCollider));
        root.transform.position = new Vector3(x, 0, 0);
        BoxCollider box = root.GetComponent<BoxCollider>();
        // Centre 3 and height 6 make the box span y 0 to 6 and 4 wide, which covers all six
        // blocks. A click anywhere on the tower therefore hits the root.
        box.center = new Vector3(0, 3, 0);
        box.size = new Vector3(4, 6, 4);
        DemoTower tower = root.AddComponent<DemoTower>();
        tower.mode = mode;
        tower.purchasable = purchasable;
        tower.soomlaItemID = itemId;
        tower.neededBlocks = neededBlocks;

        // The floor slab is 0.5 thick and centred at -0.25, so its top lies at y 0, where the
        // first block's bottom is.
        Cube("floor", root.transform, new Vector3(0, -0.25f, 0), new Vector3(4, 0.5f, 4), floorMat).tag = "floor";
        Transform blocks = Make("Blocks", root.transform).transform;
        for (int i = 0; i < 6; i++)
        {
            // Centres run from y 0.5 to 5.5 and x alternates between -0.5 and 0.5, so for example
            // i = 3 sits at (0.5, 3.5, 0).
            GameObject cube = Cube("cube" + i, blocks, new Vector3(i % 2 == 0 ? -0.5f : 0.5f, 0.5f + i, 0), new Vector3(1, 1, 2), cubeMat);
            // Kinematic, so the display blocks hold their places instead of falling under physics.
            cube.AddComponent<Rigidbody>().isKinematic = true;
            cube.AddComponent<ColorRandomizer>();
        }
        tower.cubes = blocks;

        GameObject bestPanel = Make(n + "BestPanel", root.transform);
        // The best and locked panels both start inactive; their TextMeshPro texts are created
        // under them and assigned to best, blocks and price.
        bestPanel.SetActive(false);
        tower.best = Make(n + "Best", bestPanel.transform).AddComponent<TextMeshPro>();
        GameObject lockedPanel = Make(n + "LockedPanel", root.transform);
        lockedPanel.SetActive(false);
        // The blocks text sits one level deeper than price, under an extra BlocksInfo object
        // inside the locked panel.
        tower.blocks = Make(n + "Blocks", Make(n + "BlocksInfo", lockedPanel.transform).transform).AddComponent<TextMeshPro>();
        tower.price = Make(n + "Price", lockedPanel.transform).AddComponent<TextMeshPro>();
    }

    //************************************************************

    /// <summary>
    /// Scene 1: the game controller with one inactive mode controller per mode, the platform and
    /// what catches a missed block, and the round's interface.
    /// </summary>
    static void BuildGame()
    {
        Transform prefabs = Prefabs();
        // The game camera starts at x 0, over the platform, higher than the menu camera at y 7.
        Camera cam = Common(prefabs, new Vector3(0, 7, -14));
        CameraController cc = cam.gameObject.AddComponent<CameraController>();
        // Find works here because Common has just made bgGrad under this scene's camera.
        cc.bg = GameObject.Find("bgGrad").transform;

        Material floorMat = Mat("floor");
        // The ground is a 2x2 platform with its top at y 0, tagged floor like the menu floors.
        Cube("ground", null, new Vector3(0, -0.5f, 0), new Vector3(2, 1, 2), floorMat).tag = "floor";
        // This 200x200 slab, 20 below the platform, carries Ground and lies under anything that
        // falls off the stack.
        GameObject catcher = Cube("catcher", null, new Vector3(0, -20, 0), new Vector3(200, 1, 200), floorMat);
        catcher.AddComponent<Ground>();

        GameController gc = Make("GameController", null).AddComponent<GameController>();
        gc.tower = Make("tower", null).AddComponent<Tower>();
        // gc.block is set before the mode builders below read it, so every block prefab and start
        // block uses this one material.
        gc.block = Mat("block");
        gc.blockTransparent = Mat("blockTransparent");
        // The controllers follow the same order as modeNames: tube, cross, tower, rail, ladder.
        gc.modeControllers = new[]
        {
            Tube(prefabs, gc.block), Cross(prefabs, gc.block), TowerMode(prefabs, gc.block), Rail(prefabs, gc.block), Ladder(prefabs, gc.block)
        };

        Transform canvas = Make("Canvas", null, typeof(RectTransform)).transform;
        GameActions ga = Make("GameActions", null).AddComponent<GameActions>();
        ga.scoreT = Label("score", canvas, "0");
        RectTransform scoreRect = ga.scoreT.GetComponent<RectTransform>();
        // The anchors span 30% to 70% of the canvas width and 80% to 95% of its height.
        scoreRect.anchorMin = new Vector2(0.3f, 0.8f);
        scoreRect.anchorMax = new Vector2(0.7f, 0.95f);
        ga.score = ga.scoreT.gameObject;
        ga.bestT = Label("best", canvas, "0");
        // The colour is clear, and Host.Texts skips any Text whose alpha is 0.01 or less, so this
        // label stays off the printed screen even once it has text.
        Label("bonusR", canvas, string.Empty).color = Color.clear;

        // rapid gets no listener here; the only reference to it is gc.rapidBut.
        GameObject rapid = Button("rapid", canvas, null);
        Label("rapidLabel", rapid.transform, string.Empty);
        gc.rapidBut = rapid.transform;
        GameObject rapidInfo = Make("rapidModeInfo", canvas, typeof(RectTransform));
        Label("rapidInfoText", rapidInfo.transform, "HARDCORE: DOUBLE POINTS, NO SECOND CHANCE");
        // Deactivated only after its text child is added, so the info and its text start hidden
        // together.
        rapidInfo.SetActive(false);
        gc.rapidModeInfo = rapidInfo.transform;

        // A new player sees how perfect hits work before the controls turn on.
        bool firstGame = PlayerPrefs.GetInt("totalGames") == 0;
        // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install counts as a first
        // game: controls start off and perfectInfo shows.
        Make("TouchController", null).AddComponent<TouchController>().controlsEnabled = !firstGame;
        // Clicking perfectInfo calls gc.HidePerfectInfo.
        GameObject perfectInfo = Button("perfectInfo", canvas, gc.HidePerfectInfo);
        Label("perfectInfoText", perfectInfo.transform, "STOP A BLOCK RIGHT ON THE STACK FOR A PERFECT HIT");
        perfectInfo.SetActive(firstGame);
        gc.perfectInfo = perfectInfo.transform;

        GameObject endPanel = Make("endPanel", canvas, typeof(RectTransform));
        ga.endPanel = endPanel;
        Transform buts = Make("buts", endPanel.transform, typeof(RectTransform), typeof(UIMover)).transform;
        // The end buttons start 400 units below their anchor and carry a UIMover with speed 16.
        buts.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -400);
        buts.GetComponent<UIMover>().speed = 16f;
        Button("share", buts, gc.Share, "SHARE");
        Button("menu", buts, ga.BackToMenu, "MENU");
        Button("leads", buts, ga.ShowLeads, "LEADERBOARDS");
        Button("noads", buts, ga.BuyNoAds, "NO ADS");
        Label("tapToRestart", endPanel.transform, "TAP TO RESTART").gameObject.AddComponent<UIEffect>().speed = 3f;

        // The share card and the three parts Generator uses start inactive under one parent, and
        // the Generator is handed to gc as shareGen.
        GameObject card = Make("shareCard", canvas, typeof(RectTransform), typeof(Generator));
        Generator gen = card.GetComponent<Generator>();
        gen.background = Make("shareBg", card.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        gen.scoreText = Label("shareScore", card.transform, string.Empty);
        gen.bestText = Label("shareBest", card.transform, string.Empty);
        card.SetActive(false);
        gc.shareGen = gen;
    }

    static ModeController Mode(ModeController.GameMode mode, int blocksPerFloor, BlockProperties[] types)
    {
        // Named mode plus its modeNames entry, e.g. "mode rail", and inactive until something
        // turns it on.
        GameObject go = Make("mode " + modeNames[(int)mode], null);
        go.SetActive(false);
        ModeController mc = go.AddComponent<ModeController>();
        mc.mode = mode;
        mc.blocksPerFloor = blocksPerFloor;
        mc.allowedBlockProperties = types;
        // Every mode gets start speed 0.5 and the same physics settings: a 1/60 s fixed step and 6
        // solver iterations.
        mc.startBlockSpeed = 0.5f;
        mc.modeSettings = new ModeSettings
        {
            fixedTimestep = 1f / 60f,
            solverIterations = 6,
            blockConstrains = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation
        };
        return mc;
    }

    /// <summary>
    /// Blocks before the first one, for modes whose perfect spot reads the blocks before.
    /// </summary>
    static void StartBlocks(ModeController mc, Material material, params (Vector3 position, Vector3 scale)[] blocks)
    {
        // The cubes go under a child of the controller, so they are active only while that
        // controller's object is.
        mc.startBlocks = true;
        mc.startBlocksGO = Make("startBlocks", mc.transform);
        for (int i = 0; i < blocks.Length; i++)
            Cube("startBlock" + i, mc.startBlocksGO.transform, blocks[i].position, blocks[i].scale, material);
    }

    static GameObject BlockPrefab(string name, Transform prefabs, Material material, Block.MovementType movement)
    {
        GameObject go = Make(name, prefabs, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(Rigidbody));
        go.GetComponent<MeshRenderer>().sharedMaterial = material;
        // The collider starts disabled and the body kinematic, so the prefab itself neither
        // collides nor falls.
        go.GetComponent<BoxCollider>().enabled = false;
        go.GetComponent<Rigidbody>().isKinematic = true;
        go.AddComponent<Block>().movementType = movement;
        return go;
    }

    /// <summary>
    /// Rotation is zero and perfectTolerance is left at its default, unlike Tube's turning block,
    /// which sets both.
    /// </summary>
    static BlockProperties Sliding(GameObject prefab, Vector3 start, Vector3 target, Vector3 scale) =>
        new BlockProperties { blockPrefab = prefab, startPosition = start, targetPosition = target, scale = scale, rotation = Vector3.zero };

    /// <summary>
    /// TUBE: a pair of cubes on opposite sides of the axis turns in place; stop it in line with
    /// the pair below. One pair lies ready, clear of the platform.
    /// </summary>
    static ModeController Tube(Transform prefabs, Material material)
    {
        // The pair is an empty kinematic parent that carries the Block, marked combined. Its two
        // child cubes sit 2.5 to either side of the axis with their colliders off.
        GameObject pair = Make("tubeBlock", prefabs, typeof(Rigidbody));
        pair.GetComponent<Rigidbody>().isKinematic = true;
        Block block = pair.AddComponent<Block>();
        block.movementType = Block.MovementType.ROTATE;
        block.isCombined = true;
        foreach (float side in new[] { -2.5f, 2.5f })
        {
            GameObject part = Cube("part", pair.transform, new Vector3(side, 0, 0), Vector3.one, material);
            part.GetComponent<BoxCollider>().enabled = false;
        }
        // The prefab is parked at y 1.5, the same point as its start and target; only its rotation
        // of (0, 360, 0), a full turn, describes the motion.
        pair.transform.position = new Vector3(0, 1.5f, 0);
        var turning = new BlockProperties
        {
            blockPrefab = pair, startPosition = new Vector3(0, 1.5f, 0), targetPosition = new Vector3(0, 1.5f, 0),
            scale = Vector3.one, rotation = new Vector3(0, 360, 0), perfectTolerance = 8f
        };
        ModeController mc = Mode(ModeController.GameMode.TUBE, 1, new[] { turning });
        // The start cubes sit at x ±2.5 with their tops at y 1, where the first pair at y 1.5
        // rests on them. They lie outside the 2x2 ground, which spans x -1 to 1.
        StartBlocks(mc, material, (new Vector3(-2.5f, 0.5f, 0), Vector3.one), (new Vector3(2.5f, 0.5f, 0), Vector3.one));
        return mc;
    }

    /// <summary>
    /// CROSS: beams cross each other, one sweeping along z, the next along x.
    /// </summary>
    static ModeController Cross(Transform prefabs, Material material)
    {
        GameObject prefab = BlockPrefab("crossBlock", prefabs, material, Block.MovementType.MOVE);
        prefab.transform.position = new Vector3(0, 0.5f, -7);
        // Each beam moves 14 units, from -7 to 7: the 3x1x1 beam along z and the 1x1x3 beam along
        // x. Each beam is long across its direction of travel, so the two cross.
        return Mode(ModeController.GameMode.CROSS, 1, new[]
        {
            Sliding(prefab, new Vector3(0, 0.5f, -7), new Vector3(0, 0.5f, 7), new Vector3(3, 1, 1)),
            Sliding(prefab, new Vector3(-7, 0.5f, 0), new Vector3(7, 0.5f, 0), new Vector3(1, 1, 3)),
        });
    }

    /// <summary>
    /// TOWER: two blocks a floor, side by side, the floors crossing.
    /// </summary>
    static ModeController TowerMode(Transform prefabs, Material material)
    {
        GameObject prefab = BlockPrefab("towerBlock", prefabs, material, Block.MovementType.MOVE);
        prefab.transform.position = new Vector3(-0.5f, 0.5f, -7);
        // Two blocks per floor: the first pair slides along z at x -0.5 and 0.5 in opposite
        // directions, and the second pair slides along x at z -0.5 and 0.5, like the menu tower's
        // cubes.
        return Mode(ModeController.GameMode.TOWER, 2, new[]
        {
            Sliding(prefab, new Vector3(-0.5f, 0.5f, -7), new Vector3(-0.5f, 0.5f, 7), new Vector3(1, 1, 2)),
            Sliding(prefab, new Vector3(0.5f, 0.5f, 7), new Vector3(0.5f, 0.5f, -7), new Vector3(1, 1, 2)),
            Sliding(prefab, new Vector3(-7, 0.5f, -0.5f), new Vector3(7, 0.5f, -0.5f), new Vector3(2, 1, 1)),
            Sliding(prefab, new Vector3(7, 0.5f, 0.5f), new Vector3(-7, 0.5f, 0.5f), new Vector3(2, 1, 1)),
        });
    }

    /// <summary>
    /// RAIL: a crossbar on two side rails, then two rails on the crossbar; two rails lie ready.
    /// </summary>
    static ModeController Rail(Transform prefabs, Material material)
    {
        GameObject prefab = BlockPrefab("railBlock", prefabs, material, Block.MovementType.MOVE);
        prefab.transform.position = new Vector3(0, 1.5f, -7);
        // The crossbar is 5 long in x and spans -2.5 to 2.5, so at y 1.5 it rests on both start
        // rails. The two later rails come from opposite ends of x.
        ModeController mc = Mode(ModeController.GameMode.RAIL, 1, new[]
        {
            Sliding(prefab, new Vector3(0, 1.5f, -7), new Vector3(0, 1.5f, 7), new Vector3(5, 1, 1)),
            Sliding(prefab, new Vector3(-7, 1.5f, 0), new Vector3(7, 1.5f, 0), new Vector3(1, 1, 3)),
            Sliding(prefab, new Vector3(7, 1.5f, 0), new Vector3(-7, 1.5f, 0), new Vector3(1, 1, 3)),
        });
        // The rails at x ±1.82 are 3 long in z with their tops at y 1, exactly where the
        // crossbar's underside sits.
        StartBlocks(mc, material, (new Vector3(1.82f, 0.5f, 0), new Vector3(1, 1, 3)), (new Vector3(-1.82f, 0.5f, 0), new Vector3(1, 1, 3)));
        return mc;
    }

    /// <summary>
    /// LADDER: each block comes from a random side; one block lies ready.
    /// </summary>
    static ModeController Ladder(Transform prefabs, Material material)
    {
        GameObject prefab = BlockPrefab("ladderBlock", prefabs, material, Block.MovementType.MOVE);
        prefab.transform.position = new Vector3(0, 1.5f, -7);
        ModeController mc = Mode(ModeController.GameMode.LADDER, 1, new[]
        {
            Sliding(prefab, new Vector3(0, 1.5f, -7), new Vector3(0, 1.5f, 7), new Vector3(1.5f, 1, 1.5f)),
        });
        // The one start block has the sliding block's 1.5x1x1.5 size, and its top at y 1 meets the
        // first block, which slides at y 1.5.
        StartBlocks(mc, material, (new Vector3(0, 0.5f, 0), new Vector3(1.5f, 1, 1.5f)));
        return mc;
    }
}
