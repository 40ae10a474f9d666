/*
 * Builds the debris and tailings reports requested by a chat or RCON command. Each Generate method
 * resolves the caller's user and collects its counts from Getters inside one try. On failure it
 * sends an error back the way the caller came and stops. In-game callers who are online get an
 * info panel whose rich-text body comes from the matching Build method, and for debris also a chat
 * line; RCON callers get one plain localized sentence. The panel id is suffixed with the user's
 * name, so each player gets a separate panel for each kind of report.
 */
using Eco.EM.Framework.Logging;
using Eco.EM.Framework.Resolvers;
using Eco.EM.Framework.Utils;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Mods.Organisms;
using Eco.Mods.TechTree;
using Eco.Welbeto.Entities;
using Eco.World.Blocks;
using System;
using System.Collections.Generic;
using System.Text;

using static Eco.Welbeto.Helpers.Chat;
using static Eco.Welbeto.Helpers.Debug;
using static Eco.Welbeto.Errors;
using static Eco.Welbeto.Helpers.Player;
using static Eco.Welbeto.Helpers.Textual;

namespace Eco.Welbeto.CleanServer.Helpers;

internal class Display
{
    /// <summary>
    /// cmd is the command text echoed in error replies.
    /// </summary>
    internal static void GenerateDebrisReport(IChatClient chatClient, string cmd)
    {
        // Counts start at zero and are replaced only when their set is non-null and non-empty, so
        // a null set reports 0.
        var treeStumpsNo = 0;
        var fallenTreeNoStumpNo = 0;
        var fallenTreeWithStumpNo = 0;
        var debrisNo = 0;
        var rubbleObjNo = 0;

        // Wrap this in a try, as reflection may fail on servers with multiple eco mods.
        HashSet<TreeEntity> treeStumps, fallenTreeNoStump, fallenTreeWithStump;
        HashSet<RubbleObject> rubbleObj;
        HashSet<BlockPosition> debrisObj;

        // The user is resolved from the client's name before the try and is used both for error
        // replies and for the panel.
        var CallerUser = PlayerUtils.GetUser(chatClient.Name);

        // All five lookups share one try, so if any of them throws, none of the counts are
        // reported.
        try
        {
            treeStumps = Getters.GetTreeStumpsOnly();
            fallenTreeNoStump = Getters.GetFallenTreeNoStump();
            fallenTreeWithStump = Getters.GetTreeStumpsWithTrunks();
            rubbleObj = Getters.GetMiningRubble();
            debrisObj = Getters.GetTreeDebrisBlocks();
        }
        catch (Exception ex)
        {
            var msg = LocalizeStr("Unable to obtain rubble objects.");
            // In-game callers receive both the generic message and the exception text; RCON
            // callers receive only the generic message.
            if (!CallerRCON(chatClient))
            {
                Error(CallerUser, cmd, msg);
                Error(CallerUser, cmd, ex.Message);
            }
            else
            {
                SendRCONError(chatClient, cmd, msg);
            }

            return;
        }

        if (treeStumps is not null && treeStumps.Count > 0)
        {
            treeStumpsNo = treeStumps.Count;
        }

        if (fallenTreeNoStump is not null && fallenTreeNoStump.Count > 0)
        {
            fallenTreeNoStumpNo = fallenTreeNoStump.Count;
        }

        if (fallenTreeWithStump is not null && fallenTreeWithStump.Count > 0)
        {
            fallenTreeWithStumpNo = fallenTreeWithStump.Count;
        }

        if (rubbleObj is not null && rubbleObj.Count > 0)
        {
            rubbleObjNo = rubbleObj.Count;
        }

        if (debrisObj is not null && debrisObj.Count > 0)
        {
            debrisNo = debrisObj.Count;
        }

        // A non-RCON caller who is not online receives no report at all.
        if (!CallerRCON(chatClient))
        {
            if (IsOnline(CallerUser))
            {
                // The color tags are supplied as format arguments rather than written into the
                // localized template. With 3 stumps the text reads "There are
                // <color=yellow>3</color> lone tree stumps, ...".
                var msg = LocalizeFormat("There are {0}{1}{2} lone tree stumps, {3}{4}{5} fallen trees with no stump, {6}{7}{8} fallen trees with stump, {9}{10}{11} rubble, {12}{13}{14} debris in the world.", "<color=yellow>", treeStumpsNo.ToString(), "</color>", "<color=yellow>", fallenTreeNoStumpNo.ToString(), "</color>", "<color=yellow>", fallenTreeWithStumpNo.ToString(), "</color>", "<color=yellow>", rubbleObjNo.ToString(), "</color>", "<color=yellow>", debrisNo.ToString(), "</color>");
                SendPlayerConf(CallerUser, msg);

                // Use this for more elaborate features.
                CallerUser.Player.OpenInfoPanel(LocalizeStr("Debris report"), BuildReportStrings(treeStumpsNo, fallenTreeNoStumpNo, fallenTreeWithStumpNo, debrisNo, rubbleObjNo), "debris-report" + CallerUser.Name);
            }
        }
        else
        {
            // The RCON sentence lists counts in a different order from the in-game line: stumps,
            // debris, rubble, trees with stump, then trees without stump.
            var msg = LocalizeFormat("There are {0} lone tree stumps, {1} tree debris, {2} mining rubble, {3} fallen trees with stump and {4} fallen trees with no stump in the world.", treeStumpsNo.ToString(), debrisNo.ToString(), rubbleObjNo.ToString(), fallenTreeWithStumpNo.ToString(), fallenTreeNoStumpNo.ToString());
            SendRCONMsg(chatClient, msg);
        }
    }

