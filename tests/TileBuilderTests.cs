/*
 * Checks the grid tile builder in edit mode. StartBuilder resets the engine, sets a 2 by 3 grid
 * with prefabs named A, B and C plus any pinned tiles, and runs one frame so the grid is built.
 * Layout reads the children's first letters in order, so two layouts can be compared.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TileBuilderTests
{
    private static TileBuilder StartBuilder(params TileBuilder.PredefinedTile[] predefinedTiles)
    {
        Host.Reset();
        Host.EditMode();
        var builder = new GameObject("Grid").AddComponent<TileBuilder>();
        Host.Set(builder, "_rows", 2);
        Host.Set(builder, "_columns", 3);
        Host.Set(builder, "_tilePrefabs", new[] { "A", "B", "C" }.Select(name => Host.Prefab(() => new GameObject(name))).ToArray());
        Host.Set(builder, "_predefinedTiles", predefinedTiles);
        Host.Frame();
        return builder;
    }

    /// <summary>
    /// Host.Set returns its target, so the private fields can be set in a chain. A pinned tile's
    /// name starts with P.
    /// </summary>
    private static TileBuilder.PredefinedTile Tile(int row, int column) =>
        Host.Set(Host.Set(Host.Set(new TileBuilder.PredefinedTile(), "_row", row), "_column", column), "_prefab", Host.Prefab(() => new GameObject("Pinned")));

    private static string Layout(TileBuilder builder) =>
        string.Concat(Enumerable.Range(0, builder.transform.childCount).Select(i => builder.transform.GetChild(i).gameObject.name[0]));

    [Fact]
    public void Builder_LaysTheSameSeededGridOnEveryRebuild_WithPinnedTiles_UntilDisabled()
    {
        var builder = StartBuilder(Tile(1, 2));
        var layout = Layout(builder);
        Assert.Equal(6, layout.Length);
        Assert.Equal('P', layout[5]);
        // The last of the six children is at row 1, column 2. Its place (10, 5, 0) fits 5 units
        // per column on x and 5 per row on y.
        Assert.Equal(new Vector3(10, 5, 0), builder.transform.GetChild(5).localPosition);
        Assert.NotEqual(0, Host.Get<int>(builder, "_randomSeed"));

        Host.Run(0.1f);
        // Because the seed is kept, a rebuild lays out the same tiles.
        Assert.Equal(layout, Layout(builder));

        builder.enabled = false;
        // Disabling the builder removes every tile.
        Assert.Equal(0, builder.transform.childCount);
    }

    [Fact]
    public void Builder_LeavesAFrozenGridAlone()
    {
        var builder = StartBuilder();
        var layout = Layout(builder);
        Host.Set(builder, "_freeze", true);
        Host.Set(builder, "_rows", 1);
        Host.Frame();
        builder.enabled = false;
        // A frozen grid ignores the change to one row and is not cleared when disabled.
        Assert.Equal(layout, Layout(builder));
    }

    [Fact]
    public void Builder_KeepsThePreviousGridWhenAPinnedTileIsOutside()
    {
        var builder = StartBuilder();
        var layout = Layout(builder);
        Host.Set(builder, "_predefinedTiles", new[] { Tile(2, 0) });
        // Row 2 of 2 rows and column 3 of 3 columns are both outside the grid. Each logs an error,
        // and the old layout stays.
        Assert.Contains("Error: IndexOutOfRangeException: The given row", Play.Log(Host.Frame));
        Host.Set(builder, "_predefinedTiles", new[] { Tile(0, 3) });
        Assert.Contains("Error: IndexOutOfRangeException: The given column", Play.Log(Host.Frame));
        Assert.Equal(layout, Layout(builder));
    }
}
