using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// What a player does in the game, each run from the start
/// </summary>
public class GameTests : Play
{
    [Fact]
    public void StartDealsLevelTwoApartOnTheFloor()
    {
        Game.Open();
        Do("wait 2");

        GameManager game = GameManager.Instance;
        Assert.Equal("2", game.BoxesNText.text);
        Assert.Equal(102, game.Floor.localScale.x);
        Assert.False(game.LoadingCover.activeSelf);
        Assert.Contains("sound: level_start", Output);
        Assert.Contains("ads: service started", Output);
        Assert.Equal((0f, 20f, 0f), At(CameraControll.Instance.transform.position));

        Assert.Equal(new[] { "B0", "B1" }, game.BoxesList.Select(box => box.name));
        foreach (Transform box in game.BoxesList)
        {
            Vector3 size = box.GetComponent<Box>().Type.Size;
            // The floor's scale of 102 puts its edges 51 from the centre: a box 5 wide at x = 48
            // reaches 50.5 and passes, while at x = 49 it would reach 51.5 and fail.
            Assert.True(Math.Abs(box.position.x) + size.x / 2 <= 51 && Math.Abs(box.position.z) + size.z / 2 <= 51);
            // The lifter counts as a 7 by 15 footprint centred at (0, 0, 2); Apart reads only x
            // and z, so the height 16 plays no part, and its extra unit matches the one-unit
            // clearance BoxArranger asks of each spot.
            Assert.True(Apart(box.position, size, new Vector3(0, 0, 2), new Vector3(7, 16, 15)));
        }
        Assert.True(Apart(Box("B0").position, Box("B0").GetComponent<Box>().Type.Size, Box("B1").position, Box("B1").GetComponent<Box>().Type.Size));
    }

    /// <summary>True where two footprints are at least one unit apart</summary>
    static bool Apart(Vector3 a, Vector3 sizeA, Vector3 b, Vector3 sizeB) =>
        Math.Abs(a.x - b.x) >= (sizeA.x + sizeB.x) / 2 + 1 || Math.Abs(a.z - b.z) >= (sizeA.z + sizeB.z) / 2 + 1;

    [Fact]
    public void DriveStepsAndRepeatsWhileHeld()
    {
        // One box far off, so nothing blocks the moves.
        Open(0, 0, "0@40,0,-40");

        Do("forward");
        Assert.Equal((0f, 0f, 1f), At(Lifter.Instance.transform.position));
        // Holding the key half a second repeats the step, taking the lifter from z = 1 past z = 5.
        Do("forward 0.5");
        Assert.True(Lifter.Instance.transform.position.z > 5);
        Do("back", "wait 2");
        Vector3 lifter = Lifter.Instance.transform.position;
        Assert.Equal(At(new Vector3(lifter.x, 20, lifter.z)), At(CameraControll.Instance.transform.position));
        Assert.Contains("sound: move at volume 1", Output);
    }

    [Fact]
    public void TurnIsAQuarterAboutTheBodyCentre()
    {
        Open(0, 0, "0@40,0,-40");

        // The origin swings from (0, 0, 0) to (1, 0, 1) while forward turns from +z to -x, which
        // is a quarter turn about (0, 0, 1), not about the origin.
        Do("left");
        Assert.Equal((1f, 0f, 1f), At(Lifter.Instance.transform.position));
        Assert.Equal((-1f, 0f, 0f), At(Lifter.Instance.transform.forward));
        Do("right");
        Assert.Equal((0f, 0f, 0f), At(Lifter.Instance.transform.position));
        Assert.Equal((0f, 0f, 1f), At(Lifter.Instance.transform.forward));
        Assert.Contains("sound: turn at volume 0.2", Output);
    }

    [Fact]
    public void ForkPicksUpUnderABoxAndSetsItDownOnTheFloor()
    {
        Open(0, 0, "0@0,0,9", "0@40,0,-40");

        // One step puts the fork under B0 at z 9, and one press of up lifts it from y 0 to 1.
        Do("forward", "up");
        Assert.Equal(Box("B0"), Lifter.Instance.mBox);
        Assert.Equal(1, Lifter.Instance.liftPos);
        Assert.Equal((0f, 1f, 9f), At(Box("B0").position));
        Assert.Contains("sound: box_grab", Output);

        Do("down");
        Assert.False(Lifter.Instance.HasBox);
        Assert.Equal("Boxes", Box("B0").parent.name);
        Assert.Equal((0f, 0f, 9f), At(Box("B0").position));
    }

    [Fact]
    public void OnePileEndsTheLevelAndDealsOneBoxMore()
    {
        Open(0, 0, "0@0,0,9", "1@0,0,20");

        // Four presses lift B0 clear of B1, whose type is 3 units tall; a one-second hold drives
        // it over B1, and down sets it on top, making it B1's child.
        Do("forward", "up", "up", "up", "up", "forward 1", "down");
        Assert.Equal("B1", Box("B0").parent.name);
        Do("wait 3");

        // Splitting on the sound gives one more piece than it occurs, so this counts two plays.
        Assert.Equal(2, Output.Split("sound: box_correct").Length - 1);
        Assert.Contains("sound: level_complete", Output);
        Assert.Contains("scene loaded: Main", Output);
        Assert.Equal("3", GameManager.Instance.BoxesNText.text);
        Assert.Equal(3, GameManager.Instance.BoxesList.Count);
    }

