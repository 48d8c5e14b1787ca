using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test rebuilds a board from map prefab numbers after a reset, so no objects from an earlier
/// test are left in the loop.
/// </summary>
public class MapTests
{
    [Fact]
    public void Map01LoadsThroughCreateBoard()
    {
        PlayerLoop.Reset();
        Board board = Board.CreateBoard(new[] { 1 });

        Map map = Assert.Single(board.Maps);
        Assert.Equal(1, map.MapPrefabNumber);
        Assert.Same(board, map.Board);
        Assert.False(map.IsSeaMap);
        Assert.Equal(1, map.CityPower);
        Assert.Equal(3, map.GetContinents().Count);
        Assert.Equal(10, board.GetRegions().Count);

        Region start = board.GetStartRegion();
        Assert.Equal("Region 1", start.name);
        Assert.Same(map.GetContinent(0), start.Continent);
        // IDs count from zero: the middle index is the continent and the last is the region within
        // it, so (0, 1, 0) is continent 2's first region.
        Assert.Equal(new FullRegionID(0, 0, 0), start.GetFullRegionID());
        Assert.Single(board.GetStartRegions());

        // Continent 1: regions 1-2, 1-3 by land; region 2 is joined over water to continent 2's first region.
        Region a2 = board.GetRegion(new FullRegionID(0, 0, 1));
        Region a3 = board.GetRegion(new FullRegionID(0, 0, 2));
        Region b1 = board.GetRegion(new FullRegionID(0, 1, 0));
        // List equality checks order as well, so a2 must come before a3. The start region has no
        // water neighbours, so passing true adds nothing here.
        Assert.Equal(new List<Region> { a2, a3 }, start.GetListOfNeighbours(true));
        Assert.True(a2.IsRegionWaterNeighbourOfRegion(b1));
        Assert.True(b1.IsRegionWaterNeighbourOfRegion(a2));
        // Without the flag only land neighbours count; passing true also accepts water neighbours.
        Assert.False(a2.IsRegionNeighbourOfRegion(b1));
        Assert.True(a2.IsRegionNeighbourOfRegion(b1, true));
        Assert.True(a2.HasGoodToken);
        Assert.Equal(1, (int)a3.GetDictionaryOfRegion()["crs"]);
        Assert.Same(a2, a2.GetComponent<RegionView>().RegionModel);

        // The views start with the board: position markers hidden, the region's view known to its model.
        PlayerLoop.Frame();
        // The model learns its view only after a frame has run, so this would fail if asserted
        // before PlayerLoop.Frame.
        Assert.Same(start.GetComponent<RegionView>(), start.RegionView);
        Assert.NotNull(start.Continent.ContinentView);
        Assert.False(start.transform.Find("PositionMarker 1").gameObject.activeSelf);
    }

    [Fact]
    public void AllSevenMapsArePlainConnectedBoards()
    {
        for (int number = 1; number <= 7; number++)
        {
            PlayerLoop.Reset();
            Board board = Board.CreateBoard(new[] { number });
            Map map = board.Maps[0];
            List<Region> regions = board.GetRegions();
            List<Continent> continents = board.GetContinents();

            Assert.Equal(number, map.MapPrefabNumber);
            Assert.Single(board.GetStartRegions());
            // Map 3 has at least four continents; every other map has at least three.
            Assert.True(continents.Count >= (number == 3 ? 4 : 3));
            Assert.Contains(regions, r => r.IsCoinRegion);
            Assert.Contains(regions, r => r.HasGoodToken);
            // Maps 1 to 3 are land maps with city power 1. From map 4 on, each map is a sea map or
            // has another city power.
            Assert.Equal(number > 3, map.IsSeaMap || map.CityPower != 1);

            bool continentsJoinedOverWater = false;
            foreach (Region region in regions)
            {
                Assert.Same(region, region.GetComponent<RegionView>().RegionModel);
                Assert.Same(map, region.Continent.Map);
                foreach (Connection connection in region.GetRegionConnections())
                {
                    Region target = connection.TargetRegion;
                    Assert.NotNull(target);
                    // Connections must run both ways: the target must list the source back, with
                    // the same water flag.
                    Assert.True(target.IsRegionNeighbourOfRegion(region, true));
                    Assert.Equal(connection.IsOverWaterConnection, target.IsRegionWaterNeighbourOfRegion(region));
                    // At least one over-water connection must join two different continents, not
                    // just two regions of one continent.
                    continentsJoinedOverWater |= connection.IsOverWaterConnection && target.Continent != region.Continent;
                }
            }
            Assert.True(continentsJoinedOverWater);

            // Connected, water included.
            HashSet<Region> reached = new HashSet<Region> { regions[0] };
            Queue<Region> queue = new Queue<Region>(reached);
            while (queue.Count > 0)
            {
                foreach (Region neighbour in queue.Dequeue().GetListOfNeighbours(true))
                {
                    if (reached.Add(neighbour)) queue.Enqueue(neighbour);
                }
            }
            Assert.Equal(regions.Count, reached.Count);
        }
    }
}
