/*
 * Provides tooltip sections for users and chat tags. These show a large user header, the user's
 * tag roles built from UserStrings, and a tag's hover description.
 */
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.NewTooltip;
using Eco.Welbeto.ChatTags.Entities;
using Eco.Welbeto.ChatTags.Helpers;
using Eco.Core.Utils;
using Eco.Gameplay.Utils;
using Eco.Shared;
using Eco.Shared.Localization;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using Eco.Gameplay.Systems.NewTooltip.TooltipLibraryFiles;
using Eco.Core.PropertyHandling;

namespace Eco.Welbeto.ChatTags
{
	[TooltipLibrary]
	public static class Tooltips
	{
		/// <summary>
		/// The attribute marks this section for refresh when the user's Reputation changes.
		/// </summary>
		[TooltipAffectedBy(typeof(User), nameof(User.Reputation))]
		public static LocString SetUserHeader(this User user)
		{
			// The user's UI link is shown at size 32.
			return TextLoc.Size(32, user.UILinkContent());
		}

		/// <summary>
		/// This section is refreshed when the user's marked-up name, chat tag or
		/// reputation-and-name changes.
		/// </summary>
		[TooltipAffectedBy(typeof(User), nameof(User.MarkedUpName)), TooltipAffectedBy(typeof(User), nameof(User.MarkedUpChatTag)), TooltipAffectedBy(typeof(User), nameof(User.MarkedUpReputationAndName))]
		public static LocString RolesTip(this User user)
		{
			return Localizer.DoStr(UserStrings.FindMemberString(user, ChatTagsDirector.TagTooltipMembers));
		}

		public static LocString ChatTagDescription(this ChatTag tagDetails)
		{
			// An empty description falls back to a fixed "no description" text instead of showing
			// an empty tooltip.
			if (tagDetails.RoleDescriptionOnHover.Length > 0) return new LocString(tagDetails.RoleDescriptionOnHover);
			else return Localizer.DoStr("This tag has no description.");
		}
	}
}
