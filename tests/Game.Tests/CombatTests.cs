/*
 * Builds a small scene through Host and drives combat by calling DoDamage, Act and Host.Step or
 * Host.Run directly, then asserts on hp, status, stamina and events. The scene holds a GameGod
 * with balancing data loaded from JSON, a disabled Level, and actors made of lifeBrain, ActorBrain
 * and SkeletonAnimation. MakeGod and MakeActor are internal static, so other test classes in the
 * assembly can reuse them. Each test calls Host.Reset first and creates its objects inside
 * Host.Build. Hit turns the attacker's GetAtk into a combo DmgInfo, so damage follows the
 * attacker's atk field. The Host collection keeps these tests from running in parallel with the
 * other classes in that collection.
 */
using Spine.Unity;
using UnityEngine;
using Xunit;

// Combat core: damage after defence through lifeBrain, stun/trip/push, stamina, death and Died/ActorEvents, kill credit, kill order, clean-up.
[Collection("Host")]
public class CombatTests
{
    /// <summary>
    /// One stat block, used for both the _enemies and _vikings entries, so both sides load
    /// identical values.
    /// </summary>
    const string Unit = "{\"_hp\":1,\"_atk\":1,\"_def\":1,\"_spirit\":1,\"_points\":1}";
    /// <summary>
    /// The trip check in the first test runs Host.Run(1.2f), which is longer than this 1.0 s trip
    /// duration.
    /// </summary>
    const string Balancing = "{\"_enemies\":" + Unit + ",\"_vikings\":" + Unit + ",\"_tripDuration\":1.0,\"_shortStunDuration\":0.5}";

    /// <summary>
    /// FromJsonOverwrite fills only the fields named in the JSON and leaves the rest of the fresh
    /// BalancingData at its defaults. No alternative balancing data is offered.
    /// </summary>
    internal static GameGod MakeGod()
    {
        var god = new GameObject("GameGod").AddComponent<GameGod>();
        god.BalancingData = ScriptableObject.CreateInstance<BalancingData>();
        JsonUtility.FromJsonOverwrite(Balancing, god.BalancingData);
        god.availableBalancingDatas = new BalancingData[0];
        // With this limit, the first test expects a corpse passed to EnqueueForCleanUp to be
        // destroyed after two 0.02 s steps.
        god.CleanUpQueue.Limit = 0;
        god.gameObject.AddComponent<Ground>();
        var level = new GameObject("Level");
        // The GameObject is deactivated before Level is added, so Level's Awake and OnEnable do
        // not run during the test.
        level.SetActive(false);
        god.Level = level.AddComponent<Level>();
        return god;
    }

