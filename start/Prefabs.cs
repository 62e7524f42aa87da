// The prefabs of the level: made with Host.Prefab, configured as their prefab files would be (inspector fields set in
// code), and registered in the GameObjectPool's entries where the game takes them from the pool.
using System.Linq;
using System.Reflection;
using Fenlemex;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public static class Prefabs
{
    public const float AnimationLength = 0.3f;

    static T Make<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Scenes.Make<T>(name, parent, active);
    }

    static void Entry(GameObjectPool pool, GameObject prefab, int count)
    {
        pool.Entries.Add(new GameObjectPool.ObjectPoolEntry { Name = prefab.name, Prefab = prefab, Count = count });
    }

    public static void Register(GameObjectPool pool)
    {
        Entry(pool, Host.Prefab("DamageParticle", typeof(DamageParticle)), 15);
    }

    /// <summary>Gives every SkeletonAnimation under the prefab skeleton data with a default skin and the animations that
    /// the prefab's components name in their [SpineAnimation] fields, each AnimationLength long.</summary>
    public static void Animate(GameObject prefab, params string[] skins)
    {
        var names = prefab.GetComponentsInChildren<MonoBehaviour>(true)
            .SelectMany(c => c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(string) && f.GetCustomAttribute<SpineAnimation>() != null)
                .Select(f => (string)f.GetValue(c)))
            .Where(n => !string.IsNullOrEmpty(n)).Distinct().ToList();
        foreach (var skeleton in prefab.GetComponentsInChildren<SkeletonAnimation>(true))
        {
            var data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            data.name = prefab.name + "_SkeletonData";
            data.AddSkin("default");
            foreach (var skin in skins) data.AddSkin(skin);
            foreach (var n in names) data.AddAnimation(n, AnimationLength);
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
            Make<BoxCollider>("HitBox", go.transform).gameObject.AddComponent<HitBox>();

            valkyrie.SpineSkeletonAnimation = Make<SkeletonAnimation>("Skeleton", go.transform);
            valkyrie.IdleAnimation = "idle";
            valkyrie.DeatAnimation = "death";
            valkyrie.WithVikingState = Make<Transform>("WithViking", go.transform).gameObject;
            valkyrie.NoVikingState = Make<Transform>("NoViking", go.transform).gameObject;
            valkyrie.OtherVisuals = Make<Transform>("OtherVisuals", go.transform).gameObject;
            valkyrie.ManaSlider = new ManaSlider
            {
                Image = Make<SpriteRenderer>("ManaRing", go.transform),
                Particles = Make<ParticleSystemArcAnimation>("ManaParticles", go.transform),
                playersRings = new Sprite[0],
            };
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
        Animate(root, "blue", "green", "yellow", "red", "dark");
        return player;
    }

    /// <summary>The possession/resurrection hints and sliders over an actor.</summary>
    static GameObject PlayersGui()
    {
        var root = Host.Prefab("ActorPlayersGui");
        Host.Build(() =>
        {
            var gui = root.AddComponent<ActorPlayersGui>();
            gui.possessionHints = Make<Canvas>("PossessionHints", root.transform);
            gui.ressurectionHints = Make<Transform>("ResurrectionHints", root.transform).gameObject;
            gui.possessionSlider = new PossessionSlider { Image = Make<Image>("PossessionSlider", root.transform) };
            gui.ressurectionSlider = new PossessionSlider { Image = Make<Image>("ResurrectionSlider", root.transform) };
            gui.buttons = new Image[0];
        });
        return root;
    }
}