    /// <summary>
    /// Composes the panel text with the game's rich-text tags. The fallen trees total adds all
    /// three tree counts: 4 without stump, 2 with stump and 3 lone stumps give 9.
    /// </summary>
    private static string BuildReportStrings(int onlyStumps, int fallenNoStump, int fallenWithStump, int debrisNo, int rubbleNo)
    {
        var sb = new StringBuilder();

        // Each label is localized once and then concatenated with markup.
        var loneTreeStumpsStr = LocalizeStr("Lone Tree Stumps");
        var treesNoStumpStr = LocalizeStr("Trees without Stump");
        var treesStumpStr = LocalizeStr("Trees with Stump");
        var fallenTreesStr = LocalizeStr("Fallen Trees");
        var allFallenTreesStr = LocalizeStr("Fallen Trees Total");
        var otherObjectsStr = LocalizeStr("Other Debris");
        var titleStr = LocalizeStr("Debris Report");
        var debrisStr = LocalizeStr("Tree Debris");
        var rubbleStr = LocalizeStr("Mining Rubble");

        // Opens a size 26 block after the title; the section headers below switch to 27 and then
        // back to 26.
        sb.AppendLine($"<size=32><color=yellow><i>" + titleStr + "</i></size></color><br></size><size=26>");
        // ------tree----------
        sb.AppendLine("<size=27><color=yellow><i>" + fallenTreesStr + "</i></size></color></size><size=26>");
        sb.AppendLine(treesNoStumpStr + ":    <color=green>" + fallenNoStump.ToString() + "</color>");
        sb.AppendLine(treesStumpStr + ":          <color=green>" + fallenWithStump.ToString() + "</color>");
        sb.AppendLine(loneTreeStumpsStr + ":         <color=green>" + onlyStumps.ToString() + "</color>");
        sb.AppendLine();
        sb.AppendLine($"<u>" + allFallenTreesStr + "</u>" + ":          <color=green>" + (fallenWithStump + fallenNoStump + onlyStumps).ToString() + "</color>");
        sb.AppendLine();

        sb.AppendLine("<size=27><color=yellow><i>" + otherObjectsStr + "</i></size></color></size><size=26>");
        sb.AppendLine(debrisStr + ":      <color=green>" + debrisNo.ToString() + "</color>");
        sb.AppendLine(rubbleStr + ":  <color=green>" + rubbleNo.ToString() + "</color><br><br>");

        // Placeholders 0 to 9 are filled with opening and closing tags around the rubble name,
        // "rock", "ores" and "until picked up", ending with a line break.
        var miningRubbleExplained = LocalizeFormat("{0}{1}{2} is created while mining {3}rock{4} and {5}ores{6} and remains as such {7}until picked up{8} and placed.{9}", "<color=blue>", rubbleStr, "</color>", "<color=#99ccff>", "</color>", "<color=yellow>", "</color>", "<b>", "</b>", "<br>");
        sb.AppendLine(miningRubbleExplained);

        var debrisExplained = LocalizeFormat("{0}{1}{2} branches are generated after {3}tree has been cut{4}. They remain on the ground until destroyed with an axe.{5}", "<color=green>", debrisStr, "</color>", "<i>", "</i>", "<br>");
        sb.AppendLine(debrisExplained);

        var stumpsExplained = LocalizeFormat("{0}Tree Stumps{1} are what remains after the {2}fallen tree{3}. Can be removed with an axe.{4}", "<color=green>", "</color>", "<i>", "</i>", "<br>");
        sb.AppendLine(stumpsExplained);

        var treeExplained = LocalizeFormat("{0}Fallen Tree{1} either with or without accompanying stump. Can be removed with an axe.{2}{3}", "<color=green>", "</color>", "<br>", "</size>");
        sb.AppendLine(treeExplained);

        return sb.ToString();
    }

