/*
 * Removes leftover world clutter: mining rubble, tree debris blocks, fallen trees and stumps, and
 * dry or wet tailings. Each removal method returns how many items it removed so callers can report
 * totals. Each Destroy method walks a set that is either passed in or fetched from Getters, and it
 * skips null entries. Every removal is wrapped in its own try, so one failure is logged and the
 * rest continue. Blocks are deleted at their position, stored tailings are cleared from their
 * parent inventory, and fallen trunks are marked collected by reflection before the tree gets a
 * DestroyLog call for each trunk id.
 */
using Eco.Core.Plugins.Interfaces;
using Eco.EM.Framework.Logging;
using Eco.EM.Framework.Resolvers;
using Eco.EM.Framework.Utils;
using Eco.Gameplay.Blocks;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Gameplay.Utils;
using Eco.Mods.Organisms;
using Eco.Mods.TechTree;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;
using Eco.Shared;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Networking;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using Eco.Simulation.Agents;
using Eco.World;
using Eco.World.Blocks;
using System;
using System.Collections.Generic;
using System.Linq;

using static Eco.Welbeto.Errors;
using static Eco.Welbeto.Helpers.Textual;
using static Eco.Welbeto.Helpers.Chat;




namespace Eco.Welbeto.CleanServer.Helpers;

internal class Cleaners
{
    #region Actual destroy

    /// <summary>
    /// Counts only objects whose Destroy call returned without throwing. When the caller is RCON
    /// the count is also sent back, for example "Destroyed 12 rubble items."; in-game callers get
    /// no message from here.
    /// </summary>
    internal static int DestroyRubbleObjects(HashSet<RubbleObject> rubbleToDestroy, IChatClient chatClient = null)
    {
        var rubbleDestroyed = 0;

        if (rubbleToDestroy is not null && rubbleToDestroy.Count > 0)
        {
            foreach (var rubble in rubbleToDestroy)
            {
                if (rubble is not null)
                {
                    try
                    {
                        rubble.Destroy();
                        rubbleDestroyed++;
                    }
                    catch (Exception ex)
                    {
                        // The object's type name is logged with the exception text, and the loop
                        // moves on to the next item.
                        ErrorConsole(LocalizeFormat("Unable to destroy rubble object {0}", rubble.GetType().ToString()), null, ex.Message, true);
                    }
                }
            }

            // if RCON and chatClient
            if (chatClient is not null && Eco.Welbeto.Helpers.Player.CallerRCON(chatClient))
            {
                var msg = LocalizeFormat("Destroyed {0} rubble items.", rubbleDestroyed.ToString());
                SendRCONMsg(chatClient, msg);
            }

            return rubbleDestroyed;
        }

        return rubbleDestroyed;
    }

    internal static int DestroyTreeDebris()
    {
        var debrisDestroyed = 0;
        // Fetched on each call, so the count reflects the world at the moment of cleaning.
        var blockSet = Getters.GetTreeDebrisBlocks();

        // A null or empty set returns 0 without logging anything.
        if (blockSet is not null && blockSet.Any())
        {
            foreach (var block in blockSet)
            {
                if (block is not null)
                {
                    try
                    {
                        // The same true flag is passed to every DeleteBlock call in this class,
                        // including the tailing deletions below.
                        World.World.DeleteBlock(block.Position, true);
                        debrisDestroyed++;
                    }
                    catch (Exception ex)
                    {
                        ErrorConsole(LocalizeFormat("Unable to destroy tree debris object {0}", block.GetType().ToString()), null, ex.Message, true);
                    }
                }
            }
        }

        return debrisDestroyed;
    }

    /// <summary>
    /// Destroys each tree entity as a whole, unlike DestroyFallenTreeTrunks, which works on a
    /// tree's trunks.
    /// </summary>
    internal static int DestroyTreeEntity(HashSet<TreeEntity> treesToDestroy)
    {
        var treeDestroyed = 0;

        if (treesToDestroy is not null && treesToDestroy.Count > 0)
        {
            foreach (var tree in treesToDestroy)
            {
                if (tree is not null)
                {
                    try
                    {
                        tree.Destroy();
                        treeDestroyed++;
                    }
                    catch (Exception ex)
                    {
                        ErrorConsole(LocalizeFormat("Unable to destroy fallen tree object {0}", tree.GetType().ToString()), null, ex.Message, true);
                    }
                }
            }

            return treeDestroyed;
        }

        return treeDestroyed;
    }

    /// <summary>
    /// Returns the number of trees that had at least one trunk id, not the number of trunks; a tree
    /// with three trunks adds one.
    /// </summary>
    internal static int DestroyFallenTreeTrunks(HashSet<TreeEntity> treesToDestroy)
    {
        var fallenTreesRemoved = 0;

        if (treesToDestroy is not null && treesToDestroy.Count > 0)
        {
            foreach (var tree in treesToDestroy)
            {
                if (tree is not null)
                {
                    try
                    {
                        // CleanFallenTrunks returns false for a tree with no trunk ids, which
                        // leaves the counter unchanged.
                        if (CleanFallenTrunks(tree))
                        {
                            fallenTreesRemoved++;
                        }

                        // run checkdestroy anyway to remove stumps if any
                        CheckDestroy(tree);
                    }
                    catch (Exception ex)
                    {
                        ErrorConsole(LocalizeFormat("Unable to destroy fallen tree object {0}", tree.GetType().ToString()), null, ex.Message, true);
                    }
                }
            }
            return fallenTreesRemoved;
        }

        return fallenTreesRemoved;
    }

