/*
 * Runs one clean pass. Each category enabled in the config is destroyed and counted, and a
 * disabled category stays at 0. One summary line then goes to the console, the log, both or
 * neither, as the config says.
 */
using Eco.Mods.TechTree;

using static Eco.Welbeto.Helpers.Textual;

namespace Eco.Welbeto.CleanServer.Helpers;

internal class Automatic
{
    // clean what the config selects, then report
    internal static void Clean(string title)
    {
        var config = CleanServerDirector.Config;
        if (config is null)
        {
            // With no config loaded nothing is cleaned and nothing is reported.
            return;
        }

        var rubble = config.CleanMiningRubble ? Cleaners.DestroyRubbleObjects(Getters.GetMiningRubble()) : 0;
        var treeDebris = config.CleanTreeDebris ? Cleaners.DestroyTreeDebris() : 0;
        var fallenTrees = 0;
        var stumps = 0;

        // Trees lying without a stump are always removed here. For stumps that still have trunks,
        // CleanStumps decides whether the whole tree entity goes or only its trunks.
        if (config.CleanFallenTrees)
        {
            fallenTrees += Cleaners.DestroyTreeEntity(Getters.GetFallenTreeNoStump());
            fallenTrees += config.CleanStumps
                ? Cleaners.DestroyTreeEntity(Getters.GetTreeStumpsWithTrunks())
                : Cleaners.DestroyFallenTreeTrunks(Getters.GetTreeStumpsWithTrunks());
        }

        // Runs after the fallen-tree step and takes only stumps with no uncollected trunks left.
        // So with CleanFallenTrees off, stumps that still have trunks stay.
        if (config.CleanStumps)
        {
            stumps = Cleaners.DestroyTreeEntity(Getters.GetTreeStumpsOnly());
        }

        // The four tailings options are independent; block counts and item quantities are reported
        // separately.
        var tailings = config.CleanTailingsNotContained ? Cleaners.DestroyTailingsNotContained<TailingsBlock>() : 0;
        var tailingsStored = config.CleanTailingsInStorages ? Cleaners.DestroyTailingsInStorages<TailingsItem>() : 0;
        var wetTailings = config.CleanWetTailingsNotContained ? Cleaners.DestroyTailingsNotContained<WetTailingsBlock>() : 0;
        var wetTailingsStored = config.CleanWetTailingsInStorages ? Cleaners.DestroyTailingsInStorages<WetTailingsItem>() : 0;

        // The counts are passed as strings, so a disabled category reads as 0 in the report.
        var report = LocalizeFormat("{0}: destroyed {1} rubble, {2} tree debris, {3} fallen trees, {4} stumps, {5} tailings blocks, {6} tailings in storages, {7} wet tailings blocks, {8} wet tailings in storages.",
            title, rubble.ToString(), treeDebris.ToString(), fallenTrees.ToString(), stumps.ToString(),
            tailings.ToString(), tailingsStored.ToString(), wetTailings.ToString(), wetTailingsStored.ToString());

        if (config.ReportInConsole)
        {
            WriteLine(report, false);
        }

        if (config.ReportInLog)
        {
            Log.LogMe(report);
        }
    }
}
