/*
 * Projectile lifecycle events from shooting to destruction, along with their hub argument and an
 * equality comparer for the enum.
 */
using System.Collections.Generic;

public enum ProjectileEvents
{
    Shooted,
    ShootStarted,
    ShootEnded,
    CollideWithGround,
    CollideWithBlockingObstacle,
    HitboxHit,
    HitboxParried,
    DestroyRequested,
    AutoDestructedUponLifetime,
    Destroyed
}

public class ProjectileEventsArgs : IEventHubArgument<ProjectileEvents>
{
    public ProjectileEventsArgs(ProjectileEvents e)
    {
        Event = e;
    }

    /// <summary>
    /// OtherActor names the actor involved; the one-argument constructor leaves it null.
    /// </summary>
    public ProjectileEventsArgs(ProjectileEvents e, IActorBrain otherActor)
    {
        Event = e;
        OtherActor = otherActor;
    }

    public ProjectileEvents Event { get; protected set; }

    public IActorBrain OtherActor { get; protected set; }
}

public struct ProjectileEventsEventsComparer : IEqualityComparer<ProjectileEvents>
{
    public bool Equals(ProjectileEvents x, ProjectileEvents y)
    {
        return x == y;
    }

    public int GetHashCode(ProjectileEvents obj)
    {
        // The hash is the enum value. For example, HitboxHit hashes to 5 and Destroyed to 9.
        return (int)obj;
    }
}
