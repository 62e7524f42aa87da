// The prefabs of the level: made with Host.Prefab, configured as their prefab files would be (inspector fields set in
// code), and registered in the GameObjectPool's entries where the game takes them from the pool.
using System.Linq;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks.DieForValhalla.Tactical;
using Fenlemex;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public static class Prefabs
{
    /// <summary>
    /// Every generated animation lasts 0.3 s, so a step's 0.15 s hit falls inside it.
    /// </summary>
    public const float AnimationLength = 0.3f;
    /// <summary>
    /// Both the combo animations' event and AOEOnEvent's EventName use this constant, so they
    /// always match.
    /// </summary>
    public const string HitEvent = "hit";

    static T Make<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Scenes.Make<T>(name, parent, active);
    }

    static void Entry(GameObjectPool pool, GameObject prefab, int count)
    {
        // The entry's Name is the prefab's name, the same string the actors get as PoolName.
        pool.Entries.Add(new GameObjectPool.ObjectPoolEntry { Name = prefab.name, Prefab = prefab, Count = count });
    }

    public static void Register(GameObjectPool pool)
    {
        Entry(pool, Host.Prefab("DamageParticle", typeof(DamageParticle), typeof(TextMesh)), 15);
        // Needs ClanManager.Instance set before Register runs.
        foreach (var viking in ClanManager.Instance.GetClanVikings()) Entry(pool, viking.Prefab, 0);
        Entry(pool, Enemy(EnemyName), 0);
        Entry(pool, Orb("orb"), 0);
        Entry(pool, Orb("orb_gold"), 0);
        Entry(pool, Enemy("dwarfGlory1"), 0);
        Entry(pool, Trap("TrapStun"), 0);
        Entry(pool, BerserkEffect(GameData.BerserkRage, Stat.Attack), 0);
        Entry(pool, BerserkEffect(GameData.BerserkDread, Stat.def), 0);
    }

    /// <summary>A berserk mode's effect: a timed multiplier of one stat; its source is the berserk mode, so the director
    /// takes it back when the mode ends.</summary>
    static GameObject BerserkEffect(string name, Stat stat)
    {
        var root = Host.Prefab(name);
        Host.Build(() =>
        {
            // A 30 s multiplier of the one stat, its source the berserk mode.
            var effect = root.AddComponent<TimedStatBonusEffect>();
            (effect.Stat, effect.Multiplicative, effect.Duration, effect.EffectSource) = (stat, true, 30f, EffectSource.BerserkMode);
        });
        return root;
    }

    /// <summary>Gives every SkeletonAnimation under the prefab skeleton data with a default skin and the animations that
    /// the prefab's components name in their [SpineAnimation] fields, each AnimationLength long.</summary>
    public static void Animate(GameObject prefab, params string[] skins)
    {
        // Collects every string field marked [SpineAnimation], public or not, on all components
        // including inactive ones. Empty names are dropped and duplicates kept once.
        var names = prefab.GetComponentsInChildren<MonoBehaviour>(true)
            .SelectMany(c => c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(string) && f.GetCustomAttribute<SpineAnimation>() != null)
                .Select(f => (string)f.GetValue(c)))
            .Where(n => !string.IsNullOrEmpty(n)).Distinct().ToList();
        foreach (var skeleton in prefab.GetComponentsInChildren<SkeletonAnimation>(true))
        {
            // Each skeleton gets its own data asset, with "default" plus the given skins.
            var data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            data.name = prefab.name + "_SkeletonData";
            data.AddSkin("default");
            foreach (var skin in skins) data.AddSkin(skin);
            foreach (var n in names) data.AddAnimation(n, AnimationLength);
            // Combo-step animations carry the "hit" event at their AttackTime: 0.15 s into 0.3 s.
            foreach (var actor in prefab.GetComponentsInChildren<ActorBrain>(true))
                foreach (var step in actor.ComboManager.Steps.Where(st => !string.IsNullOrEmpty(st.Animation)))
                    data.AddAnimation(step.Animation, AnimationLength, (step.AttackTime, HitEvent));
            skeleton.skeletonDataAsset = data;
        }
    }

    static void Animations(ActorBrain actor)
    {
        actor.IdleAnimation = "idle";
        actor.ForwardWalkAnimation = "walk";
        actor.BackwardWalkAnimation = "walk_back";
        actor.DeathAnimation = actor.DeathAnim = "death";
        actor.StunAnimation = "stun";
        actor.TripAnimation = "trip";
        actor.BlockedAnimation = "blocked";
    }

    /// <summary>A joined person: VikingPlayer with its valkyrie (Valkyrie + ValkyrieActor), her visuals and her GUI.</summary>
    public static VikingPlayer VikingPlayer()
    {
        VikingPlayer player = null;
        var root = Host.Prefab("VikingPlayer");
        Host.Build(() =>
        {
            player = root.AddComponent<VikingPlayer>();
            player.DifferentAxisFollower = Make<DifferentAxisFollower>("CameraTarget", root.transform);

            var valkyrie = Make<Valkyrie>("Valkyrie", root.transform);
            var go = valkyrie.gameObject;
            var life = go.AddComponent<lifeBrain>();
            life.WoundAnimation = "";
            var actor = go.AddComponent<ValkyrieActor>();
            actor.hp = 100; actor.atk = 10; actor.def = 10; actor.spirit = 10; actor.stamina = 3;
            actor.speed = actor.baseSpeed = 4f;
            actor.Stats.CreatureType = CreatureType.Player;
            Animations(actor);
            Bars<HPBarUIValkyrie>(go.transform);

            valkyrie.SpineSkeletonAnimation = Make<SkeletonAnimation>("Skeleton", go.transform);
            valkyrie.IdleAnimation = "idle";
            valkyrie.DeatAnimation = "death";
            valkyrie.WithVikingState = Make<Transform>("WithViking", go.transform).gameObject;
            valkyrie.NoVikingState = Make<Transform>("NoViking", go.transform).gameObject;
            HitBox(valkyrie.NoVikingState.transform); // she is out of play while she rides a viking
            valkyrie.OtherVisuals = Make<Transform>("OtherVisuals", go.transform).gameObject;
            valkyrie.ManaSlider = new ManaSlider
            {
                Image = Make<SpriteRenderer>("ManaRing", go.transform),
                Particles = Make<ParticleSystemArcAnimation>("ManaParticles", go.transform),
                playersRings = new Sprite[0],
            };
            // The particle system sits on the ManaParticles object itself.
            valkyrie.ManaSlider.Particles.ParticleSystem = valkyrie.ManaSlider.Particles.gameObject.AddComponent<ParticleSystem>();
            valkyrie.ValkyrieColoring = new ValkyrieColoring
            {
                SkeletonAnimation = valkyrie.SpineSkeletonAnimation,
                PlayerColorIndicator = Make<SpriteRenderer>("ColorIndicator", go.transform),
                ParticleSystems = new ParticleSystem[0],
            };
            valkyrie.PlayerRessurectionGui = Make<NestedPrefab>("ResurrectionGui", go.transform);
            valkyrie.PlayerRessurectionGui.Prefab = PlayersGui();
        });
        // The valkyrie's skeleton has six skins: default, blue, green, yellow, red and dark.
        Animate(root, "blue", "green", "yellow", "red", "dark");
        // the join panel's slots show her too: idle, and highlight while chosen
        root.GetComponentInChildren<SkeletonAnimation>(true).skeletonDataAsset.AddAnimation("highlight", AnimationLength);
        return player;
    }

    static PossessionSlider Slider(string name, Transform parent)
    {
        return new PossessionSlider
        {
            Image = Make<Image>(name, parent),
            masteringImage = Make<Image>(name + "Mastering", parent),
            standardButton = Make<Image>(name + "Button", parent),
            masteringButton = Make<Image>(name + "MasteringButton", parent),
        };
    }

    /// <summary>The collider other actors' attacks find (the hit-box layer), sized like a body.</summary>
    static void HitBox(Transform actor)
    {
        var box = Make<BoxCollider>("HitBox", actor);
        // A body-sized box: 1 wide, 2 high, 1 deep.
        box.size = new Vector3(1f, 2f, 1f);
        box.gameObject.layer = (int)CollisionLayer.HitBox;
        box.gameObject.AddComponent<HitBox>();
    }

    /// <summary>A melee attack: each combo step's animation fires "hit" at its attack time; AOEOnEvent in front of the
    /// actor damages the hit boxes it reaches.</summary>
    static void Melee(ActorBrain actor, SkeletonAnimation skeleton, float reach, params ComboStep[] steps)
    {
        actor.ComboManager.Steps.AddRange(steps);
        var aoe = Make<AOEOnEvent>("AttackArea", actor.transform);
        aoe.Skeleton = skeleton;
        aoe.EventName = HitEvent;
        aoe.Owner = actor;
        aoe.Radius = reach;
    }

    /// <summary>A combo step whose animation fires "hit" at 0.15 s; the next step of the chain may follow within 0.2 s.</summary>
    static ComboStep Step(string animation, ActionButton button = ActionButton.Light)
    {
        // Every step hits at 0.15 s and leaves a 0.2 s window for the next.
        return new ComboStep { Button = button, Animation = animation, AttackTime = 0.15f, ComboWindow = 0.2f };
    }

    /// <summary>The bars over an actor: its HP bar (a Canvas with a Slider and its Fill) and its damage numbers.</summary>
    static void Bars<T>(Transform actor) where T : HPBarUI
    {
        var bar = Make<T>("HPBar", actor);
        bar.Canvas = bar.gameObject.AddComponent<Canvas>();
        bar.Slider = Make<Slider>("Slider", bar.transform);
        bar.Fill = Make<Image>("Fill", bar.Slider.transform);
        Make<DamageParticleManager>("DamageNumbers", actor);
    }

    /// <summary>The heat bar over a possessable actor, shown while it is possessed (an enemy) or berserk (a viking).</summary>
    static void HeatBar(Transform actor)
    {
        var heat = Make<HeatBarUI>("HeatBar", actor);
        heat.Slider = Make<Slider>("Slider", heat.transform);
        heat.Fill = Make<Image>("Fill", heat.Slider.transform);
        heat.Panel = Make<Image>("Panel", heat.transform).gameObject;
    }

    /// <summary>A viking of the clan: VikingBrain with its locomotion, a light combo and an ultimate, its level table, its
    /// soul, its bars and the possession GUI.</summary>
    public static GameObject Viking(string name, VikingTypes type)
    {
        var root = Host.Prefab(name);
        Host.Build(() =>
        {
            root.AddComponent<lifeBrain>().WoundAnimation = "";
            var viking = root.AddComponent<VikingBrain>();
            viking.VikingType = type;
            viking.vikingSex = VikingSex.male;
            viking.hp = 120; viking.atk = 40; viking.def = 10; viking.spirit = 10; viking.stamina = 3; viking.points = 50;
            viking.speed = viking.baseSpeed = 3f;
            viking.Stats.CreatureType = CreatureType.Viking;
            viking.PoolName = name;
            Animations(viking);
            viking.NeedRescueIdle = "need_rescue";
            viking.TransitionToPossessedAnim = "stand_up";
            viking.Victory = "victory";
            viking.LevelManager = new LevelManager { LevelingData = GameData.Leveling() };
            viking.SpineSkeletonAnimation = Make<SkeletonAnimation>("Skeleton", root.transform);
            root.AddComponent<Locomotion>();
            root.AddComponent<Apex.Units.UnitComponent>();
            // A viking's steering starts disabled. An enemy's stays on.
            root.AddComponent<Apex.Steering.SteerableUnitComponent>().enabled = false;
            HitBox(root.transform);
            var finisher = Step("attack_3");
            // The third light attack deals 1.5× attack. The ultimate deals 3× and is strong.
            finisher.AtkMultiplier = 1.5f;
            var ultimate = Step("ultimate", ActionButton.Ultimate);
            ultimate.AtkMultiplier = 3f;
            ultimate.IsStrong = true;
            // Chain order: attack, attack_2, the finisher, then the ultimate, all with reach 1.6.
            Melee(viking, viking.SpineSkeletonAnimation, 1.6f, Step("attack"), Step("attack_2"), finisher, ultimate);
            viking.PlayerGuiSpawner = Make<NestedPrefab>("PlayerGui", root.transform);
            viking.PlayerGuiSpawner.Prefab = PlayersGui();
            Bars<HPBarUIViking>(root.transform);
            HeatBar(root.transform);
            StaminaBar(root.transform);
            Soul(root.transform);
        });
        Animate(root);
        // Added on top of the animations Animate collected.
        root.GetComponentInChildren<SkeletonAnimation>(true).skeletonDataAsset.AddAnimation("RunestoneDisabled", AnimationLength);
        return root;
    }

    /// <summary>The stamina segments over a viking (GameGod.MaxStamina of them), under their canvas.</summary>
    static void StaminaBar(Transform actor)
    {
        var bar = Make<StaminaBarUI>("StaminaBar", Make<Canvas>("StaminaCanvas", actor).transform);
        bar.FullColor = Color.yellow;
        bar.LoadingColor = Color.gray;
        bar.Segments = new StaminaSegment[6];
        for (int i = 0; i < bar.Segments.Length; i++)
        {
            var segment = bar.Segments[i] = Make<StaminaSegment>("Segment" + i, bar.transform);
            segment.Slider = segment.gameObject.AddComponent<Slider>();
            segment.Fill = Make<Image>("Fill", segment.transform);
        }
    }

    /// <summary>The viking's soul, shown where he fell: the valkyrie sends it to Freya through its sending slider.</summary>
    static void Soul(Transform viking)
    {
        var soul = Make<VikingSoul>("Soul", viking);
        var ui = Make<SoulSendingUI>("SendingUI", soul.transform);
        ui.SendingSoundEffect = ui.gameObject.AddComponent<SoundEffectSFXClipTiered>();
        // The sending canvas starts inactive.
        ui.Canvas = Make<Canvas>("Canvas", ui.transform, false).gameObject;
        ui.SendingSlider = Slider("SendingSlider", ui.Canvas.transform);
        ui.SendingToFreya = Make<SendingInstructionsUI>("SendingToFreya", ui.Canvas.transform);
        ui.SendingToFreya.VikingIcon = Make<Image>("VikingIcon", ui.SendingToFreya.transform);
    }

    public const string EnemyName = "Draugr";

    /// <summary>A glory orb a dead actor drops: it bounces away, rests, is pulled to the nearest possessed actor, and its
    /// trigger gives its glory to the hit box that touches it.</summary>
    static GameObject Orb(string name)
    {
        var root = Host.Prefab(name);
        Host.Build(() =>
        {
            var body = root.AddComponent<Rigidbody>();
            // Drag 4 and no gravity bring the orb to rest on its own.
            body.drag = 4f;
            body.useGravity = false;
            root.AddComponent<SphereCollider>().radius = 0.2f;
            var orb = root.AddComponent<orbBrain>();
            orb.Mass = 1f;
            orb.ExplosionForce = 3f;
            orb.ExplosionRangeX = new Vector2(-1f, -0.5f);
            orb.ExplosionRangeZ = new Vector2(-0.5f, 0.5f);
            orb.SpawnOffset = Vector3.zero;
            orb.PullRadius = 4f;
            orb.PullForce = 30f;
            orb.NoPickupTime = 0.3f;
            var trigger = Make<SphereCollider>("PickupTrigger", root.transform);
            trigger.isTrigger = true;
            // The pickup trigger (0.5) reaches beyond the orb's body (0.2).
            trigger.radius = 0.5f;
            trigger.gameObject.AddComponent<PickupTrigger>();
        });
        return root;
    }

    /// <summary>An enemy: EnemyBrain with a melee attack, an Apex unit that steers, its bars, and a behaviour tree
    /// (AttackThreat).</summary>
    public static GameObject Enemy(string name)
    {
        var root = Host.Prefab(name);
        Host.Build(() =>
        {
            root.AddComponent<lifeBrain>().WoundAnimation = "";
            var enemy = root.AddComponent<EnemyBrain>();
            enemy.hp = 60; enemy.atk = 12; enemy.def = 5; enemy.spirit = 5; enemy.stamina = 2; enemy.points = 30;
            enemy.speed = enemy.baseSpeed = 2f;
            enemy.AttackRadius = 1.2f;
            enemy.attackCooldown = 1.2f;
            enemy.CanBeSpecial = false;
            enemy.Stats.CreatureType = CreatureType.Creep;
            enemy.PoolName = name;
            Animations(enemy);
            enemy.LevelManager = new LevelManager();
            enemy.SpineSkeletonAnimation = Make<SkeletonAnimation>("Skeleton", root.transform);
            root.AddComponent<Locomotion>();
            root.AddComponent<Apex.Units.UnitComponent>();
            // The steering's default speed of 2 matches the enemy's speed.
            root.AddComponent<Apex.Steering.SteerableUnitComponent>().defaultSpeed = 2f;
            HitBox(root.transform);
            Melee(enemy, enemy.SpineSkeletonAnimation, 1.4f, Step("attack"));
            enemy.ComboManager.DefaultAIAttack = ActionButton.Light;
            enemy.PlayerGuiSpawner = Make<NestedPrefab>("PlayerGui", root.transform);
            enemy.PlayerGuiSpawner.Prefab = PlayersGui();
            Bars<HPBarUIViking>(root.transform);
            HeatBar(root.transform);
            var tree = root.AddComponent<BehaviorDesigner.Runtime.BehaviorTree>();
            // ActorBrain.SetAndInitStateType writes this "StateType" variable, so the tree must
            // declare it.
            tree.SetVariable("StateType", new BehaviorDesigner.Runtime.SharedInt());
            tree.RootTask = new AttackThreat();
        });
        Animate(root);
        return root;
    }

    /// <summary>A stun trap: TrapABrain strikes, once armed, at the hit box that walks into its trigger; the strike stuns.</summary>
    static GameObject Trap(string name)
    {
        var root = Host.Prefab(name);
        Host.Build(() =>
        {
            root.AddComponent<lifeBrain>().WoundAnimation = "";
            var trap = root.AddComponent<TrapABrain>();
            trap.hp = 40; trap.atk = 10; trap.def = 0; trap.spirit = 0; trap.stamina = 1; trap.points = 10;
            trap.Stats.CreatureType = CreatureType.Creep;
            trap.PoolName = name;
            Animations(trap);
            trap.LevelManager = new LevelManager();
            trap.SpineSkeletonAnimation = Make<SkeletonAnimation>("Skeleton", root.transform);
            // A kinematic Rigidbody lets the trigger report contacts without physics moving the
            // trap.
            root.AddComponent<Rigidbody>().isKinematic = true;
            var trigger = root.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            // The trigger radius of 0.8 sits inside the strike's reach of 1.
            trigger.radius = 0.8f;
            HitBox(root.transform);
            var strike = Step("attack");
            // The trap's only strike stuns long.
            strike.StunDuration = StunDuration.Long;
            Melee(trap, trap.SpineSkeletonAnimation, 1f, strike);
            trap.PlayerGuiSpawner = Make<NestedPrefab>("PlayerGui", root.transform);
            trap.PlayerGuiSpawner.Prefab = PlayersGui();
        });
        Animate(root);
        return root;
    }

    /// <summary>The possession/resurrection hints and sliders over an actor.</summary>
    static GameObject PlayersGui()
    {
        var root = Host.Prefab("ActorPlayersGui");
        Host.Build(() =>
        {
            var gui = root.AddComponent<ActorPlayersGui>();
            gui.possessionHints = Make<Canvas>("PossessionHints", root.transform);
            gui.ressurectionHints = Make<Transform>("ResurrectionHints", root.transform, false).gameObject; // the game shows them
            gui.possessionSlider = Slider("PossessionSlider", root.transform);
            gui.ressurectionSlider = Slider("ResurrectionSlider", root.transform);
            gui.DifferentAxisFollower = root.AddComponent<DifferentAxisFollower>();
            gui.buttons = new Image[0];
            gui.TieredSoundEffect = root.AddComponent<SoundEffectSFXClipTiered>();
        });
        return root;
    }

    /// <summary>A pip of a deathmatch score: its image takes the player's colour, its mark shows when lit.</summary>
    public static GameObject DeathmatchPoint()
    {
        var point = Host.Prefab("DeathmatchPoint", typeof(DeathmatchSinglePoint), typeof(Image));
        Host.Build(() =>
        {
            var pip = point.GetComponent<DeathmatchSinglePoint>();
            pip.PointImage = point.GetComponent<Image>();
            // The mark starts hidden.
            pip.ActiveMark = Make<Image>("Active", point.transform, false).gameObject;
        });
        return point;
    }
}
