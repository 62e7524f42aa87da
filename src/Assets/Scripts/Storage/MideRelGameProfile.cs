using System;
using MCStorage;

namespace MideRel
{
    /// <summary>Save-slot descriptions for the slot screen.</summary>
    public static class GameProfile
    {
        /// <summary>Calls back with (description, usable): (null, false) for an empty slot, (text, false) for a damaged
        /// one or a finished/deathmatch one, (text, true) for a slot that can be played on.</summary>
        public static void GetSlotDescription(string slotName, Action<string, bool> onDescription)
        {
            bool damaged;
            var profile = ProfileBase.TryLoad<MCStorage.GameProfile>(slotName, out damaged);
            if (profile == null)
            {
                onDescription(damaged ? slotName : null, false);
                return;
            }
            bool usable = !profile.isFinished && (profile.deathMatchProfile == null || !profile.deathMatchProfile.isDeathMatch);
            onDescription(profile.GetSlotDescription(), usable);
        }
    }
}
