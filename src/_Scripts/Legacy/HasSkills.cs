/*
 * Applies the listed skill runes to this object's own ActorBrain once the game manager and object
 * pool are ready. A coroutine waits frame by frame for that readiness instead of giving up. Start
 * and OnEnable both try to start the coroutine, guarded by the coroutine handle and _loaded so
 * that only one load happens. OnDisable and OnDestroy remove each skill from the actor, clean up
 * its rune and reset _loaded so a later enable loads again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ActorBrain))]
public class HasSkills : MonoBehaviour
{
    public List<string> Skills = new List<string>();
    private List<SkillRune> _runes = new List<SkillRune>();
    private ActorBrain _actor;
    
    private Coroutine _loadingSkills;
    private bool _loaded;

    void Awake()
    {
        _actor = GetComponent<ActorBrain>();
    }

    void Start()
    {
        // OnEnable runs before Start on the first enable, so this guard keeps Start from launching
        // a second load.
        if (_loadingSkills == null && !_loaded)
        {
            _loadingSkills = StartCoroutine(LoadSkills(Skills));
        }
    }

    void OnEnable()
    {
        if (_loadingSkills == null && !_loaded)
        {
            _loadingSkills = StartCoroutine(LoadSkills(Skills));
        }
    }
    
    void OnDisable()
    {
    // Clearing the handle lets the next OnEnable start a new load; the running coroutine itself is
    // not stopped here.
    _loadingSkills = null;
        ClearSkills();
    }
    

    private IEnumerator LoadSkills(List<string> skills)
    {
        while (GameGod.I == null)
        {
            yield return null;
        }

        while (GameObjectPool.I == null)
        {
            yield return null;
        }

        while (!GameObjectPool.I.Initialized && !GameObjectPool.I.Extending)
        {
            yield return null;
        }


        _loaded = true;

        if (skills == null)
        {
            yield break;
        }

        // Skills is passed by reference, so this removes the first occurrence of that name from
        // the component's list for good.
        if (skills.Contains("CanPossessDestructibles"))
        {
            skills.Remove("CanPossessDestructibles");
        }

        for (int i = 0; i < skills.Count; i++)
        {
            var skillName = skills[i];
            

            // Unlike GivesSkillsToAllPlayers, runes are applied only to this actor, and each
            // returned rune is kept for cleanup.
            var skill = GameGod.I.SkillRunesManager.ApplyRuneToActor(_actor, skillName);
            if (skill != null)
            {
                _runes.Add(skill);
            }
        }
    }

    private void ClearSkills()
    {
        _loaded = false;
        for (int i = 0; i < _runes.Count; i++)
        {
            var skill = _runes[i];
            // The skill is removed from the actor by its definition name before the rune itself
            // cleans up.
            _actor.RemoveSkill(skill.SkillDefinition.Name);
            skill.CleanUp();
        }

        _runes.Clear();
    }


    void OnDestroy()
    {
        ClearSkills();
        _actor = null;
    }
}