    /// <summary>
    /// Fetches the T blocks, for example TailingsBlock or WetTailingsBlock, that Getters reports as
    /// not contained, and deletes each at its position.
    /// </summary>
    internal static int DestroyTailingsNotContained<T>() where T : Block
    {
        var tailingsDestroyed = 0;
        var blockSet = Getters.GetAllTailingsNotContained<T>();

        if (blockSet is not null && blockSet.Any())
        {
            foreach (var block in blockSet)
            {
                if (block is not null)
                {
                    try
                    {
                        World.World.DeleteBlock(block.Position, true);
                        tailingsDestroyed++;
                    }
                    catch (Exception ex)
                    {
                        ErrorConsole(LocalizeFormat("Unable to destroy tailing object {0}", block.GetType().ToString()), null, ex.Message, true);
                    }
                }
            }
        }

        return tailingsDestroyed;
    }

    /// <summary>
    /// Deletes positions supplied by the caller instead of fetching them. Each deletion that
    /// completes without throwing adds one.
    /// </summary>
    internal static int DestroyTailingsNotContained<T>(HashSet<BlockPosition> blockSet) where T : Block
    {
        var tailingsDestroyed = 0;

        if (blockSet is not null && blockSet.Any())
        {
            foreach (var block in blockSet)
            {
                if (block is not null)
                {
                    try
                    {
                        World.World.DeleteBlock(block.Position, true);
                        tailingsDestroyed++;
                    }
                    catch (Exception ex)
                    {
                        ErrorConsole(LocalizeFormat("Unable to destroy tailing object {0}", block.GetType().ToString()), null, ex.Message, true);
                    }
                }
            }
        }

        return tailingsDestroyed;
    }

    /// <summary>
    /// Counts items, not stacks: two stacks holding 10 and 5 tailings return 15.
    /// </summary>
    internal static int DestroyTailingsInStorages<T>() where T : Item
    {
        var tailingsDestroyed = 0;
        var stacks = Getters.GetAllTailingsInStoragesAsStacks<T>();

        if (stacks is not null && stacks.Any())
        {
            foreach (var stack in stacks)
            {
                if (stack is not null)
                {
                    try
                    {
                        tailingsDestroyed += stack.Quantity;
                        stack.Parent.ClearItemStack(stack);
                    }
                    catch (Exception ex)
                    {
                        ErrorConsole(LocalizeFormat("Unable to destroy tailings in storage {0}", stack.GetType().ToString()), null, ex.Message, true);
                    }
                }
            }
        }

        return tailingsDestroyed;
    }

    /// <summary>
    /// Same as the parameterless overload, but clears the stacks the caller supplies.
    /// </summary>
    internal static int DestroyTailingsInStorages<T>(HashSet<ItemStack> stackSet) where T : Item
    {
        var tailingsDestroyed = 0;

        if (stackSet is not null && stackSet.Any())
        {
            foreach (var stack in stackSet)
            {
                if (stack is not null)
                {
                    try
                    {
                        tailingsDestroyed += stack.Quantity;
                        stack.Parent.ClearItemStack(stack);
                    }
                    catch (Exception ex)
                    {
                        ErrorConsole(LocalizeFormat("Unable to destroy tailings in storage {0}", stack.GetType().ToString()), null, ex.Message, true);
                    }
                }
            }
        }

        return tailingsDestroyed;
    }

    #endregion

    #region Internals

    /// <summary>
    /// The private CheckDestroy is found by GetPrivateMethodRecursive and invoked with no
    /// arguments. Any exception it raises reaches the catch in DestroyFallenTreeTrunks.
    /// </summary>
    private static void CheckDestroy(TreeEntity tree)
    {
        var invokable = General.GetPrivateMethodRecursive(tree.GetType(), "CheckDestroy");
        invokable.Invoke(tree, null); // null = no parameters
    }

    /// <summary>
    /// Returns true whenever the tree has at least one trunk id. For each id it marks the trunks
    /// collected and flags the tree dirty, then asks the tree to destroy that log.
    /// </summary>
    private static bool CleanFallenTrunks(TreeEntity tree)
    {
        var trunkGuids = Getters.GetTrunksGuids(tree);

        if (trunkGuids is null || !trunkGuids.Any())
        {
            return false;
        }

        foreach (var guid in trunkGuids)
        {
            SetTrunksAttributes(tree);

            // then remove trunks, mark tree
            tree.MarkDirty();

            // then call rpc
            tree.RPC("DestroyLog", guid);
        }

        return true;
    }

    /// <summary>
    /// Sets the private Collected field, found by GetPrivateFieldRecursive, to true on each
    /// non-null trunk.
    /// </summary>
    private static void SetTrunksAttributes(TreeEntity tree)
    {
        var trunks = Getters.GetTrunks(tree);
        if (trunks is null || !trunks.Any())
        {
            return;
        }

        // it should be object, it is unnecesarily complicated
        foreach (var trunk in trunks)
        {
            if (trunk is not null)
            {
                var reflectTrunk = General.GetPrivateFieldRecursive(trunk.GetType(), "Collected");
                reflectTrunk.SetValue(trunk, true);
            }
        }
    }

    #endregion
}
