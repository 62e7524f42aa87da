/*
 * Builds effect scenes by hand: a GameObjectPool holding prefabs made with Host.Prefab, a disabled
 * GameGod with minimal balancing data, and actors with a lifeBrain, an ActorBrain and a HitBox
 * child on the HitBox layer. Effects are started by pool name through GameGod.EffectTriggered or
 * EffectTriggeredAtPosition, or applied to an actor directly. Host.Run then advances time so that
 * durations, ticks and return to the pool can be checked. Rune, card, profile and player managers
 * are attached or built only in the tests that need them. Private fields of managers are filled by
 * reflection. The constructor and Dispose clear the shared singletons, so every test starts
 * without objects left by another.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Effects framework, skill and area effects, skill runes and cards, pickups and loot.
[Collection("Host")]
public class EffectsTests : System.IDisposable
{
    // Singletons left by a test (this one or another class's) go away with their objects before and after each test.
    public EffectsTests() { Dispose(); }

    /// <summary>
    /// xUnit calls this after each test because the class is IDisposable. DestroyImmediate removes
    /// the objects at once instead of at the end of a frame. Each singleton is checked first, so a
    /// missing one is simply skipped.
    /// </summary>
    public void Dispose()
    {
        if (GameGod.I != null) Object.DestroyImmediate(GameGod.I.gameObject);
        if (cameraScript.I != null) Object.DestroyImmediate(cameraScript.I.gameObject);
        if (GameObjectPool.I != null) Object.DestroyImmediate(GameObjectPool.I.gameObject);
        if (GameProfileManager.Instance != null) Object.DestroyImmediate(GameProfileManager.Instance.gameObject);
        if (GameplayPlayersManager.Instance != null) Object.DestroyImmediate(GameplayPlayersManager.Instance.gameObject);
        if (GameStateWatchman.Instance != null) Object.DestroyImmediate(GameStateWatchman.Instance.gameObject);
    }

    /// <summary>
    /// SetParent with false keeps the child's local position instead of its world position, so
    /// children sit at their parent's origin.
    /// </summary>
    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    const string Unit = "{\"_hp\":1,\"_atk\":1,\"_def\":1,\"_spirit\":1,\"_points\":1}";

    // The level's services the effects go through: GameGod (awake only) and the pool holding the effect prefabs.
    static GameGod MakeServices(params GameObject[] prefabs)
    {
        // Each prefab gets one pooled instance under its own name. EffectDefinition.EffectPoolName
        // uses that name to find it.
        var pool = Make<GameObjectPool>("Pool");
        foreach (var p in prefabs) pool.Entries.Add(new GameObjectPool.ObjectPoolEntry { Name = p.name, Prefab = p, Count = 1 });
        var god = Make<GameGod>("GameGod");
        god.BalancingData = ScriptableObject.CreateInstance<BalancingData>();
        JsonUtility.FromJsonOverwrite("{\"_enemies\":" + Unit + ",\"_vikings\":" + Unit + "}", god.BalancingData);
        god.availableBalancingDatas = new BalancingData[0];
        god.enabled = false;
        return god;
    }

    /// <summary>
    /// Wraps one EffectDefinition in a rune asset. Chance defaults to 1, so the rune fires on every
    /// trigger unless a test passes otherwise.
    /// </summary>
    static SkillRuneDefinition Rune(string name, EffectTriggerType trigger, string pool, float value, float chance = 1f)
    {
        var rune = ScriptableObject.CreateInstance<SkillRuneDefinition>();
        rune.Name = name;
        rune.Effect = new EffectDefinition { EffectPoolName = pool, EffectTriggerType = trigger, Value = value, Chance = chance };
        return rune;
    }

    /// <summary>
    /// ActorType follows CreatureType: Creep becomes Enemy and every other type becomes Viking.
    /// Every actor starts with 100 hp.
    /// </summary>
    static ActorBrain MakeActor(string name, CreatureType type = CreatureType.Viking, float x = 0f)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, 0, 0);
        go.AddComponent<lifeBrain>().WoundAnimation = null;
        var actor = go.AddComponent<ActorBrain>();
        actor.Stats.CreatureType = type;
        actor.ActorType = type == CreatureType.Creep ? ActorType.Enemy : ActorType.Viking;
        actor.hp = 100;
        // A child collider on the HitBox layer, whose HitBox component points back to the actor,
        // gives effects and AoE checks something to find the actor by.
        var box = Make<BoxCollider>("HitBox", go.transform);
        box.gameObject.layer = (int)CollisionLayer.HitBox;
        box.gameObject.AddComponent<HitBox>().Actor = actor;
        return actor;
    }

    // A timed buff played through GameGod raises the actor's attack until it expires, then goes back to the pool.
    [Fact]
    public void TimedBuffRaisesStatUntilItExpires()
    {
        Host.Reset();
        var prefab = Host.Prefab("AtkBuff", typeof(TimedStatBonusEffect));
        var buff = prefab.GetComponent<TimedStatBonusEffect>();
        buff.Stat = Stat.Attack;
        // A 1 s duration means the bonus must be gone after the 1.5 s run below.
        buff.Duration = 1f;
        buff.EffectTargeting = EffectTargeting.Actor;
        ActorBrain viking = null;
        Host.Build(() => { MakeServices(prefab); viking = MakeActor("Viking"); });
        Host.Step(0.02f);

        // EffectTriggered returns the pooled instance it started. The definition's Value of 5
        // becomes the size of the attack bonus.
        var played = GameGod.I.EffectTriggered(viking, null, new EffectDefinition { EffectPoolName = "AtkBuff", Value = 5 });
        Assert.Equal(5f, viking.GetAdditiveBonus(Stat.Attack));
        Host.Run(1.5f);
        Assert.Equal(0f, viking.GetAdditiveBonus(Stat.Attack));
        // Going back to the pool shows up here as the instance being deactivated.
        Assert.False(played.gameObject.activeSelf);
    }

    // An AoE damage effect played at a spot hurts the hostile actors in its radius, not friends nor those further off.
    [Fact]
    public void AoEDamageHurtsHostilesInRadius()
    {
        Host.Reset();
        var prefab = Host.Prefab("Blast", typeof(AOEDmgEffect));
        var blast = prefab.GetComponent<AOEDmgEffect>();
        // The blast centres at the origin: Goblin (x 1) is inside but a friend of the Shaman,
        // Viking (x 2) is inside, and FarViking (x 10) is outside.
        blast.Radius = 3f;
        // Defence is ignored, so the viking takes the full Value of 30 and drops from 100 to 70
        // hp.
        blast.DamageDecreasedByDef = false;
        // Both are set empty, so the blast does only its own damage.
        blast.Projectors = new System.Collections.Generic.List<AOEProjector>();
        blast.AdditionalEffects = new AdditionalEffects();
        ActorBrain shaman = null, goblin = null, viking = null, farViking = null;
        Host.Build(() =>
        {
            MakeServices(prefab);
            shaman = MakeActor("Shaman", CreatureType.Creep);
            goblin = MakeActor("Goblin", CreatureType.Creep, 1f);
            viking = MakeActor("Viking", CreatureType.Viking, 2f);
            farViking = MakeActor("FarViking", CreatureType.Viking, 10f);
        });
        Host.Step(0.02f);

        GameGod.I.EffectTriggeredAtPosition(shaman, null, new EffectDefinition { EffectPoolName = "Blast", Value = 30 }, Vector3.zero);
        Assert.Equal(70, viking.LifeBrain.hp);
        Assert.Equal(100, goblin.LifeBrain.hp);
        Assert.Equal(100, farViking.LifeBrain.hp);
    }

    // An actor's HasSkills loads a rune; the rune fires on the actor's hit and its heal effect heals the actor.
    [Fact]
    public void RuneFromHasSkillsHealsOnHit()
    {
        Host.Reset();
        var prefab = Host.Prefab("Heal", typeof(HealEffect));
        prefab.GetComponent<HealEffect>().EffectTargeting = EffectTargeting.Actor;
        var runes = ScriptableObject.CreateInstance<SkillRuneData>();
        runes.Add(Rune("LifeSteal", EffectTriggerType.VikingHit, "Heal", 10));
        ActorBrain viking = null, goblin = null;
        Host.Build(() =>
        {
            // MakeServices returns the GameGod, which gets a new SkillRunesManager. The manager is
            // also kept here so it can be given the rune collection.
            var runesManager = MakeServices(prefab).SkillRunesManager = Make<SkillRunesManager>("Runes");
            runesManager.SkillRunesCollection = runes;
            viking = MakeActor("Viking");
            // The rune is listed only by name. HasSkills resolves it through the manager's
            // collection.
            viking.gameObject.AddComponent<HasSkills>().Skills.Add("LifeSteal");
            goblin = MakeActor("Goblin", CreatureType.Creep, 2f);
        });
        Host.Step(0.02f);

        viking.LifeBrain.hp = 50;
        // The hit event is raised directly, as if the viking had struck the goblin. The 10-point
        // heal takes hp from 50 to 60.
        viking.OnHit.Invoke(viking, goblin);
        Assert.True(viking.HasSkillAlready("LifeSteal"));
        Assert.Equal(60, viking.LifeBrain.hp);
    }

    static StatBonusEffect Bonus(ActorBrain source, EffectMergeStrategies merge)
    {
        // A 1 s bonus of 5 attack, as the expiry times in the test below show. The same strategy
        // is set for same-source and different-source merges.
        var bonus = new StatBonusEffect(1f, Stat.Attack, 5, 1) { MergeStrategy = merge, MergeStrategyDifferentSources = merge };
        bonus.SetSource(source);
        return bonus;
    }

    // Rules: a second bonus of the same stat and source merges by its strategy; each is removed when its time is up.
    [Fact]
    public void SameBonusMergesByStrategyAndExpires()
    {
        Host.Reset();
        var merges = new[] { EffectMergeStrategies.KeepBoth, EffectMergeStrategies.AddTime, EffectMergeStrategies.CancelOut, EffectMergeStrategies.Overwrite };
        ActorBrain[] actors = null;
        Host.Build(() => { MakeServices(); actors = merges.Select(m => MakeActor(m.ToString())).ToArray(); });
        Host.Step(0.02f);
        // Reads the four actors' attack bonuses in the same order as the merge strategies above.
        System.Func<float[]> attack = () => actors.Select(a => a.GetAdditiveBonus(Stat.Attack)).ToArray();

        for (int i = 0; i < 4; i++) actors[i].ApplyEffect(Bonus(actors[i], merges[i]));
        Host.Run(0.5f);
        for (int i = 0; i < 4; i++) actors[i].ApplyEffect(Bonus(actors[i], merges[i]));
        // A second bonus is applied at 0.5 s. KeepBoth stacks to 10, AddTime and Overwrite hold
        // one 5, and CancelOut removes both.
        Assert.Equal(new[] { 10f, 5f, 0f, 5f }, attack());
        Host.Run(0.7f);
        // At 1.2 s, KeepBoth's first bonus has ended at 1.0 s. AddTime now runs until 2.0 s and
        // Overwrite's replacement until 1.5 s.
        Assert.Equal(new[] { 5f, 5f, 0f, 5f }, attack());
        Host.Run(0.5f);
        // At 1.7 s only AddTime's extended bonus is left. It is gone by 2.2 s.
        Assert.Equal(new[] { 0f, 5f, 0f, 0f }, attack());
        Host.Run(0.5f);
        Assert.Equal(new[] { 0f, 0f, 0f, 0f }, attack());
    }

    // A poison lasting 2.5 s, pooled as "Poison".
    static GameObject PoisonPrefab()
    {
        // Pooled under "Poison", the name the bite definitions below refer to.
        var poison = Host.Prefab("Poison", typeof(DamageOverTimeEffect));
        var dot = poison.GetComponent<DamageOverTimeEffect>();
        dot.Duration = 2.5f;
        dot.EffectType = EffectType.Poison;
        return poison;
    }

    // Rules: poison ticks its damage each second until it ends; an actor immune to poison, or to its damage type, takes none.
    [Fact]
    public void DamageOverTimeTicksUnlessImmune()
    {
        Host.Reset();
        var poison = PoisonPrefab();
        // Slash is the damage type that the resist prefab makes the resistant actor immune to.
        poison.GetComponent<DamageOverTimeEffect>().DamageType = DamageType.Slash;
        var immunity = Host.Prefab("PoisonImmunity", typeof(EffectTypeImmunityEffect));
        immunity.GetComponent<EffectTypeImmunityEffect>().Immunities = new System.Collections.Generic.List<EffectType> { EffectType.Poison };
        var resist = Host.Prefab("PoisonResist", typeof(DamageTypeImmunityEffect));
        resist.GetComponent<DamageTypeImmunityEffect>().Immunities = new System.Collections.Generic.List<DamageType> { DamageType.Slash };
        ActorBrain shaman = null, viking = null, immune = null, resistant = null;
        Host.Build(() =>
        {
            MakeServices(poison, immunity, resist);
            shaman = MakeActor("Shaman", CreatureType.Creep);
            viking = MakeActor("Viking", CreatureType.Viking, 1f);
            immune = MakeActor("Immune", CreatureType.Viking, 2f);
            resistant = MakeActor("Resistant", CreatureType.Viking, 3f);
        });
        Host.Step(0.02f);
        // Each immunity is played on its own actor with no target before the poison arrives.
        GameGod.I.EffectTriggered(immune, null, new EffectDefinition { EffectPoolName = "PoisonImmunity" });
        GameGod.I.EffectTriggered(resistant, null, new EffectDefinition { EffectPoolName = "PoisonResist" });

        var bite = new EffectDefinition { EffectPoolName = "Poison", Value = 10 };
        // The same 10-damage bite from the Shaman is sent to all three targets.
        foreach (var target in new[] { viking, immune, resistant }) GameGod.I.EffectTriggered(shaman, target, bite);
        // At 1.1 s one tick has landed on the viking, taking it from 100 to 90.
        Host.Run(1.1f);
        Assert.Equal(90, viking.LifeBrain.hp);
        // By 3.1 s the 2.5 s poison has ended after its second tick, so hp stays at 80 rather than
        // 70.
        Host.Run(2f);
        Assert.Equal(80, viking.LifeBrain.hp);
        Assert.Equal(100, immune.LifeBrain.hp);
        Assert.Equal(100, resistant.LifeBrain.hp);
    }

    // Rules: a poison or an icon effect bitten again by the same source keeps running for the time added, then goes back to the pool.
    [Fact]
    public void AddedTimeKeepsPoisonAndIconEffectsRunning()
    {
        Host.Reset();
        var poison = PoisonPrefab();
        poison.GetComponent<DamageOverTimeEffect>().MergeSameSource = EffectMergeStrategies.AddTime;
        var mark = Host.Prefab("Mark", typeof(EffectBehaviourWithIcon));
        var icon = mark.GetComponent<EffectBehaviourWithIcon>();
        // A 2 s mark, aimed at the target, that stacks time when the same source applies it again.
        icon.Duration = 2f;
        icon.EffectTargeting = EffectTargeting.Target;
        icon.MergeSameSource = EffectMergeStrategies.AddTime;
        ActorBrain shaman = null, viking = null;
        Host.Build(() => { MakeServices(poison, mark); shaman = MakeActor("Shaman", CreatureType.Creep); viking = MakeActor("Viking", CreatureType.Viking, 1f); });
        Host.Step(0.02f);
        var bite = new EffectDefinition { EffectPoolName = "Poison", Value = 10 };
        var marking = new EffectDefinition { EffectPoolName = "Mark" };
        // The first instances are kept, to show that re-triggering extends them rather than
        // starting new ones.
        var running = new[] { GameGod.I.EffectTriggered(shaman, viking, bite), GameGod.I.EffectTriggered(shaman, viking, marking) };
        Host.Run(1f);
        GameGod.I.EffectTriggered(shaman, viking, bite);
        GameGod.I.EffectTriggered(shaman, viking, marking);
        // At 3.5 s both the 2.5 s poison and the 2 s mark would have ended without the added time,
        // yet both are still active.
        Host.Run(2.5f);
        Assert.True(running.All(e => e.gameObject.activeSelf));
        Host.Run(2.5f);
        // At 6 s five ticks of 10 have landed, taking hp from 100 to 50, and both effects are back
        // in the pool.
        Assert.Equal(50, viking.LifeBrain.hp);
        Assert.True(running.All(e => !e.gameObject.activeSelf));
    }

    // Rules: a rune with chance 0 never fires, one with chance 1 fires on every hit.
    [Fact]
    public void RuneChanceZeroNeverOneAlways()
    {
        Host.Reset();
        var prefab = Host.Prefab("Heal", typeof(HealEffect));
        ActorBrain viking = null, goblin = null;
        Host.Build(() => { MakeServices(prefab); viking = MakeActor("Viking"); goblin = MakeActor("Goblin", CreatureType.Creep, 1f); });
        Host.Step(0.02f);
        // Runes are built from definitions and watch the viking directly, with no rune manager
        // involved.
        var never = new SkillRune(Rune("Never", EffectTriggerType.VikingHit, "Heal", 1, 0f));
        var always = new SkillRune(Rune("Always", EffectTriggerType.VikingHit, "Heal", 1, 1f));
        int neverFired = 0, alwaysFired = 0;
        never.Triggered.Add((r, a) => neverFired++);
        always.Triggered.Add((r, a) => alwaysFired++);
        never.Watch(viking);
        always.Watch(viking);

        // Twenty hits give an exact count: 0 firings at chance 0 and 20 at chance 1.
        for (int i = 0; i < 20; i++) viking.OnHit.Invoke(viking, goblin);
        Assert.Equal(0, neverFired);
        Assert.Equal(20, alwaysFired);
    }

    static void Inspector(object target, string field, object value)
    {
        // Sets an instance field, public or not, by name. A mistyped name makes GetField return
        // null, and the SetValue call then throws a NullReferenceException.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
    }

    /// <summary>
    /// Fills each slot CardUI uses: the image, a main and a side title with their chance texts, a
    /// description and an Animator. The card is left inactive, so only an unlock shows it.
    /// </summary>
    static CardUI MakeCardUI(Transform parent)
    {
        var ui = Make<CardUI>("Card", parent);
        ui.gameObject.AddComponent<RectTransform>();
        ui.CardImage = Make<UnityEngine.UI.Image>("Image", ui.transform);
        ui.Title = new CardTitle { Title = Make<UnityEngine.UI.Text>("Title", ui.transform), Chance = Make<UnityEngine.UI.Text>("Chance", ui.transform) };
        ui.TitleSide = new CardTitle { Title = Make<UnityEngine.UI.Text>("SideTitle", ui.transform), Chance = Make<UnityEngine.UI.Text>("SideChance", ui.transform) };
        ui.Description = Make<UnityEngine.UI.Text>("Description", ui.transform);
        ui.Animator = ui.gameObject.AddComponent<Animator>();
        ui.gameObject.SetActive(false);
        return ui;
    }

    // An unlocked card is shown, watches the players, fires its effect on a player's hit and is kept in the profile.
    [Fact]
    public void UnlockedCardShowsFiresOnHitAndIsSaved()
    {
        Host.Reset();
        // Both instances are cleared before the managers below are created in Host.Build.
        GameProfileManager.Instance = null;
        GameplayPlayersManager.Instance = null;
        var prefab = Host.Prefab("Heal", typeof(HealEffect));
        var thor = ScriptableObject.CreateInstance<CardDefinition>();
        thor.Name = thor.DisplayName = "Thor";
        // With Chance 1 the card always fires, and the card UI is expected to show it as "100%".
        thor.Effect = new EffectDefinition { EffectPoolName = "Heal", EffectTriggerType = EffectTriggerType.OnHit, Value = 10, Chance = 1f };
        var deck = ScriptableObject.CreateInstance<CardData>();
        deck.Add(thor);
        CardUI ui = null;
        VikingPlayer player = null;
        ActorBrain viking = null, goblin = null;
        Host.Build(() =>
        {
            Make<GameProfileManager>("Profiles");
            var players = Make<GameplayPlayersManager>("Players");
            players.enabled = false;
            player = Make<VikingPlayer>("Player1");
            // Registering the player with the players manager is what lets the unlocked card watch
            // that player's hits.
            players.VikingPlayers.Add(player);
            var cards = MakeServices(prefab).CardManager = Make<CardManager>("Cards");
            cards.CardCollection = deck;
            ui = MakeCardUI(cards.transform);
            // The card manager's private pools get exactly one UI and one bottom container, so the
            // unlocked card uses this UI.
            Inspector(cards, "CardsUIPool", new System.Collections.Generic.List<CardUI> { ui });
            Inspector(cards, "CardContainersPool", new System.Collections.Generic.List<CardContainer> { Make<CardContainer>("Bottom", cards.transform) });
            viking = MakeActor("Viking");
            goblin = MakeActor("Goblin", CreatureType.Creep, 1f);
        });
        Host.Step(0.02f);

        GameGod.I.CardManager.CardUnlockImmediate("Thor");
        Assert.True(ui.gameObject.activeSelf);
        Assert.Equal("Thor", ui.Title.Title.text);
        Assert.Equal("100%", ui.Title.Chance.text);

        viking.LifeBrain.hp = 50;
        // The player's hit event carries the viking as Sender, and it is the sender that receives
        // the 10-point heal: 50 to 60.
        player.OnHit.Invoke(player, new HitArgs { Sender = viking, Target = goblin });
        Assert.Equal(60, viking.LifeBrain.hp);

        // SerializeCards writes the unlocked card names into the active game profile.
        GameGod.I.SerializeCards();
        Assert.Equal(new[] { "Thor" }, GameProfileManager.Instance.gameProfile.unlockedCards);
    }

    // A dead goblin's glory drops as an orb; the viking who walks onto it collects the glory, and the orb goes back to the pool.
    [Fact]
    public void DroppedGloryOrbIsCollected()
    {
        Host.Reset();
        GameStateWatchman.Instance = null;
        // The orb floats without gravity. Its child trigger carries the PickupTrigger that
        // collection goes through.
        var orb = Host.Prefab("orb", typeof(Rigidbody), typeof(SphereCollider), typeof(orbBrain));
        orb.GetComponent<Rigidbody>().useGravity = false;
        orb.GetComponent<orbBrain>().Mass = 1f;
        var trigger = Make<SphereCollider>("Trigger", orb.transform);
        trigger.isTrigger = true;
        trigger.gameObject.AddComponent<PickupTrigger>();
        ActorBrain goblin = null, viking = null;
        VikingPlayer player = null;
        Host.Build(() =>
        {
            Make<GlobalEventHubResolver>("Hubs");
            Make<GameStateWatchman>("Watchman").enabled = false;
            // The camera is tagged MainCamera and given its two boundary colliders, while its
            // script is disabled.
            var camera = new GameObject("Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            var cs = camera.AddComponent<cameraScript>();
            cs.enabled = false;
            cs.LeftBoundary = Make<BoxCollider>("Left", camera.transform);
            cs.RightBoundary = Make<BoxCollider>("Right", camera.transform);
            MakeServices(orb);
            goblin = MakeActor("Goblin", CreatureType.Creep);
            // The viking starts 10 units away, so the orb cannot be picked up before the viking is
            // moved onto it.
            viking = MakeActor("Viking", CreatureType.Viking, 10f);
            viking.Player = player = Make<VikingPlayer>("Player1");
        });
        Host.Step(0.02f);

        // The goblin drops 100 glory for the viking, and the single pooled orb carries it as its
        // experience.
        goblin.LifeBrain.DropPoints(100, viking);
        var dropped = Object.FindObjectOfType<orbBrain>();
        Assert.Equal(100f, dropped.experience);
        Host.Run(1f);
        viking.transform.position = dropped.transform.position;
        // Half a second after the viking is moved onto the orb, the glory is credited to the
        // viking's player and the orb is deactivated.
        Host.Run(0.5f);
        Assert.Equal(100, player.points);
        Assert.False(dropped.gameObject.activeSelf);

        int shown = 0;
        viking.OnNewPowerUpGenericEvent.Add(() => shown++);
        // Adding a DefOrb power-up (a StatType value cast to Stat) registers it with the power-up
        // manager and raises the generic new power-up event exactly once.
        viking.AddPowerUp(new PowerUp { type = (Stat)StatType.DefOrb });
        Assert.True(viking.powerUpManager.HasPowerUp((Stat)StatType.DefOrb));
        Assert.Equal(1, shown);
    }
}
