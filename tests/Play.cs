using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the scene "Main" as the start builds it, through the start's own commands
/// </summary>
public abstract class Play
{
    readonly StringWriter output = new StringWriter();

    protected Play()
    {
        // xUnit builds a new instance for every test, so each starts with no saved state; tests
        // run one at a time because they share this file, Console and the game's statics.
        File.Delete("playerprefs.json");
        Console.SetOut(output);
    }

    /// <summary>What the stand-ins printed: sounds, ads, pages, scene loads</summary>
    protected string Output => output.ToString();

    protected static void Do(params string[] commands)
    {
        // A command the game does not accept fails the test, with the command as the message.
        foreach (string command in commands) Assert.True(Game.Command(command), command);
    }

    /// <summary>
    /// Saves a known layout as the game's own state and loads the scene: the lifter at (0, 0, lifterZ) facing +z,
    /// the fork at level fork, boxes as "type@x,y,z" on the floor or "type@x,y,z>parent"
    /// </summary>
    protected static void Open(float lifterZ, int fork, params string[] boxes)
    {
        Save(lifterZ, fork, boxes);
        // BoxesN must equal the number of saved boxes, or the start deals a new layout instead.
        PlayerPrefs.SetInt("BoxesN", boxes.Length);
        Game.Open();
    }

    protected static void Save(float lifterZ, int fork, params string[] boxes)
    {
        GameManager.BoxData[] data = boxes.Select((box, i) =>
        {
            // Gives the type id, the comma-separated position and, after '>', an optional parent
            // name.
            string[] parts = box.Split('@', '>');
            float[] p = parts[1].Split(',').Select(float.Parse).ToArray();
            return new GameManager.BoxData
            {
                Name = "B" + i, TypeId = int.Parse(parts[0]), Pos = new Vector3(p[0], p[1], p[2]),
                Rot = Quaternion.identity, ParentName = parts.Length > 2 ? parts[2] : "Boxes",
            };
        }).ToArray();
        PlayerPrefs.SetString("Data", JsonUtility.ToJson(new GameManager.DataBundle
        {
            LifterPos = new Vector3(0, 0, lifterZ), LifterRot = Quaternion.identity, ForkLevel = fork, Boxes = data,
        }));
    }

    protected static Transform Box(string name) => GameManager.Instance.BoxesList.Single(box => box.name == name);

    /// <summary>A position rounded to whole units</summary>
    protected static (float, float, float) At(Vector3 v) => (MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z));
}
