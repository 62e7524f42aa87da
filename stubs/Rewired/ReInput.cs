// Stand-in for Rewired (Rewired): ReInput, the entry point to players, controllers (connect/disconnect events), actions, input behaviors and default maps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType, Controller controller)
        {
            this.name = name; this.controllerId = controllerId; this.controllerType = controllerType; this.controller = controller;
        }
        public string name { get; private set; }
        public int controllerId { get; private set; }
        public ControllerType controllerType { get; private set; }
        public Controller controller { get; private set; }
    }

    /// <summary>Rewired's input system: players, controllers and the action set. The start (or a test) adds players, actions
    /// and joysticks with the stand-in members (AddPlayer, AddAction, AddJoystick, ...); Reset() starts over.</summary>
    public static class ReInput
    {
        public const int SystemPlayerId = 9999999;
        static PlayerHelper playerHelper;
        static ControllerHelper controllerHelper;
        static MappingHelper mappingHelper;
        static ConfigHelper configHelper;
        static int activityCounter;

        /// <summary>
        /// The helpers exist as soon as this class is first touched, so isReady is true from then
        /// on; real Rewired reports isReady as false until a Rewired Input Manager in the scene has
        /// initialized.
        /// </summary>
        static ReInput() { Reset(); }

        public static bool isReady { get { return playerHelper != null && controllerHelper != null; } }
        public static PlayerHelper players { get { return playerHelper; } }
        public static ControllerHelper controllers { get { return controllerHelper; } }
        public static MappingHelper mapping { get { return mappingHelper; } }
        public static ConfigHelper configuration { get { return configHelper; } }

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        /// <summary>Stand-in: forgets every player, controller, action, map and event listener; only the System player,
        /// the keyboard, the mouse and the "Default" input behavior remain.</summary>
        public static void Reset()
        {
            ControllerConnectedEvent = null;
            ControllerPreDisconnectEvent = null;
            ControllerDisconnectedEvent = null;
            activityCounter = 0;
            configHelper = new ConfigHelper();
            mappingHelper = new MappingHelper();
            controllerHelper = new ControllerHelper();
            playerHelper = new PlayerHelper();
        }

        internal static void MarkActive(Controller controller)
        {
            controller.lastActiveStamp = ++activityCounter;
            controller.lastActiveTime = UnityEngine.Time.unscaledTime;
            controllerHelper.lastActive = controller;
        }

        static void Raise(Action<ControllerStatusChangedEventArgs> handler, Controller c)
        {
            if (handler != null) handler(new ControllerStatusChangedEventArgs(c.name, c.id, c.type, c));
        }

        public sealed class ConfigHelper
        {
            /// <summary>Whether a newly connected joystick goes to the first player that has fewer than maxJoysticksPerPlayer.</summary>
            public bool autoAssignJoysticks = true;
            public int maxJoysticksPerPlayer = 1;
        }

        public sealed class PlayerHelper
        {
            readonly List<Player> players = new List<Player>();

            internal PlayerHelper() { SystemPlayer = new Player(SystemPlayerId, "SYSTEM", "System"); }

            public Player SystemPlayer { get; private set; }
            public IList<Player> Players { get { return players.AsReadOnly(); } }
            public IList<Player> AllPlayers { get { return new[] { SystemPlayer }.Concat(players).ToList().AsReadOnly(); } }
            public int playerCount { get { return players.Count; } }
            public int allPlayerCount { get { return players.Count + 1; } }

            public Player GetPlayer(int playerId) { return playerId == SystemPlayerId ? SystemPlayer : players.FirstOrDefault(p => p.id == playerId); }
            public Player GetPlayer(string playerName) { return AllPlayers.FirstOrDefault(p => p.name == playerName); }

            /// <summary>Stand-in: adds a player (ids count from 0) and gives it any joystick nobody has, when auto-assign is on.</summary>
            public Player AddPlayer(string name, string descriptiveName = null)
            {
                var player = new Player(players.Count, name, descriptiveName);
                players.Add(player);
                if (configuration.autoAssignJoysticks)
                    foreach (var j in controllers.Joysticks)
                        if (!controllers.IsControllerAssigned(ControllerType.Joystick, j.id) && player.controllers.joystickCount < configuration.maxJoysticksPerPlayer)
                            player.controllers.AddController(j, false);
                return player;
            }
        }

        public sealed class ControllerHelper
        {
            readonly List<Joystick> joysticks = new List<Joystick>();
            readonly List<CustomController> customControllers = new List<CustomController>();
            int nextJoystickId, nextCustomId;
            internal Controller lastActive;

            internal ControllerHelper()
            {
                Keyboard = new Keyboard { isConnected = true };
                Mouse = new Mouse { isConnected = true };
            }

            public Keyboard Keyboard { get; private set; }
            public Mouse Mouse { get; private set; }
            public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }
            public int joystickCount { get { return joysticks.Count; } }
            public IList<CustomController> CustomControllers { get { return customControllers.AsReadOnly(); } }
            public int customControllerCount { get { return customControllers.Count; } }
            public int controllerCount { get { return 2 + joysticks.Count + customControllers.Count; } }

            public IEnumerable<Controller> Controllers
            {
                get { return new Controller[] { Keyboard, Mouse }.Concat(joysticks).Concat(customControllers).ToList(); }
            }

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                return Controllers.FirstOrDefault(c => c.type == controllerType && c.id == controllerId);
            }

            /// <summary>The controller that last produced input, or null.</summary>
            public Controller GetLastActiveController() { return lastActive; }
            /// <summary>The type of the controller that last produced input (Keyboard before any has).</summary>
            public ControllerType GetLastActiveControllerType() { return lastActive != null ? lastActive.type : ControllerType.Keyboard; }

            public bool IsControllerAssigned(ControllerType controllerType, int controllerId)
            {
                return players.AllPlayers.Any(p => p.controllers.ContainsController(controllerType, controllerId));
            }
            public bool IsControllerAssigned(ControllerType controllerType, Controller controller)
            {
                return controller != null && controller.type == controllerType && players.AllPlayers.Any(p => p.controllers.ContainsController(controller));
            }
            public bool IsControllerAssignedToPlayer(ControllerType controllerType, int controllerId, int playerId)
            {
                var player = players.GetPlayer(playerId);
                return player != null && player.controllers.ContainsController(controllerType, controllerId);
            }

            /// <summary>Stand-in: plugs in a joystick. With auto-assign on it goes to the first player short of joysticks,
            /// then ControllerConnectedEvent fires.</summary>
            public Joystick AddJoystick(string name, int axisCount = 6, int buttonCount = 20, int vibrationMotorCount = 2)
            {
                var joystick = new Joystick(nextJoystickId++, name, axisCount, buttonCount, vibrationMotorCount) { isConnected = true };
                joysticks.Add(joystick);
                if (configuration.autoAssignJoysticks)
                {
                    var player = players.Players.FirstOrDefault(p => p.controllers.joystickCount < configuration.maxJoysticksPerPlayer);
                    if (player != null) player.controllers.AddController(joystick, false);
                }
                Raise(ControllerConnectedEvent, joystick);
                return joystick;
            }

            /// <summary>Stand-in: unplugs a joystick: ControllerPreDisconnectEvent (still assigned), then it leaves every player,
            /// then ControllerDisconnectedEvent.</summary>
            public void RemoveJoystick(Joystick joystick)
            {
                if (joystick == null || !joysticks.Contains(joystick)) return;
                Raise(ControllerPreDisconnectEvent, joystick);
                foreach (var p in players.AllPlayers) p.controllers.RemoveController(joystick);
                joysticks.Remove(joystick);
                joystick.isConnected = false;
                if (lastActive == joystick) lastActive = null;
                Raise(ControllerDisconnectedEvent, joystick);
            }

            /// <summary>Stand-in: creates a custom controller (axes then buttons).</summary>
            public CustomController CreateCustomController(string name, int axisCount, int buttonCount)
            {
                var c = new CustomController(nextCustomId++, name, axisCount, buttonCount) { isConnected = true };
                customControllers.Add(c);
                return c;
            }
        }

        /// <summary>The action set, input behaviors, map categories and the default maps given to controllers when assigned.</summary>
        public sealed class MappingHelper
        {
            readonly List<InputAction> actions = new List<InputAction>();
            readonly List<InputBehavior> behaviors = new List<InputBehavior>();
            readonly List<string> mapCategories = new List<string>();
            readonly List<ControllerMap> defaultMaps = new List<ControllerMap>();

            internal MappingHelper()
            {
                behaviors.Add(new InputBehavior(0, "Default"));
                mapCategories.Add("Default");
            }

            public IEnumerable<InputAction> Actions { get { return actions.ToList(); } }
            public InputAction GetAction(int actionId) { return actions.FirstOrDefault(a => a.id == actionId); }
            public InputAction GetAction(string actionName) { return actionName == null ? null : actions.FirstOrDefault(a => a.name == actionName); }
            internal IEnumerable<int> ActionIds() { return actions.Select(a => a.id).ToList(); }

            /// <summary>Stand-in: declares an action (its id, name and kind).</summary>
            public InputAction AddAction(int id, string name, InputActionType type = InputActionType.Button, string descriptiveName = null, int behaviorId = 0)
            {
                if (GetAction(id) != null) throw new ArgumentException("Rewired: action id " + id + " already exists");
                if (GetAction(name) != null) throw new ArgumentException("Rewired: action " + name + " already exists");
                var action = new InputAction(id, name, type, descriptiveName, behaviorId);
                actions.Add(action);
                return action;
            }
            public InputAction AddAction(string name, InputActionType type = InputActionType.Button, string descriptiveName = null, int behaviorId = 0)
            {
                return AddAction(NextActionId(), name, type, descriptiveName, behaviorId);
            }

            internal InputAction EnsureAction(string name) { return GetAction(name) ?? AddAction(name); }
            internal InputAction EnsureAction(int id) { return GetAction(id) ?? AddAction(id, GetAction("Action" + id) == null ? "Action" + id : "Action" + id + "_" + actions.Count); }
            int NextActionId() { return actions.Count == 0 ? 0 : actions.Max(a => a.id) + 1; }

            public IEnumerable<InputBehavior> InputBehaviors { get { return behaviors.ToList(); } }
            public InputBehavior GetInputBehavior(int behaviorId) { return behaviors.FirstOrDefault(b => b.id == behaviorId); }
            public InputBehavior GetInputBehavior(string behaviorName) { return behaviors.FirstOrDefault(b => b.name == behaviorName); }
            /// <summary>Stand-in: declares an input behavior; each player works on its own copy.</summary>
            public InputBehavior AddInputBehavior(string name)
            {
                var b = new InputBehavior(behaviors.Max(x => x.id) + 1, name);
                behaviors.Add(b);
                return b;
            }

            internal int RegisterMapCategory(string categoryName)
            {
                int i = mapCategories.IndexOf(categoryName);
                if (i >= 0) return i;
                mapCategories.Add(categoryName);
                return mapCategories.Count - 1;
            }

            /// <summary>Stand-in: a map every controller of that type gets (as a copy) when it is assigned to a player.</summary>
            public ControllerMap AddDefaultMap(ControllerType controllerType, string categoryName, string layoutName = "Default", bool enabled = true)
            {
                var map = new ControllerMap(null, controllerType, categoryName, layoutName, enabled);
                defaultMaps.Add(map);
                return map;
            }
            internal IEnumerable<ControllerMap> DefaultMaps(ControllerType controllerType) { return defaultMaps.Where(m => m.controllerType == controllerType).ToList(); }
        }
    }
}