    [Fact]
    public void PutDownAndPauseSaveWhatTheNextStartRestores()
    {
        Open(0, 0, "0@0,0,9", "0@40,0,-40");

        // Backing away carries B0 one unit back to z 8; setting it down saves, so the reopened
        // scene restores it there.
        Do("forward", "up", "back", "down");
        Game.Open();
        Assert.Equal((0f, 0f, 8f), At(Box("B0").position));
        Assert.Equal((0f, 0f, 0f), At(Lifter.Instance.transform.position));

        Do("up", "escape");
        Game.Open();
        Assert.Equal(Box("B0"), Lifter.Instance.mBox);
        Assert.Equal("Fork", Box("B0").parent.name);
        Assert.Equal(1, Lifter.Instance.liftPos);
        Assert.Equal((0f, 1f, 8f), At(Box("B0").position));
    }

    [Fact]
    public void RestartDropsTheSavedStateAndLoadsAnew()
    {
        Open(0, 0, "0@0,0,9", "0@40,0,-40");

        Do("forward", "restart");
        Assert.False(PlayerPrefs.HasKey("Data"));
        Assert.Contains("scene loaded: Main", Output);
        Assert.Equal((0f, 0f, 0f), At(Lifter.Instance.transform.position));
    }

    [Fact]
    public void BackKeyOpensAndClosesThePauseMenuAndSaves()
    {
        Game.Open();

        Do("escape");
        Assert.True(MenuManager.Instance.PauseMenu.activeSelf);
        Assert.True(PlayerPrefs.HasKey("Data"));
        Assert.Contains("sound: click", Output);
        Do("escape");
        Assert.False(MenuManager.Instance.PauseMenu.activeSelf);
    }

    [Fact]
    public void LinksOpenPagesAndChangeTheExitButtons()
    {
        bool quit = false;
        Action onQuit = () => quit = true;
        Game.Open();
        Assert.Equal(new[] { true, false, false }, MenuManager.Instance.ExitAltBtns.Select(b => b.activeSelf));

        Do("app");
        Game.Open();
        Assert.Equal(new[] { true, true, false }, MenuManager.Instance.ExitAltBtns.Select(b => b.activeSelf));

        Do("insta", "dev");
        Game.Open();
        Assert.Equal(new[] { true, false, true }, MenuManager.Instance.ExitAltBtns.Select(b => b.activeSelf));
        Assert.Contains("page opened: http://play.google.com/store/apps/details?id=com.example.spacesaver", Output);
        Assert.Contains("page opened: http://instagram.com/examplestudio", Output);
        Assert.Contains("page opened: http://play.google.com/store/apps/dev?id=", Output);

        Application.quitting += onQuit;
        Do("exit");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void ImportMakesBoxTypesAndPrefabCollidersFromTheMeshes()
    {
        Game.Open();

        // Type 1 measures 5 by 3 by 7: CenterFix lifts the centre by half the height, 1.5, and
        // Area is the 5 by 7 footprint, 35.
        BoxType type = GameManager.Instance.BoxTypes[1];
        Assert.Equal(4, GameManager.Instance.BoxTypes.Length);
        Assert.Equal((5f, 3f, 7f), At(type.Size));
        Assert.Equal(1.5f, type.CenterFix.y);
        Assert.Equal(35, type.Area);
        BoxCollider[] colliders = type.Prefab.GetComponents<BoxCollider>();
        // colliders[0] covers the whole 5 by 7 top from y 1 to 3, leaving the lowest unit to
        // smaller colliders such as colliders[4], centred at y 0.5 near the -x, -z corner.
        Assert.Equal((0f, 2f, 0f), At(colliders[0].center));
        Assert.Equal((5f, 2f, 7f), At(colliders[0].size));
        // Compared unrounded, since At would round 0.5 to 0 by MathF.Round's default of rounding
        // to even.
        Assert.Equal((-2f, 0.5f, -3f), (colliders[4].center.x, colliders[4].center.y, colliders[4].center.z));
        Assert.Equal(type, type.Prefab.GetComponent<Box>().Type);
        Assert.Same(GameManager.Instance.GetComponent<BoxMeshsImport>().Meshs[1], type.Prefab.GetComponent<MeshFilter>().sharedMesh);
    }

    [Fact]
    public void CameraMovesSmoothlyToItsTarget()
    {
        Game.Open();
        CameraControll camera = CameraControll.Instance;

        camera.Goto(new Vector2(10, -10));
        Do("wait");
        // After one frame the camera is still short of (10, 20, -10), and it reaches it within two
        // seconds.
        Assert.NotEqual((10f, 20f, -10f), At(camera.transform.position));
        Do("wait 2");
        Assert.Equal((10f, 20f, -10f), At(camera.transform.position));

        camera.Goto(new Vector3(1, 2, 3));
        camera.Move(new Vector2(1, 1));
        Do("wait 2");
        Assert.Equal((2f, 20f, 3f), At(camera.transform.position));
    }
}
