using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ToolkitTests
{
    [Fact]
    public void IxbeVelHelpers()
    {
        World.Empty();
        Assert.Equal(new[] { "a", "b ", "c" }, IxbeVel.parseString("a| b |c"));
        Assert.Equal(2, IxbeVel.parseString("a|b|").Count);
        Assert.Empty(IxbeVel.parseString(""));
        Assert.Equal("02:05", IxbeVel.timeString(125.7f));
        Assert.Equal("02:05:70", IxbeVel.timeString(125.7f, 2));
        var list = Enumerable.Range(0, 20).ToList();
        IxbeVel.mixList(list);
        Assert.Equal(Enumerable.Range(0, 20), list.OrderBy(x => x));
        Assert.Equal(0, IxbeVel.randomElement(new List<int>()));

        var root = new GameObject("root");
        var hidden = new GameObject("hidden");
        hidden.transform.SetParent(root.transform);
        hidden.SetActive(false);
        var keep = new GameObject("keep");
        keep.transform.SetParent(root.transform);
        Assert.Same(hidden, IxbeVel.findChildObj(root.transform, "hidden"));
        var copy = IxbeVel.spawnObj(root, null, new Vector3(1, 2, 3), Vector3.one * 2);
        Assert.Equal(new Vector3(1, 2, 3), copy.transform.position);
        Assert.Equal(Vector3.one * 2, copy.transform.localScale);
        Assert.Same(copy.transform, IxbeVel.spawnObj(root, copy.transform).transform.parent);
        IxbeVel.destroyAllChild(root.transform, keep);
        Player.Frames(1);
        Assert.Equal(new[] { keep.transform }, new[] { root.transform.GetChild(0) });
        Assert.Equal(1, root.transform.childCount);
    }

    [Fact]
    public void PlayerPrefsSerializerSavesAndLoads()
    {
        World.Empty();
        var ds = new DataSave { coin = 7, itemLockList = new List<bool> { false, true }, cars = new List<DataSave.CarSet> { new DataSave.CarSet(true, 3, 0.5f, new List<bool> { true }) } };
        PlayerPrefsSerializer.Save("data", ds);
        var loaded = (DataSave)PlayerPrefsSerializer.Load<DataSave>("data");
        Assert.Equal(7, loaded.coin);
        Assert.Equal(new[] { false, true }, loaded.itemLockList);
        Assert.Equal(0.5f, loaded.cars[0].fuel);
        Assert.Null(PlayerPrefsSerializer.Load<DataSave>("missing"));
        Assert.Null(PlayerPrefsSerializer.Load("missing"));
    }
}
