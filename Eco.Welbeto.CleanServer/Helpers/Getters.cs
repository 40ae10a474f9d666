/*
 * Finds what the cleaner can remove: rubble net objects, blocks of a given type, tailings stacks
 * in world object storages, and fallen trees grouped by stump state. Each call scans the world or
 * the net object list again and caches nothing, so a result reflects the moment it was taken. The
 * tree groups all come from the same filtered set of fallen trees.
 */
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Mods.Organisms;
using Eco.Shared.IoC;
using Eco.Shared.Networking;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;
using Eco.World.Blocks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eco.Welbeto.CleanServer.Helpers;

internal class Getters
{
    #region World objects

    internal static HashSet<RubbleObject> GetMiningRubble()
    {
        return NetObjectManager.Default.All.OfType<RubbleObject>().ToHashSet();
    }

    internal static HashSet<BlockPosition> GetTreeDebrisBlocks()
    {
        return GetBlocks<TreeDebris>();
    }

    internal static HashSet<BlockPosition> GetAllTailingsNotContained<T>() where T : Block
    {
        return GetBlocks<T>();
    }

    internal static IEnumerable<ItemStack> GetAllTailingsInStoragesAsStacks<T>() where T : Item
    {
        // Scans every world object; objects without a PublicStorageComponent add nothing.
        return Items.GetItemStacksFromObjects<T>(ServiceHolder<IWorldObjectManager>.Obj.All.ToHashSet());
    }

    internal static int CountTailingsNotContained<T>() where T : Block
    {
        return GetAllTailingsNotContained<T>().Count;
    }

    internal static int CountTailingsContained<T>() where T : Item
    {
        // Sums item quantities, so two stacks of 10 count as 20, whereas the block version counts
        // positions.
        return GetAllTailingsInStoragesAsStacks<T>().Sum(s => s.Quantity);
    }

    private static HashSet<BlockPosition> GetBlocks<T>() where T : Block
    {
        // Goes through every block in World.Blocks, so the cost grows with the size of the world.
        return World.World.Blocks.Where(b => b.Value is T)
            .Select(b => new BlockPosition { Position = b.Key, Block = b.Value })
            .ToHashSet();
    }

    #endregion

    #region Trees

    // fallen trees lying without their stump
    internal static HashSet<TreeEntity> GetFallenTreeNoStump()
    {
        return GetFallenTrees().Where(t => !t.IsStump).ToHashSet();
    }

    // fallen trees whose stump still stands
    internal static HashSet<TreeEntity> GetTreeStumpsWithTrunks()
    {
        // This group and the next are split by whether any uncollected trunk remains, so together
        // they cover every fallen stump with no overlap.
        return GetFallenTrees().Where(t => t.IsStump && GetTrunks(t).Any()).ToHashSet();
    }

    // stumps whose trunks are all gone
    internal static HashSet<TreeEntity> GetTreeStumpsOnly()
    {
        return GetFallenTrees().Where(t => t.IsStump && !GetTrunks(t).Any()).ToHashSet();
    }

    internal static IEnumerable<TrunkPiece> GetTrunks(TreeEntity tree)
    {
        // Collected trunk pieces are ignored, and ToList takes a snapshot at the time of the call.
        return tree.Trunks.Where(t => !t.IsCollected).ToList();
    }

    internal static IEnumerable<Guid> GetTrunksGuids(TreeEntity tree)
    {
        return GetTrunks(tree).Select(t => t.ID).ToList();
    }

    internal static bool HasEligibleFallenTrees()
    {
        // Stops at the first non-empty group, but each check rescans all fallen trees.
        return HasAnyNoStump() || HasAnyStumpWithTrunks() || HasAnyStumpOnly();
    }

    internal static bool HasAnyNoStump() => GetFallenTreeNoStump().Any();

    internal static bool HasAnyStumpWithTrunks() => GetTreeStumpsWithTrunks().Any();

    internal static bool HasAnyStumpOnly() => GetTreeStumpsOnly().Any();

    internal static bool AnyTrunksRemain()
    {
        return GetFallenTrees().Any(t => GetTrunks(t).Any());
    }

    private static IEnumerable<TreeEntity> GetFallenTrees()
    {
        // Trees with a null PlantPack are left out of every group above.
        return NetObjectManager.Default.All.OfType<TreeEntity>().Where(t => t.Fallen && t.PlantPack != null);
    }

    #endregion
}
