/*
 * Applies each named skill rune to every VikingPlayer and keeps the returned runes so they can be
 * cleaned up later. Loading is attempted in Start and OnEnable, but only once the game manager and
 * object pool exist and the pool is initialized or extending. If they are not ready yet, the
 * attempt is simply dropped. _loaded prevents applying the same skills twice, and OnDisable and
 * OnDestroy clean up every rune and reset the flag for the next enable.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ActorBrain))]
public class GivesSkillsToAllPlayers : MonoBehaviour
{
    public List<string> Skills = new List<string>();
    private List<SkillRune> _runes = new List<SkillRune>();

    private bool _loaded;

    void Awake()
    {
    }

    void Start()
    {
        LoadSkills(Skills);
    }

    void OnEnable()
    {
        LoadSkills(Skills);
    }

    void OnDisable()
    {
        ClearSkills();
    }

    private void LoadSkills(List<string> skills)
    {
        if (GameGod.I == null)
        {
            return;
        }

        if (GameObjectPool.I == null)
        {
            return;
        }

        // Any failed readiness check just returns, with no retry until Start or the next OnEnable
        // calls again.
        if (!GameObjectPool.I.Initialized && !GameObjectPool.I.Extending)
        {
            return;
        }

        if (_loaded)
        {
            return;
        }

        // Set before the null check, so even a null list counts as loaded until ClearSkills resets
        // it.
        _loaded = true;

        if (skills == null)
        {
            return;
        }

        // skills is the Skills field itself, so this permanently removes the first occurrence of
        // that name from the component's own list.
        if (skills.Contains("CanPossessDestructibles"))
        {
            skills.Remove("CanPossessDestructibles");
        }

        var players = GameplayPlayersManager.Instance.VikingPlayers;

        foreach (var vp in players)
        {
            for (int i = 0; i < skills.Count; i++)
            {
                var skillName = skills[i];

                // One rune is kept per successful application, so two players and three skills can
                // yield up to six runes, all cleaned up together in ClearSkills.
                var skill = GameGod.I.SkillRunesManager.ApplyRune(vp, skillName);
                if (skill != null)
                {
                    _runes.Add(skill);
                }
            }
        }
    }

    private void ClearSkills()
    {
        _loaded = false;
        for (int i = 0; i < _runes.Count; i++)
        {
            var skill = _runes[i];
            skill.CleanUp();
        }

        _runes.Clear();
    }

    void OnDestroy()
    {
        ClearSkills();
    }
}
