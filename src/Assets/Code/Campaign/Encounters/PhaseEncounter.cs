/*
 * Encounter variant with progress always full, and with berserk mode and dwarf visits off.
 */
using System;
using UnityEngine;

public class PhaseEncounter : Encounter {
    public override float GetProgress ()
    {
        return 1.0f;
    }

    public override bool CanEnterBerserkMode ()
    {
        return false;
    }

    protected override Boolean CanMeetDwarf()
    {
        return false;
    }
}
