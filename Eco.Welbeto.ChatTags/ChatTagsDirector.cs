using Eco.Core.Plugins.Interfaces;
using Eco.Core.Utils;
using Eco.Welbeto.ChatTags.Helpers;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.Interfaces;

namespace Eco.Welbeto.ChatTags;

using Welbeto.Entities;

/// <inheritdoc cref="IWelbetoPostInit"/>
/// <inheritdoc cref="IWelbetoPreInit"/>
/// <inheritdoc cref="IServerPlugin"/>
/// <inheritdoc cref="IModKitPlugin"/>
public class ChatTagsDirector : IModKitPlugin, IServerPlugin, IInitializablePlugin, IWelbetoPostInit, IWelbetoPreInit
{
    /// <summary>
    /// Has no initializer, so it is null until something assigns it; OnPostInit passes it on as it
    /// stands.
    /// </summary>
    internal static Config           Config            { get; set; }
    /// <summary>
    /// These collections are static, so all instances and helper classes share one store of
    /// per-member tag data.
    /// </summary>
    internal static ThreadSafeHashSet<Member> MembersWithTags   { get; set; } = new();
    internal static ThreadSafeDictionary<Member, string> TagStringsMembers  { get; set; } = new();
    internal static ThreadSafeDictionary<Member, string> TagStringMembersObjectives { get; set; } = new();
    internal static ThreadSafeDictionary<Member, string> TagTooltipMembers  { get; set; } = new();
    internal static ThreadSafeDictionary<Member, string> TagStringMembersUI  { get; set; } = new();
    /// <summary>
    /// Being static, this one lock object covers config saving for every instance.
    /// </summary>
    internal static object configSaveLocker = new();



    public string GetStatus()
        => "Loaded";

    public string GetCategory()
        => "Admin Tools";

    public override string ToString()
        => "WelbetoToolbox Chat Tags";

    public void Initialize(TimedTask timer)
    {
        // Event subscriptions are set up before the config is reloaded.
        Relays.SubscribeToVanillaEvents();
        Relays.SubscribeToEmGroupEvents();
        ConfigFiles.ReloadConfig();
    }

    public void OnPostInit()
    {
        // Current Config is applied to member properties before the folder check and the
        // visual-only refresh of all user strings.
        ConfigFiles.UpdateMemberProperties(Config);
        ConfigFiles.CheckDepsFolder();
        Updates.UpdateAllUserStringsVisualOnly();
        Relays.CreateEnsureMarkupService();
    }

    public void OnPreInit()
    {
        // Required core version passed to the check is 1.10.0.
        General.CoreCorrectVersion(new System.Version(1, 10, 0));
    }

    /// <summary>
    /// Runs once, before the type is first used, so patching and config loading precede any
    /// instance method.
    /// </summary>
    static ChatTagsDirector()
    {
        Patches.PatchTooltipProperties();
        ConfigFiles.LoadGenerateConfigs();
        Relays.CreateEnsureMarkupService();
    }
}
