// The deathmatch arena (PlayerProfileSelector.deathMatchScene; the challenge loads it too): a level scene of one module,
// one screen wide, where the players possess free vikings and fight each other's.
using System.Collections;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.Events;

public static class ArenaScene
{
    public const string Name = "Arena";
    public const float Width = 20f;

    public static void Build()
    {
        LevelScene.Parts();
        var bounds = Object.FindObjectOfType<ProCamera2DNumericBoundaries>();
        bounds.UseLeftBoundary = bounds.UseRightBoundary = true;
        bounds.RightBoundary = Width;

        var module = Scenes.Make<Module>("Module_Arena");
        module.Length = Width;
        // the valkyries arrive at both ends; the free vikings stand between them
        for (int i = 0; i < 2; i++)
        {
            var spot = Scenes.Make<ValkyrieStartingSpot>("ValkyrieSpot" + i, module.transform);
            spot.transform.position = new Vector3(i == 0 ? 3f : Width - 3f, 0f, 5f);
            spot.ignoreCameraBoundries = true;
        }
        for (int i = 0; i < 8; i++)
        {
            var viking = Object.Instantiate(ClanManager.Instance.GetClanVikings()[0].Prefab, module.transform);
            viking.name = "Viking_Warrior";
            viking.transform.position = new Vector3(5f + 7f * (i % 2) + i / 2, 0f, 5f);
        }

        // a lone player gets the waves instead of a deathmatch
        var waves = Scenes.Make<Encounter>("Encounter_Waves", module.transform);
        waves.transform.position = new Vector3(Width / 2f, 0f, 5f);
        waves.Title = "encounter.draugrs";
        waves.GenerateEncounter = false;
        waves.ActivateOnTriggerEnter = false;
        waves.FinishingEncounterIsAModuleContidion = false;
        waves.WavesDatas = new List<EncounterWavesData> { GameData.Waves() };

        // entered as the players arrive
        var deathmatch = Scenes.Make<DeathmatchEncounter>("Encounter_Deathmatch", module.transform);
        deathmatch.transform.position = waves.transform.position;
        deathmatch.GenerateEncounter = false;
        deathmatch.FinishingEncounterIsAModuleContidion = false;
        deathmatch.WavesDatas = new List<EncounterWavesData>();
        deathmatch.Singleplayer = waves;
        deathmatch.Boundaries = deathmatch.gameObject.AddComponent<ProCamera2DTriggerBoundaries>();
        deathmatch.Boundaries.TriggerSize = new Vector2(Width, 100f);
        deathmatch.Boundaries.LeftBoundary = -Width / 2f;
        deathmatch.Boundaries.RightBoundary = Width / 2f;

        // the round ends on 3 kills, or when the encounter finishes (last man standing, or a lone player's waves)
        var kills = module.gameObject.AddComponent<DeathmatchCondition>();
        kills.KillCount = 3;
        var finished = module.gameObject.AddComponent<EncounterFinishedCondition>();
        finished.Encounter = deathmatch;
        var roundOver = module.gameObject.AddComponent<OrModuleCondition>();
        roundOver.Conditions.Add(kills);
        roundOver.Conditions.Add(finished);
        module.SwitchToNextConditions.Add(roundOver);

        LevelScene.StartingLevel(module).IsDeathmatch = true;
    }
}

/// <summary>The deathmatch end screen's animation: once the screen has shown, its event calls AssignPointToWinner (a
/// UnityEvent in the scene file).</summary>
public class ShownAnimationEvent : MonoBehaviour
{
    public float At = 0.5f;
    public UnityEvent Event = new UnityEvent();

    IEnumerator Start()
    {
        yield return new WaitForSeconds(At);
        Event.Invoke();
    }
}
