/*
 * Checks the plain helper types directly, with no scene running: PlayerInfo's saved parameters and
 * its change event, a fixed-size list that drops its oldest items, DataParser's string round
 * trips, a list iterator that wraps at both ends, and a key comparer. Only the PlayerInfo test
 * reads saved data, so it is the only one that starts from fresh prefs before calling Init.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>Rules of the game's plain classes: PlayerInfo, CicleList, DataParser, ListIterator, ValuePair.</summary>
public class RulesTests
{
    [Fact]
    public void PlayerInfoStartsNewPlayersWithDefaultsClampsAtZeroAndReportsChanges()
    {
        // FreshPrefs gives an empty save folder, so Init finds a new player and the asserted
        // defaults of 250 and 80 apply.
        TestGame.FreshPrefs();
        PlayerInfo.Init();
        Assert.Equal(250, PlayerInfo.Get(PlayerInfo.Param.Money));
        Assert.Equal(80, PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));

        var changes = new List<(PlayerInfo.Param, float)>();
        PlayerInfo.OnParamChanged.AddListener((p, v) => changes.Add((p, v)));
        // Subtracting 300 from 250 would give -50; the stored value is expected to stop at 0, and
        // the listener to get exactly one event that carries the clamped 0.
        PlayerInfo.Add(PlayerInfo.Param.Money, -300);
        Assert.Equal(0, PlayerInfo.Get(PlayerInfo.Param.Money));
        Assert.Equal((PlayerInfo.Param.Money, 0f), changes.Single());
        // Check passes when the stored amount is at least the amount asked: 80 passes and 81
        // fails.
        Assert.False(PlayerInfo.Check(PlayerInfo.Param.PremiumMoney, 81));
        Assert.True(PlayerInfo.Check(PlayerInfo.Param.PremiumMoney, 80));

        PlayerInfo.Set(PlayerInfo.Param.Money, 40);
        // A second Init after Set must not reset the value to its default, so 40 survives.
        PlayerInfo.Init();
        Assert.Equal(40, PlayerInfo.Get(PlayerInfo.Param.Money));
        // A non-integer value comes back exactly, so this parameter is not rounded to a whole
        // number.
        PlayerInfo.Set(PlayerInfo.Param.Experience, 0.3f);
        Assert.Equal(0.3f, PlayerInfo.Get(PlayerInfo.Param.Experience));
    }

    [Fact]
    public void CicleListKeepsTheNewestItemsUpToItsSize()
    {
        var list = new Utils.CicleList<int>(3);
        // Adding four items to a list of size 3 pushes out the first item, 1.
        foreach (int i in new[] { 1, 2, 3, 4 })
            list.Add(i);
        Assert.Equal(3, list.Count);
        Assert.False(list.Contains(1));
        // Index 0 holds the newest item, so after the four adds the order reads 4, 3, 2.
        Assert.Equal(4, list.GetAt(0));
        // Update on an item already in the list moves it to the front: 4, 3, 2 becomes 2, 4, 3,
        // which leaves 3 at index 2.
        list.Update(2);
        Assert.Equal(2, list.GetAt(0));
        Assert.Equal(3, list.GetAt(2));
    }

    [Fact]
    public void DataParserRoundTripsItsForms()
    {
        Assert.Equal(new[] { 3, -1, 7 }, DataParser.StringToIntMass(DataParser.IntMassToString(new[] { 3, -1, 7 })));
        Assert.Equal(new[] { true, false }, DataParser.StringToBoolMass(DataParser.BoolMassToString(new[] { true, false })));
        var dictionary = new Dictionary<int, int> { { 1, 10 }, { 5, 50 } };
        Assert.Equal(dictionary, DataParser.StringToDictionary(DataParser.DictionaryToString(dictionary)));
        Assert.Equal(new List<int> { 4, 2 }, DataParser.StringToList(DataParser.ListToString(new List<int> { 4, 2 })));
        // An empty string parses to an empty list, not to a list with one item.
        Assert.Empty(DataParser.StringToList(""));
    }

    [Fact]
    public void ListIteratorWrapsBothWays()
    {
        var iterator = new ListIterator<string>(new List<string> { "a", "b", "c" });
        Assert.Equal("b", iterator.next);
        Assert.Equal("c", iterator.next);
        Assert.Equal("a", iterator.next);
        Assert.Equal("c", iterator.prev);
    }

    [Fact]
    public void ValuePairSortsByKeyAscending()
    {
        var pairs = new List<ValuePair<float, string>> { new(2.5f, "b"), new(-1f, "a"), new(9f, "c") };
        // A default ValuePair instance serves as the comparer; the keys -1, 2.5 and 9 sort in that
        // order, giving the values a, b, c.
        pairs.Sort(new ValuePair<float, string>());
        Assert.Equal(new[] { "a", "b", "c" }, pairs.Select(p => p.Value));
        var ints = new List<ValuePair<int, string>> { new(3, "y"), new(1, "x") };
        ints.Sort(new ValuePair<int, string>());
        Assert.Equal("x", ints[0].Value);
    }
}
