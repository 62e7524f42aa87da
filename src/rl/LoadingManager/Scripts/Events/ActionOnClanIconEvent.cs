/*
 * Clan icon event hookup that uses the base dispatch unchanged.
 */
using UnityEngine;

public class ActionOnClanIconEvent : ActionOnEvent<ClanIcon, ClanIconEventsArgs, ClanIconEvents>
{
}