    /// <summary>
    /// Tailings come from Getters as counts rather than sets, with dry and wet tailings counted
    /// separately on the ground and in storages.
    /// </summary>
    internal static void GenerateTailingsReport(IChatClient chatClient, string cmd)
    {
        var CallerUser = PlayerUtils.GetUser(chatClient.Name);

        var tailingsBlockNo = 0;
        var tailingsInStorageNo = 0;
        var wetTailingsBlockNo = 0;
        var wetTailingsInStorageNo = 0;

        // A failure in any of the four counts abandons the report, even if earlier counts
        // succeeded.
        try
        {
            tailingsBlockNo = Getters.CountTailingsNotContained<TailingsBlock>();
            tailingsInStorageNo = Getters.CountTailingsContained<TailingsItem>();
            wetTailingsBlockNo = Getters.CountTailingsNotContained<WetTailingsBlock>();
            wetTailingsInStorageNo = Getters.CountTailingsContained<WetTailingsItem>();
        }
        catch (Exception ex)
        {
            var msg = LocalizeStr("Unable to get tailings objects.");
            if (!CallerRCON(chatClient))
            {
                Error(CallerUser, cmd, msg);
                Error(CallerUser, cmd, ex.Message);
            }
            else
            {
                SendRCONError(chatClient, cmd, msg);
            }

            return;
        }

        // In-game callers get only the info panel, without the chat summary the debris report
        // sends.
        if (!CallerRCON(chatClient))
        {
            if (IsOnline(CallerUser))
            {
                // Use this for more elaborate features.
                CallerUser.Player.OpenInfoPanel(LocalizeStr("Tailings report"), BuildTailingsStringsReport(tailingsBlockNo, wetTailingsBlockNo, tailingsInStorageNo, wetTailingsInStorageNo), "tailings-report" + CallerUser.Name);
            }
        }
        else
        {
            // The RCON line merges ground and stored counts for each kind: 5 tailings blocks and
            // 20 stored give 25 tailings, and wet ones are added in the grand total.
            var msg = LocalizeFormat("There are {0} tailings and {1} wet tailings that sum up to {2} tailings of all kinds, in total.", (tailingsBlockNo + tailingsInStorageNo).ToString(), (wetTailingsBlockNo + wetTailingsInStorageNo).ToString(), (tailingsBlockNo + tailingsInStorageNo + wetTailingsBlockNo + wetTailingsInStorageNo).ToString());
            SendRCONMsg(chatClient, msg);
        }
    }

    /// <summary>
    /// Arguments arrive as ground tailings, ground wet tailings, stored tailings, then stored wet
    /// tailings, which is the order GenerateTailingsReport passes them.
    /// </summary>
    private static string BuildTailingsStringsReport(int tailingsNo, int wetTailingsNo, int tailingsInStoragesNo, int wetTailingsInStoragesNo)
    {
        var sb = new StringBuilder();

        var title = LocalizeStr("Tailings Report");
        var tailings = LocalizeStr("Tailings blocks");
        var wetTailings = LocalizeStr("Wet Tailings blocks");
        var tailingsInStoragesStr = LocalizeStr("Tailings in storages");
        var wetTailingsInStoragesStr = LocalizeStr("Wet tailings in storages");
        var tailingsInTheWorldStr = LocalizeStr("Tailings in the world");
        var tailingsInStoragesCompleteStr = LocalizeStr("Stored tailings");
        var grandTotalStr = LocalizeStr("Grand Total");
        var totalStr = LocalizeStr("Total");

        sb.AppendLine($"<size=32><color=yellow><i>" + title + "</i></size></color><br></size><size=26>");

        sb.AppendLine();

        sb.AppendLine("<size=28><color=orange><i><u>" + tailingsInTheWorldStr + "</i></u></color></size>");
        sb.AppendLine(tailings + ":    <color=green>" + tailingsNo.ToString() + "</color>");
        sb.AppendLine(wetTailings + ":     <color=green>" + wetTailingsNo.ToString() + "</color>");
        // Each section total adds its two lines, and the grand total below adds all four; counts
        // of 5, 3, 20 and 2 give 8, 22 and 30.
        sb.AppendLine(totalStr + ":     <color=green>" + (tailingsNo + wetTailingsNo).ToString() + "</color>");
        sb.AppendLine();

        sb.AppendLine("<size=28><color=orange><i><u>" + tailingsInStoragesCompleteStr + "</i></u></color></size>");
        sb.AppendLine(tailingsInStoragesStr + ":     <color=green>" + tailingsInStoragesNo.ToString() + "</color>");
        sb.AppendLine(wetTailingsInStoragesStr + ":     <color=green>" + wetTailingsInStoragesNo.ToString() + "</color>");
        sb.AppendLine(totalStr + ":     <color=green>" + (tailingsInStoragesNo + wetTailingsInStoragesNo).ToString() + "</color>");
        sb.AppendLine();

        sb.AppendLine("<size=32>" + grandTotalStr + ":     <color=green>" + (tailingsNo + wetTailingsNo + tailingsInStoragesNo + wetTailingsInStoragesNo).ToString() + "</color></size>");
        sb.AppendLine();

        var tailingsBlockExplained = LocalizeFormat("{0}Tailing blocks{1} these are in the world, either on the ground or under, excluding player storages.", "<color=#34ebab>", "</color>");
        var tailingsInStoragesExplained = LocalizeFormat("{0}Tailings in storages{1} are packed into various player containers or vehicles.", "<color=#34c6eb>", "</color>");
        var tailingExplained = LocalizeStr("Distinction between the categories, allows for more selective removal.");

        sb.AppendLine(tailingsBlockExplained);
        sb.AppendLine(tailingsInStoragesExplained);
        sb.AppendLine(tailingExplained);
        sb.AppendLine();

        return sb.ToString();
    }
}
