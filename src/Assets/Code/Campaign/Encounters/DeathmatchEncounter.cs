/*
 * Runs a player-versus-player fight when more than one viking is alive, and otherwise hands
 * control to a linked single-player encounter. The fight ends only through the LastManStanding
 * success condition added in Awake, because finishing the waves does nothing here. For the
 * duration of the fight, friendly fire is forced on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class DeathmatchEncounter : Encounter
{
    /// <summary>
    /// Encounter run instead when one viking or none is alive at start; its Finished event is
    /// forwarded as this encounter's own.
    /// </summary>
    public Encounter Singleplayer;
    LastManStanding _lastManCondiion;

    protected override void Awake()
    {
        base.Awake();

        // LastManStanding is added in Awake, before Start, so it is already in SuccessConditions
        // when OnEncounterStarted subscribes to the list.
        _lastManCondiion = gameObject.AddComponent<LastManStanding>();
        SuccessConditions.Add(_lastManCondiion);

    }

    public override Boolean CanEnterBerserkMode()
    {
        return false;
    }

    /// <summary>
    /// Left empty, so the waves running out never reaches OnSuccess; the fight ends through
    /// LastManStanding.
    /// </summary>
    protected override void OnAllWavesFinished()
    {
    }

    protected override void OnEncounterFinished()
    {
        base.OnEncounterFinished();
        // Clears the friendly-fire override set when a multi-viking fight started.
        GameGod.I.OverwriteFriendlyFire = false;
    }

    /// <summary>
    /// Passes the single-player encounter's finish on as this encounter's finish; it is attached
    /// with AddOneTime, so it runs once.
    /// </summary>
    void OnSingleplayerEncounterFinished(Encounter e)
    {
        Finished.Invoke(this);
        _isFinished = true;
    }

    protected override void OnEncounterStarted()
    {
        // Marked started in both branches, so OnEnteredEncounter will not start either path a
        // second time.
        _isStarted = true;

        int livingVikings = 0;

        List<VikingPlayer> vikingPlayers = GameplayPlayersManager.Instance.VikingPlayers;
        foreach (var viking in vikingPlayers)
        {
            if (viking.Valkyrie.IsAlive())
            {
                livingVikings++;
            }
        }
        // Example: with three vikings of which one has a living Valkyrie, livingVikings is 1 and
        // the single-player encounter runs instead.
        if (livingVikings > 1)
        {
            GameGod.I.OverwriteFriendlyFire = true;
            base.OnEncounterStarted();
        }
        else
        {
            Singleplayer.OnEnteredEncounter();
            Singleplayer.Finished.AddOneTime(OnSingleplayerEncounterFinished);
        }
    }
}
