// The example host's part of the engine: builds in code the scene, prefabs and assets that a Unity
// scene would hold, and runs the commands that stand for the mouse and the keys. No rule of the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Printed for an empty line, for an unknown first word, and for a known word with the wrong
    /// count of words: "click 3" has two words, fails the when-clause of click and falls through to
    /// default.
    /// </summary>
    const string Commands = "commands: click X Y | press NAME | key NAME | wait N | dump [NAME]\n";

    /// <summary>Builds the scene under an inactive root, activates it and runs the start's frame.</summary>
    public static void Load(int seed, int width, int height)
    {
        // Engine.Clear drops any scene, input and Quit request from an earlier Load, so Load can
        // run more than once in a process.
        Engine.Clear();
        GameManager.instance = null;
        // Seeding Unity's Random makes every Random.Range call repeat for the same seed, so the
        // same seed, size and commands replay the same game.
        UnityEngine.Random.InitState(seed);

        // Both roots start inactive. Prefabs is never activated, so Engine.Components skips its
        // objects: its colliders are never hit by Physics.Raycast, and its behaviours never get
        // Start or Update.
        GameObject scene = Inactive("Scene", null);
        GameObject prefabs = Inactive("Prefabs", null);

        // ScreenPointToRay casts from (x, 10, y) straight down, so "click X Y" hits whatever lies
        // over world (X, Y) in x and z.
        Make("Main Camera", scene).AddComponent<Camera>().transform.localPosition = new Vector3(0, 10, 0);
        GameObject managerObject = Make("GameManager", scene);
        var manager = managerObject.AddComponent<GameManager>();
        managerObject.AddComponent<InputHandler>();
        var map = Make("Map", scene).AddComponent<MapController>();
        GameObject worldCanvas = Make("WorldCanvas", scene, true);
        worldCanvas.transform.localPosition = new Vector3(-0.5f, 0.01f, -0.5f);
        worldCanvas.transform.eulerAngles = new Vector3(90, 0, 0);

        GameObject ui = Make("UI", scene);
        ui.AddComponent<Canvas>();
        var globalUI = ui.AddComponent<GlobalUIHandler>();
        // TurnInfo is a private serialized field, so it is set by reflection through Set.
        Set(globalUI, "turnInfo", Make("TurnInfo", ui).AddComponent<TextMeshProUGUI>());
        Button("NextTurn", ui, manager, "NextTurn");
        globalUI.pauseMenu = Inactive("PauseMenu", ui);
        foreach (string name in new[] { "Continue", "Settings", "Exit" }) Button(name, globalUI.pauseMenu, globalUI, name);
        GameObject replaceMenu = Inactive("ReplaceMenu", ui);
        globalUI.ReplaceMenu = replaceMenu.AddComponent<ReplaceMenuHandler>();
        globalUI.ReplaceMenu.label = Make("Label", replaceMenu).AddComponent<TextMeshProUGUI>();
        Button("Yes", replaceMenu, globalUI, "ContinueReplace");
        // "No" calls SetActive(false) on the replace menu object itself, with no handler method in
        // between.
        Button("No", replaceMenu, replaceMenu, "SetActive", false);
        globalUI.RecourceUI = Inactive("ResourceUI", ui);
        Make("Buttons", globalUI.RecourceUI);
        GameObject researchMenu = Inactive("ResearchMenu", ui);
        globalUI.ResearchMenu = researchMenu.transform;
        Button("Close", researchMenu, researchMenu, "SetActive", false);

        // Prefabs
        GameObject tileModel = Make("TileModel", prefabs);
        // A MeshCollider built on this mesh would use these bounds as its box: 1 by 0.1 by 1,
        // centred on the tile.
        tileModel.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "TileMesh", bounds = new Bounds(Vector3.zero, new Vector3(1, 0.1f, 1)) };
        tileModel.AddComponent<MeshRenderer>();

        GameObject settlerObject = Make("Settler", prefabs);
        var settler = settlerObject.AddComponent<Settler>();
        settler.stats = Asset<UnitStats>("SettlerStats");
        settler.stats.fpt = 1;
        settler.movesPerTurn = 1;
        // The box spans from the settler's origin up to a height of 1. A ray from y = 10 reaches
        // its top after 9, before a thin tile (about 9.95), so Raycast's nearest hit picks the
        // settler over the tile beneath it.
        Box(settlerObject, new Vector3(0.8f, 1, 0.8f));
        // Two materials, so each settler can read its own "Colour" copy through
        // Renderer.materials.
        Make("Mesh", settlerObject).AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material { name = "Body" }, new Material { name = "Colour" } };
        GameObject settlerCanvas = Make("Canvas", settlerObject);
        settlerCanvas.AddComponent<Canvas>();
        Button settle = Make("Settle", settlerCanvas).AddComponent<Button>();
        // The Settle button passes itself to OnAction as the argument.
        settle.onClick.AddPersistentCall(settler, "OnAction", settle);

        GameObject villageObject = Make("Village", prefabs);
        var villageController = villageObject.AddComponent<VillageController>();
        Box(villageObject, new Vector3(1, 1, 1));
        Make("Mesh", villageObject).AddComponent<MeshRenderer>();
        GameObject villageCanvas = Make("Canvas", villageObject);
        villageCanvas.AddComponent<Canvas>();
        GameObject general = Make("General", villageCanvas);
        foreach (string label in new[] { "Citizens", "Production", "PerTurn" }) Make(label, general).AddComponent<TextMeshProUGUI>();
        Button build = Make("Build", villageCanvas).AddComponent<Button>();
        GameObject buildMenu = Inactive("BuildMenu", villageCanvas);
        // The Build button only opens the build menu; the Settler button inside it calls Spawn
        // with the settler prefab.
        build.onClick.AddPersistentCall(buildMenu, "SetActive", true);
        Button("Settler", buildMenu, villageController, "Spawn", settler);
        // General, BuildBtn and BuildMenu are private fields of VillageController, set by name as
        // a scene file would set them.
        Set(villageController, "General", general.transform);
        Set(villageController, "BuildBtn", build.transform);
        Set(villageController, "BuildMenu", buildMenu.transform);

        GameObject highlight = Make("Highlight", prefabs, true);
        highlight.AddComponent<Image>();
        GameObject border = Make("Border", prefabs, true);
        border.AddComponent<Image>();

        GameObject infoSign = Make("InfoSign", prefabs);
        var infoSignHandler = infoSign.AddComponent<InfoSignHandler>();
        infoSignHandler.verticalSpeed = 1;
        infoSignHandler.verticalOffset = 0.1f;
        infoSignHandler.rotationSpeed = 0.5f;
        Make("Sign", infoSign).AddComponent<SpriteRenderer>();

        GameObject resourceButton = Make("ResourceButton", prefabs);
        // The button's own TweanHandler gets InOut(0.95f) on each click.
        resourceButton.AddComponent<Button>().onClick.AddPersistentCall(resourceButton.AddComponent<TweanHandler>(), "InOut", 0.95f);
        Make("Icon", resourceButton).AddComponent<Image>();

        // Tiles and bioms
        Tile grass = Tile("Grass", true, 3, tileModel), forest = Tile("Forest", true, 1, tileModel), horses = Tile("Horses", true, 0, tileModel);
        Tile plainsBorder = Tile("PlainsBorder", true, 0, tileModel), village = Tile("Village", true, 0, villageObject);
        horses.advanced = true;
        horses.IsRecource = true;
        horses.countPerHoundred = 8;
        horses.distance = 3;
        horses.recourceIcon = new Sprite { name = "Horses" };
        // Clicking through a horses tile's Actions opens the research menu.
        horses.Actions.AddPersistentCall(researchMenu, "SetActive", true);
        // The village tile takes the Village prefab and keeps a fixed rotation.
        village.isVallage = true;
        village.randomRotation = false;

        manager.playerNames = new[] { "Red", "Blue" };
        manager.map = map;
        manager.GlobalUI = globalUI;
        manager.InfoSign = infoSign;
        // TileFrame is an empty object under the inactive prefab root.
        manager.TileFrame = Make("TileFrame", prefabs);
        manager.ButtonPrefab = resourceButton;
        manager.Settler = settler;

        Set(map, "Highlight", highlight);
        Set(map, "borderPrefab", border);
        // The Canvas component is added only here, after the object was made as a rect object
        // above.
        map.worldCanvas = worldCanvas.AddComponent<Canvas>();
        map.tilesParent = Make("Tiles", map.gameObject).transform;
        map.size = new Vector2Int(width, height);
        // Plains lists plainsBorder both as its border tile and among its tiles; Hills and Sea get
        // null for both border and village.
        map.Bioms = new[]
        {
            Biom("Plains", 2, plainsBorder, village, grass, forest, horses, plainsBorder),
            Biom("Hills", 1, null, null, Tile("Hills", true, 1, tileModel)),
            Biom("Sea", 1, null, null, Tile("Water", false, 1, tileModel)),
        };

        // Activating the root brings the whole scene to life at once. Frame then runs Start for
        // every started-less active behaviour, followed by FixedUpdate and Update.
        scene.SetActive(true);
        Engine.Frame();
    }

    /// <summary>Runs one command line and the frames after it; returns what it prints.</summary>
    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // name is every word after the first, joined with single spaces: "press  Next   Turn"
        // looks for "Next Turn". A bare "dump" gives "".
        string name = string.Join(" ", words.Skip(1)), output = "";
        // Every command is followed by one frame, except wait N, which runs N frames; 0 or a
        // negative N runs none.
        int frames = 1;
        switch (words.FirstOrDefault())
        {
            case "click" when words.Length == 3:
                // The click lands in the next frame only. BeginFrame turns it into
                // GetMouseButtonDown(0) for that frame's Update, and EndFrame clears it. A
                // non-number makes int.Parse throw, which ends the program through Program's
                // catch.
                Input.SetMouseButtonDown(new Vector3(int.Parse(words[1]), int.Parse(words[2])));
                break;
            case "press" when words.Length > 1:
                // Only objects active in the hierarchy are searched, in depth-first order from the
                // roots; the first one with that name and a Button wins. onClick is invoked at
                // once, before this command's frame runs.
                Button button = Active().Where(o => o.name == name).Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null);
                if (button == null) output = "no button " + name + "\n";
                else button.onClick.Invoke();
                break;
            case "key" when words.Length == 2:
                // Like a click, the key counts as down only during the next frame.
                Input.SetButtonDown(words[1]);
                break;
            case "wait" when words.Length == 2:
                frames = int.Parse(words[1]);
                break;
            case "dump":
                // With no name, every active root is dumped in full; with a name, only the first
                // active match is dumped.
                IEnumerable<GameObject> shown = name == "" ? Engine.sceneRoots.Where(o => o.activeSelf) : Active().Where(o => o.name == name).Take(1);
                output = string.Concat(shown.Select(o => Dump(o, 0)));
                if (output == "") output = "no object " + name + "\n";
                break;
            default:
                output = Commands;
                break;
        }
        // These frames run after the command, so a press's effects and any Update they trigger
        // show in the next dump.
        for (int i = 0; i < frames; i++) Engine.Frame();
        return output;
    }

    /// <summary>
    /// The roots are copied first, so the lazy walk does not read Engine's live list while its
    /// caller consumes it.
    /// </summary>
    static IEnumerable<GameObject> Active() => Engine.sceneRoots.ToList().SelectMany(Active);

    /// <summary>
    /// The walk stops at an inactive object, so its children are skipped even when they are active
    /// themselves. The result is the objects active in the hierarchy, each parent before its
    /// children.
    /// </summary>
    static IEnumerable<GameObject> Active(GameObject gameObject) => gameObject.activeSelf
        ? gameObject.transform.Cast<Transform>().SelectMany(child => Active(child.gameObject)).Prepend(gameObject)
        : Enumerable.Empty<GameObject>();

    static string Dump(GameObject gameObject, int depth)
    {
        var label = gameObject.GetComponent<TextMeshProUGUI>();
        // Each line has two spaces per depth, the name, the world position and any TextMeshProUGUI
        // text in quotes. For example, a TurnInfo under UI gives "  TurnInfo (0, 0, 0) \"...\"".
        // Inactive children are left out together with their subtrees.
        return new string(' ', 2 * depth) + gameObject.name + " " + gameObject.transform.position + (label != null ? " \"" + label.text + "\"" : "") + "\n"
            + string.Concat(gameObject.transform.Cast<Transform>().Where(child => child.gameObject.activeSelf).Select(child => Dump(child.gameObject, depth + 1)));
    }

    static GameObject Make(string name, GameObject parent, bool rect = false)
    {
        // rect gives the object a RectTransform in place of a plain Transform.
        GameObject gameObject = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null) gameObject.transform.parent = parent.transform;
        return gameObject;
    }

    static GameObject Inactive(string name, GameObject parent)
    {
        GameObject gameObject = Make(name, parent);
        gameObject.SetActive(false);
        return gameObject;
    }

    static void Button(string name, GameObject parent, UnityEngine.Object target, string method, object argument = null) =>
        Make(name, parent).AddComponent<Button>().onClick.AddPersistentCall(target, method, argument);

    static void Box(GameObject gameObject, Vector3 size)
    {
        var box = gameObject.AddComponent<BoxCollider>();
        // A centre at y 0.5 makes the box's base sit on the object's origin, whatever its height.
        box.center = new Vector3(0, 0.5f, 0);
        box.size = size;
    }

    // A private [SerializeField] field, set by name as a scene file sets it.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    static T Asset<T>(string name) where T : ScriptableObject
    {
        // Each asset gets its name here, so Tile and Biom assets can be told apart by name.
        var asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    static Tile Tile(string name, bool standable, int prop, GameObject prefab)
    {
        var tile = Asset<Tile>(name);
        tile.standable = standable;
        tile.prop = prop;
        tile.tilePrefab = prefab;
        // Every tile gets its own empty event, so Actions is never null; horses then adds a call
        // to it.
        tile.Actions = new UnityEvent();
        return tile;
    }

    static Biom Biom(string name, int count, Tile borderTile, Tile village, params Tile[] tiles)
    {
        var biom = Asset<Biom>(name);
        biom.count = count;
        biom.borderTile = borderTile;
        biom.village = village;
        biom.tiles = tiles;
        return biom;
    }
}
