/*
 * A clan asset holding its name, icon, vikings and skill names, with a lookup that picks a viking
 * by kind and sex.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ClansTools
{
    /// <summary>A clan: its vikings and the skill runes its vikings are born with.</summary>
    [CreateAssetMenu]
    public class ClanDefinitonsData : ScriptableObject
    {
        public string ClanName;
        public Sprite Icon;
        public List<VikingDefinition> Vikings = new List<VikingDefinition>();
        public List<string> Skills = new List<string>();

        /// <summary>
        /// An exact kind-and-sex match wins; otherwise the first viking of that kind is returned,
        /// or null if none has it, e.g. asking for a female of an all-male kind yields its first
        /// male.
        /// </summary>
        public VikingDefinition Find(VikingTypes type, VikingSex sex)
        {
            VikingDefinition sameType = null;
            for (int i = 0; i < Vikings.Count; i++)
            {
                if (Vikings[i].Type != type)
                {
                    continue;
                }
                if (Vikings[i].Sex == sex)
                {
                    return Vikings[i];
                }
                sameType = sameType ?? Vikings[i];
            }
            return sameType;
        }
    }
}
