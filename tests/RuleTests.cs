using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that play rests on: what the lifter refuses, where a load is set down, piles, saved state, ads
/// </summary>
public class RuleTests : Play
{
    [Theory]
    [InlineData("forward", 47, 0, "0@40,0,-40")]               //the floor's edge
    [InlineData("forward", 0, 0, "0@5,0,7")]                   //a box ahead of the body
    [InlineData("left", 0, 0, "0@6,0,-4")]                     //a box where the body turns
    [InlineData("up", 0, 0, "0@0,0,9")]                        //the fork under a box it does not reach
    [InlineData("forward", 0, 1, "0@0,1,8>Fork", "0@0,0,13")]  //the load ahead of a box
    public void LifterRefusesWhatWouldHit(string command, float lifterZ, int fork, params string[] boxes)
    {
        Open(lifterZ, fork, boxes);

        Do(command);

        // A refused command leaves position, facing and fork level exactly as opened.
        Assert.Equal((0f, 0f, lifterZ), At(Lifter.Instance.transform.position));
        Assert.Equal((0f, 0f, 1f), At(Lifter.Instance.transform.forward));
        Assert.Equal(fork, Lifter.Instance.liftPos);
        Assert.Contains("sound: move_wrong", Output);
    }

    [Theory]
    [InlineData(3, "0@0,3,8>Fork", "1@0,0,9", "B1")]    //on a box that takes all four feet
    [InlineData(2, "3@0,2,10>Fork", "0@0,0,10", "Fork")] //not on a smaller box
    [InlineData(1, "0@0,1,8>Fork", "0@40,0,-40", "Fork")] //not in the air
    public void BackingAwaySetsTheLoadDownOnlyWhereItRests(int fork, string load, string other, string parent)
    {
        Open(0, fork, load, other);

        // Backing moves the lifter to z -1 every time; the load leaves the fork only where it
        // rests fully on a box.
        Do("back");

        Assert.Equal(parent, Box("B0").parent.name);
        Assert.Equal((0f, 0f, -1f), At(Lifter.Instance.transform.position));
    }

    [Fact]
    public void PileOfThreeKeepsEveryBoxAboveInItsLists()
    {
        // ChildBoxes holds every box above, not only the one directly on top.
        Open(11, 5, "1@0,0,20", "0@0,3,19>B0", "0@0,5,19>B1");
        Box bottom = Box("B0").GetComponent<Box>(), middle = Box("B1").GetComponent<Box>();
        Assert.Equal(new[] { Box("B1"), Box("B2") }, bottom.ChildBoxes);
        Assert.Equal(new[] { Box("B2") }, middle.ChildBoxes);

        // Lifting the top box takes it out of the lists of every box below.
        Do("up");
        Assert.Equal(Box("B2"), Lifter.Instance.mBox);
        Assert.Equal(new[] { Box("B1") }, bottom.ChildBoxes);
        Assert.Empty(middle.ChildBoxes);

        Do("down");
        Assert.Equal(new[] { Box("B1"), Box("B2") }, bottom.ChildBoxes);
        Assert.Equal(new[] { Box("B2") }, middle.ChildBoxes);
    }

    [Fact]
    public void SavedStateForAnotherBoxCountDealsAnew()
    {
        Save(5, 0, "0@0,0,9", "0@40,0,-40");
        // Three expected against two saved makes the start ignore the save, so the lifter stands
        // at 0, not 5.
        PlayerPrefs.SetInt("BoxesN", 3);

        Game.Open();

        Assert.Equal(new[] { "B0", "B1", "B2" }, GameManager.Instance.BoxesList.Select(box => box.name));
        Assert.Equal((0f, 0f, 0f), At(Lifter.Instance.transform.position));
    }

    [Fact]
    public void PauseShowsTheAdOnlyAfterMoreThanFiftyPresses()
    {
        Game.Open();

        // Fifty presses then opening and closing the pause show no ad.
        Do(Enumerable.Repeat("down", 50).Append("escape").Append("escape").ToArray());
        Assert.DoesNotContain("ad shown", Output);

        // The 51st press makes the next pause show one ad, and a second pause shows no more.
        Do("down", "escape", "escape", "escape");
        Assert.Single(Output.Split("ad shown: video").Skip(1));
    }
}
