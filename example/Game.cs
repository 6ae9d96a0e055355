/*
 * Drives the game from the console. Open registers BuildMain as the builder of scene "Main", asks
 * for that scene and runs one frame, so the scene is built, awakened and started. BuildMain
 * creates the camera, audio, managers, floor, lifter and menus and wires their fields as a scene
 * file would. Command turns a typed word into one of four actions: a press, run and release of a
 * held button, a menu click, an Escape key-down, or a wait. Each action advances the game through
 * Run, which turns seconds of game time into frames, and Screen reads the singletons back as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part: builds the scene "Main" as the scene file would, runs its frames
/// and turns typed commands into the on-screen buttons and the back key
/// </summary>
public static class Game
{
    public const string Help = "commands: forward, back, left, right, up, down [seconds]; escape; wait [seconds]; restart, app, insta, dev, exit";

    //Layers
    const int DefaultLayer = 0, BoxesLayer = 8, FloorLayer = 9, LifterLayer = 10;

    static readonly string[] ClipNames = { "click", "move", "move_wrong", "turn", "box_grab", "box_correct", "level_start", "level_complete" };
    /// <summary>
    /// BuildMain pairs entry i with a mesh of these bounds and with the prefab named Box{i}, so the
    /// mesh and prefab arrays have the same length and order.
    /// </summary>
    static readonly Vector3[] MeshSizes = { new Vector3(5, 2, 5), new Vector3(5, 3, 7), new Vector3(7, 3, 7), new Vector3(9, 4, 9) };

    /// <summary>
    /// Held buttons: what pressing and releasing each does
    /// </summary>
    static readonly Dictionary<string, (Action Press, Action Release)> Buttons = new Dictionary<string, (Action, Action)>
    {
        // Each press starts a motion that lasts until its release, and Command always releases
        // after running its frames.
        ["forward"] = (() => Lifter.Instance.MoveForward(), () => Lifter.Instance.StopMoving()),
        ["back"] = (() => Lifter.Instance.MoveBackward(), () => Lifter.Instance.StopMoving()),
        ["left"] = (() => Lifter.Instance.TurnLeft(), () => Lifter.Instance.StopTurning()),
        ["right"] = (() => Lifter.Instance.TurnRight(), () => Lifter.Instance.StopTurning()),
        ["up"] = (() => Lifter.Instance.LiftUp(), () => Lifter.Instance.StopLifting()),
        ["down"] = (() => Lifter.Instance.LiftDown(), () => Lifter.Instance.StopLifting()),
    };

    /// <summary>
    /// Menu buttons: what clicking each does
    /// </summary>
    static readonly Dictionary<string, Action> MenuButtons = new Dictionary<string, Action>
    {
        ["restart"] = () => GameManager.Instance.Restart(),
        ["app"] = () => MenuManager.Instance.GotoAppPage(),
        ["insta"] = () => MenuManager.Instance.GotoInsta(),
        ["dev"] = () => MenuManager.Instance.GotoDevPage(),
        ["exit"] = () => MenuManager.Instance.Exit(),
    };

    #region Scene
    /// <summary>
    /// Registers the scene "Main" and loads it
    /// </summary>
    public static void Open()
    {
        // The builder must be registered before the Frame that performs the load, because the load
        // looks it up by this name.
        Engine.Register("Main", BuildMain);
        SceneManager.LoadScene("Main");
        // LoadScene only records the request. This frame ends by clearing the scene, running
        // BuildMain, then Awake and Start, so the game is ready before the first Screen.
        Engine.Frame();
    }

    /// <summary>
    /// Runs during the load, after the old objects are gone. Every GameObject made with new joins
    /// the scene, and Awake runs only after this method returns, so every field set here is in
    /// place before any Awake.
    /// </summary>
    static void BuildMain()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.transform.position = new Vector3(25, 20, 0);
        camera.AddComponent<CameraControll>();

        AudioManager audioManager = new GameObject("AudioManager").AddComponent<AudioManager>();
        audioManager.Clips = ClipNames.Select(name => new AudioClip { name = name }).ToArray();

        GameObject gameManagerObject = new GameObject("GameManager");
        GameManager gameManager = gameManagerObject.AddComponent<GameManager>();
        gameManagerObject.AddComponent<BoxArranger>();
        // GameManager, BoxArranger and the importer share one object, so BoxArranger's
        // GetComponent<GameManager> finds this manager.
        BoxMeshsImport import = gameManagerObject.AddComponent<BoxMeshsImport>();
        import.Meshs = MeshSizes.Select(size => new Mesh { bounds = new Bounds { size = size } }).ToArray();
        import.Prefabs = MeshSizes.Select((size, i) => BoxPrefab("Box" + i)).ToArray();
        import.Import();

        GameObject floor = new GameObject("Floor") { layer = FloorLayer };
        floor.transform.position = new Vector3(0, -0.5f, 0);
        floor.AddComponent<BoxCollider>();

        gameManager.BoxesList = new List<Transform>();
        gameManager.BoxesParent = new GameObject("Boxes").transform;
        gameManager.Floor = floor.transform;
        gameManager.LoadingCover = new GameObject("LoadingCover");
        // The managers get masks, not layer numbers. 1 << 8 = 256 selects only layer 8, and
        // BoxArranger ORs the box and lifter masks to test a spot against both.
        gameManager.BoxesLayer = 1 << BoxesLayer;
        gameManager.LifterLayer = 1 << LifterLayer;
        gameManager.BoxesNText = new GameObject("BoxesNText").AddComponent<Text>();

        GameObject lifterObject = new GameObject("Lifter") { layer = LifterLayer };
        BoxCollider body = lifterObject.AddComponent<BoxCollider>();
        // The body spans y 0 to 16 (8 ± 8) and z -5.5 to 9.5 (2 ± 7.5) around the lifter.
        body.center = new Vector3(0, 8, 2);
        body.size = new Vector3(7, 16, 15);
        Lifter lifter = lifterObject.AddComponent<Lifter>();
        lifter.BoxesLayer = 1 << BoxesLayer;
        lifter.FloorLayer = 1 << FloorLayer;
        lifter.DefaultLayer = 1 << DefaultLayer;
        lifter.Fork = new GameObject("Fork").transform;
        // SetParent keeps the world pose, so the local position is set only after parenting. This
        // puts the fork 7 units along the lifter's local z.
        lifter.Fork.SetParent(lifterObject.transform);
        lifter.Fork.localPosition = new Vector3(0, 0, 7);

        MenuManager menuManager = new GameObject("MenuManager").AddComponent<MenuManager>();
        // These start inactive, and Screen lists them as open only once they are switched on.
        menuManager.PauseMenu = Inactive("PauseMenu");
        menuManager.ExitMenu = Inactive("ExitMenu");
        menuManager.ExitAltBtns = new[] { Inactive("ExitAltBtn0"), Inactive("ExitAltBtn1"), Inactive("ExitAltBtn2") };
    }

    static GameObject BoxPrefab(string name)
    {
        // Assets stay out of the scene's object list, so frames never update them, while
        // Instantiate copies of them join the scene.
        GameObject prefab = GameObject.CreateAsset(name);
        prefab.layer = BoxesLayer;
        prefab.AddComponent<MeshFilter>();
        prefab.AddComponent<Box>();
        for (int i = 0; i < 5; i++) prefab.AddComponent<BoxCollider>();
        return prefab;
    }

    static GameObject Inactive(string name)
    {
        GameObject obj = new GameObject(name);
        obj.SetActive(false);
        return obj;
    }
    #endregion

    #region Commands
    /// <summary>
    /// Runs one typed command: false for an unknown one, which changes nothing
    /// </summary>
    /// <param name="line"></param>
    public static bool Command(string line)
    {
        // An empty or all-space line leaves no words, so the name is empty and the command is
        // unknown.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string name = words.FirstOrDefault() ?? "";
        // A missing or unreadable second word gives 0 seconds. The invariant culture makes "1.5"
        // mean one and a half under any locale.
        float seconds = words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s) ? s : 0;

        if (Buttons.TryGetValue(name, out var button))
        {
            // For example, "forward 0.5" presses, runs Round(0.5 × 60) = 30 frames, then releases,
            // while "forward" alone runs one frame.
            button.Press();
            Run(seconds);
            button.Release();
        }
        else if (MenuButtons.TryGetValue(name, out Action click))
        {
            click();
            Run(0);
        }
        else if (name == "escape")
        {
            // The key counts as down only during the next frame, because Frame clears pressed keys
            // at its end.
            Input.SetKeyDown(KeyCode.Escape);
            Run(0);
        }
        else if (name == "wait")
        {
            Run(seconds);
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs frames for that many seconds of game time, at least one frame
    /// </summary>
    /// <param name="seconds"></param>
    public static void Run(float seconds)
    {
        // Seconds become frames at 60 per second, rounded, and never fewer than one. For example,
        // 2 s gives 120 frames, while 0.005 s or a negative value gives 1.
        for (int i = Math.Max(1, (int)MathF.Round(seconds * Engine.FramesPerSecond)); i > 0; i--)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// What the screen shows: level, lifter, fork, load, boxes, open menus and buttons, camera
    /// </summary>
    public static string Screen()
    {
        Lifter lifter = Lifter.Instance;
        MenuManager menu = MenuManager.Instance;
        Vector3 forward = lifter.transform.forward;
        // The heading uses the larger horizontal component. Forward (0.6, 0, -0.8) has |z| > |x|
        // and z < 0, so it gives "-z", and a tie goes to z.
        string heading = MathF.Abs(forward.x) > MathF.Abs(forward.z) ? (forward.x > 0 ? "+x" : "-x") : (forward.z > 0 ? "+z" : "-z");

        List<string> lines = new List<string>
        {
            $"level {GameManager.Instance.BoxesNText.text} | lifter at {Round(lifter.transform.position)} facing {heading} | fork {lifter.liftPos} | carrying {(lifter.HasBox ? lifter.mBox.name : "nothing")}",
        };
        // Boxes with no parent are left out, because Destroy clears an object's parent as it takes
        // the object out of the scene.
        foreach (Transform box in GameManager.Instance.BoxesList.Where(box => box.parent != null))
        {
            Vector3 size = box.GetComponent<Box>().Type.Size;
            lines.Add($"  {box.name} {size.x}x{size.y}x{size.z} at {Round(box.position)} on {box.parent.name}");
        }
        // The listed objects are the pause menu, the exit menu, then the three alternative exit
        // buttons, each by name and only while active.
        string open = string.Join(", ", new[] { menu.PauseMenu, menu.ExitMenu }.Concat(menu.ExitAltBtns).Where(o => o.activeSelf).Select(o => o.name));
        lines.Add($"open: {(open == "" ? "nothing" : open)} | camera at {Round(CameraControll.Instance.transform.position)}");
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// MathF.Round sends halves to the even neighbour, so 2.5 shows as 2 and 3.5 as 4.
    /// </summary>
    static string Round(Vector3 v) => $"({MathF.Round(v.x)}, {MathF.Round(v.y)}, {MathF.Round(v.z)})";
    #endregion
}
