using System.Linq;
using UnityEngine;
using Xunit;

public class NewGameTests : Play
{
    [Fact]
    public void StartMakesAgentsHandsOutItemsAndOpensDayOne()
    {
        Load("Title");
        Click("Start");
        Wait(4);

        Assert.Equal("MainScene", Engine.Scene);
        Assert.Equal(new[] { "Guest 0", "Guest 1", "Guest 2", "Guest 3" }, GameObject.FindGameObjectsWithTag("Guest").Select(g => g.name));
        Assert.Equal(new[] { "Player(Owner)", "Owner 0", "Owner 1", "Owner 2" }, GameObject.FindGameObjectsWithTag("Owner").Select(g => g.name));
        Item[] items = Object.FindObjectsOfType<Item>();
        Assert.NotEmpty(items);
        Assert.All(items, i => Assert.Matches(@"^\d+_(cup|watch|radio|lamp)$", i.name));
        Assert.All(items, i => Assert.NotNull(i.Holder.GetComponent<Guest>()));
        Assert.Equal("Day 1", Text("Day Number"));
        Assert.Equal("50,000", Text("Money"));
    }
}