    /// <summary>
    /// Every actor starts as an enemy Creep at (x, 0, 1) with 2 stamina. Callers switch ActorType
    /// and CreatureType to make a viking.
    /// </summary>
    internal static ActorBrain MakeActor(string name, int hp, int def, int atk, float x)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, 0, 1);
        var life = go.AddComponent<lifeBrain>();
        life.WoundAnimation = "";
        var actor = go.AddComponent<ActorBrain>();
        actor.ActorType = ActorType.Enemy;
        actor.Stats.CreatureType = CreatureType.Creep;
        actor.hp = hp;
        actor.def = def;
        actor.atk = atk;
        // The first test traces this value: a stamina-using combo step takes it from 2 to 1, and
        // after 1.2 s it is back at 2.
        actor.stamina = 2;
        actor.SpineSkeletonAnimation = go.AddComponent<SkeletonAnimation>();
        return actor;
    }

    static DmgInfo Hit(ActorBrain attacker, ActorBrain target)
    {
        bool crit;
        // The crit flag is dropped. The damage is whatever GetAtk returns for this target, and the
        // hit is marked as coming from a combo.
        return new DmgInfo { dmg = attacker.GetAtk(out crit, target, false), damageSource = attacker, FromCombo = true };
    }

    // A combo hit lands through defence, trips; stamina is spent and regained; a second hit kills once, credits the killer, moves the kill order and the corpse is cleaned up.
    [Fact]
    public void AttackDamagesKillsCreditsAndCleansUp()
    {
        Host.Reset();
        GameGlobals.Global.ograniczenieLewe = -50;
        GameGlobals.Global.ograniczeniePrawe = 50;
        ActorBrain viking = null, enemy = null, other = null;
        Host.Build(() =>
        {
            MakeGod();
            viking = MakeActor("Viking", 100, 0, 60, 0);
            viking.ActorType = ActorType.Viking;
            viking.Stats.CreatureType = CreatureType.Viking;
            // Step 0 spends stamina and trips the target. Step 1 is a plain light attack, which
            // the later Act returns with Index 1.
            viking.ComboManager.Steps.Add(new ComboStep { Button = ActionButton.Light, UsesStamina = true, Trips = true });
            viking.ComboManager.Steps.Add(new ComboStep { Button = ActionButton.Light });
            // With def 100, the viking's 60 atk is reduced before it reaches hp.
            enemy = MakeActor("Enemy", 100, 100, 10, 1);
            enemy.points = 30;
            enemy.GetComponent<lifeBrain>().CanDropPoints = false;
            other = MakeActor("Other", 100, 0, 10, 2);
            other.points = 10;
        });
        Host.Step(0.02f);
        var killOrder = new KillOrder();
        // Enemy is listed first, so it is the current target until it dies.
        killOrder.Init(() => new[] { enemy, other });
        killOrder.TriggerUpdate();
        Assert.Same(enemy, killOrder.Current);

        int died = 0, deathEvents = 0;
        enemy.Died.Add((a, h) => died++);
        enemy.EventHub.Add((a, args) => { if (args.Event == ActorEvents.EnemyDeath) deathEvents++; });

        Assert.NotNull(viking.Act(ActionButton.Light, false));
        Assert.Equal(1f, viking.StaminaManager.CurrentStamina, 2);
        Assert.Equal(HitResult.Damaged, enemy.DoDamage(Hit(viking, enemy)));
        // The expected loss is computed with the same defence formula, so the assertion checks
        // that DoDamage applies it exactly once.
        int expected = lifeBrain.GetDefModifiedDamage(60, 100, GameGod.I.MaxDef);
        Assert.Equal(100 - expected, enemy.LifeBrain.hp);
        Assert.True(enemy.IsTripped);
        Assert.Same(viking, enemy.Threat);

        // After 1.2 s the 1.0 s trip has ended and the spent stamina point has come back.
        Host.Run(1.2f);
        Assert.False(enemy.IsTripped);
        Assert.Equal(2f, viking.StaminaManager.CurrentStamina, 2);
        // After the pause, Act starts the combo again at step 0. A second Act 0.32 s later
        // advances to step 1.
        Assert.Equal(0, viking.Act(ActionButton.Light, true).Index);
        Host.Run(0.32f);
        Assert.Equal(1, viking.Act(ActionButton.Light, true).Index);

        // A 1000 atk hit kills through any defence left. The next hit on the corpse reports
        // AlreadyDead and must not raise Died or EnemyDeath again.
        viking.atk = 1000;
        Assert.Equal(HitResult.Killed, enemy.DoDamage(Hit(viking, enemy)));
        Assert.Equal(HitResult.AlreadyDead, enemy.DoDamage(Hit(viking, enemy)));
        Assert.Equal(1, died);
        Assert.Equal(1, deathEvents);
        Assert.Equal(1, viking.enemiesKilledByThisChar);
        Assert.True(enemy.DamageTableActors.EverHitMe(viking));
        // Once its first entry dies, the kill order moves on to the next living actor.
        Assert.Same(other, killOrder.Current);

        GameGod.I.EnqueueForCleanUp(enemy);
        Host.Step(0.02f);
        Host.Step(0.02f);
        // Unity's overloaded == reports a destroyed object as null, so this proves that clean-up
        // destroyed the enemy.
        Assert.True(enemy == null);
    }

    // Rules: with viking friendly fire off, two players' vikings and valkyries are friends, and so is a viking waiting for
    // rescue; monsters (Creep) are their foes and friends of each other; with friendly fire on, two players' vikings fight.
    [Fact]
    public void FactionsMakeFriendsAndFoes()
    {
        Host.Reset();
        GameGod god = null;
        ActorBrain viking1 = null, viking2 = null, valkyrie2 = null, waiting = null, draugr = null, draugr2 = null;
        Host.Build(() =>
        {
            god = MakeGod();
            // Local helper that gives each actor a creature type and owning player. A null player
            // stands for a viking with no player, such as one waiting for rescue.
            ActorBrain Side(string name, CreatureType type, VikingPlayer player)
            {
                var actor = MakeActor(name, 100, 0, 10, 0);
                (actor.Stats.CreatureType, actor.Player) = (type, player);
                return actor;
            }
            var p1 = new GameObject("P1").AddComponent<VikingPlayer>();
            var p2 = new GameObject("P2").AddComponent<VikingPlayer>();
            (viking1, viking2, valkyrie2) = (Side("Viking1", CreatureType.Viking, p1), Side("Viking2", CreatureType.Viking, p2), Side("Valkyrie2", CreatureType.Player, p2));
            (waiting, draugr, draugr2) = (Side("Waiting", CreatureType.Viking, null), Side("Draugr", CreatureType.Creep, null), Side("Draugr2", CreatureType.Creep, null));
        });
        // The default comes from the balancing data loaded by MakeGod, and the test checks it
        // before relying on it.
        Assert.False(god.IsFriendlyFireOn());
        Assert.True(viking1.IsFriendlyTowards(viking2) && viking1.IsFriendlyTowards(valkyrie2) && viking1.IsFriendlyTowards(waiting));
        Assert.True(waiting.IsFriendlyTowards(viking1) && draugr.IsFriendlyTowards(draugr2));
        Assert.False(viking1.IsFriendlyTowards(draugr) || waiting.IsFriendlyTowards(draugr) || draugr.IsFriendlyTowards(viking1));
        // Forcing friendly fire on turns two vikings owned by different players into foes.
        god.OverwriteFriendlyFire = true;
        Assert.False(viking1.IsFriendlyTowards(viking2));
    }

    // Rules: defence lowers damage, an immune damage type does nothing, defence mode blocks, a parry stuns the attacker.
    [Fact]
    public void DefenceImmunitiesBlockAndParry()
    {
        Host.Reset();
        ActorBrain attacker = null, soft = null, hard = null;
        Host.Build(() =>
        {
            MakeGod();
            attacker = MakeActor("Attacker", 100, 0, 50, 0);
            soft = MakeActor("Soft", 1000, 0, 10, 1);
            // Def 150 against 50 atk, compared with Soft's def 0, is the difference the first
            // assertion measures.
            hard = MakeActor("Hard", 1000, 150, 10, 2);
        });
        Host.Step(0.02f);

        soft.DoDamage(Hit(attacker, soft));
        hard.DoDamage(Hit(attacker, hard));
        Assert.True(1000 - hard.LifeBrain.hp < 1000 - soft.LifeBrain.hp);

        hard.DamageImmunities.Add(DamageType.Slash);
        var slash = Hit(attacker, hard);
        slash.damageType = DamageType.Slash;
        int before = hard.LifeBrain.hp;
        Assert.Equal(HitResult.Immortal, hard.DoDamage(slash));
        Assert.Equal(before, hard.LifeBrain.hp);

        // The first hit after entering defence mode is parried and stuns the attacker.
        // ResetParrying makes the next hit a block, which still costs some hp.
        soft.StartDefenceMode(null);
        Assert.Equal(HitResult.Parried, soft.DoDamage(Hit(attacker, soft)));
        Assert.True(attacker.IsStunned);
        soft.ResetParrying();
        before = soft.LifeBrain.hp;
        Assert.Equal(HitResult.Blocked, soft.DoDamage(Hit(attacker, soft)));
        Assert.True(soft.LifeBrain.hp < before);
    }

    // Rule: one last hit after another's many is a kill steal; the top damage dealer is known.
    [Fact]
    public void DamageTableFindsKillSteal()
    {
        Host.Reset();
        var a = new GameObject("A").AddComponent<ActorBrain>();
        var b = new GameObject("B").AddComponent<ActorBrain>();
        // A deals 80 over two hits and B deals 5 with the last hit. So B's kill counts as a steal,
        // A's does not, and A is the top dealer.
        var table = new DamageTableActor();
        table.AddDmg(a, 40);
        table.AddDmg(a, 40);
        table.AddDmg(b, 5);
        Assert.True(table.IsKillSteal(b));
        Assert.False(table.IsKillSteal(a));
        Assert.Same(a, table.GetTop());
    }
}
