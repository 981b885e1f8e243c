// Stand-in for the Rewired input plug-in: 4 players (ids 0 to 3) and virtual joysticks that the host plugs in, unplugs and presses;
// a player reads the actions of the controllers assigned to it. At start joysticks 0 to 3 are plugged in, one to each player.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick,
        Custom
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public int controllerId;
        public ControllerType controllerType;
    }

    public class Controller
    {
        private readonly List<(string action, float value, int frames)> holds = new List<(string, float, int)>();
        private Dictionary<string, float> current = new Dictionary<string, float>();
        private Dictionary<string, float> previous = new Dictionary<string, float>();
        private readonly Dictionary<string, float> timePressed = new Dictionary<string, float>();

        public int id { get; internal set; }
        public string name { get; internal set; }
        public ControllerType type { get; internal set; }

        // For the host: the action is down with this value for the given number of frames.
        public void Press(string action, float value = 1f, int frames = 1)
        {
            holds.Add((action, value, frames));
        }

        internal void BeginFrame(float deltaTime)
        {
            previous = current;
            current = new Dictionary<string, float>();
            for (int i = 0; i < holds.Count; i++)
            {
                current[holds[i].action] = holds[i].value;
                holds[i] = (holds[i].action, holds[i].value, holds[i].frames - 1);
            }
            holds.RemoveAll(hold => hold.frames <= 0);
            foreach (string action in timePressed.Keys.ToList())
            {
                if (!current.ContainsKey(action))
                {
                    timePressed.Remove(action);
                }
            }
            foreach (string action in current.Keys)
            {
                timePressed[action] = previous.ContainsKey(action) ? timePressed.GetValueOrDefault(action) + deltaTime : 0f;
            }
        }

        internal void Clear()
        {
            holds.Clear();
            current.Clear();
            previous.Clear();
            timePressed.Clear();
        }

        internal float GetAxis(string action)
        {
            return current.GetValueOrDefault(action);
        }

        internal bool GetButton(string action)
        {
            return current.ContainsKey(action);
        }

        internal bool GetButtonDown(string action)
        {
            return current.ContainsKey(action) && !previous.ContainsKey(action);
        }

        internal float GetButtonTimePressed(string action)
        {
            return timePressed.GetValueOrDefault(action);
        }

        public bool GetAnyButton()
        {
            return current.Count > 0;
        }

        public bool GetAnyButtonDown()
        {
            return current.Keys.Any(action => !previous.ContainsKey(action));
        }
    }

    public class Joystick : Controller
    {
        internal bool connected;
    }

    public class Player
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public string descriptiveName { get; internal set; }
        public readonly ControllerHelper controllers = new ControllerHelper();

        public class ControllerHelper
        {
            internal readonly List<Controller> assigned = new List<Controller>();

            public IEnumerable<Controller> Controllers => assigned;
            public int joystickCount => assigned.OfType<Joystick>().Count();

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (removeFromOtherPlayers)
                {
                    foreach (Player player in ReInput.players.Players)
                    {
                        player.controllers.assigned.Remove(controller);
                    }
                }
                if (!assigned.Contains(controller))
                {
                    assigned.Add(controller);
                }
            }
        }

        public bool GetButton(string action)
        {
            return controllers.assigned.Any(c => c.GetButton(action));
        }

        public bool GetButtonDown(string action)
        {
            return controllers.assigned.Any(c => c.GetButtonDown(action));
        }

        public double GetButtonTimePressed(string action)
        {
            return controllers.assigned.Select(c => c.GetButtonTimePressed(action)).DefaultIfEmpty(0f).Max();
        }

        public float GetAxis(string action)
        {
            return controllers.assigned.Select(c => c.GetAxis(action)).FirstOrDefault(value => value != 0);
        }
    }

    public class ReInputConfiguration
    {
        public bool autoAssignJoysticks = true;
    }

    public static class ReInput
    {
        /// <summary>
        /// The machine always has exactly four joysticks. Rewired detects however many devices are
        /// attached.
        /// </summary>
        private static readonly Joystick[] allJoysticks = Enumerable.Range(0, 4).Select(i => new Joystick { id = i, name = "Gamepad " + i, type = ControllerType.Joystick }).ToArray();

        /// <summary>
        /// This is always true here. Rewired reports false until its input manager has finished
        /// initializing.
        /// </summary>
        public static bool isReady => true;
        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ControllerHelper controllers = new ControllerHelper();
        public static readonly ReInputConfiguration configuration = new ReInputConfiguration();
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

        static ReInput()
        {
            Reset();
        }

        public class PlayerHelper
        {
            internal readonly List<Player> all = Enumerable.Range(0, 4).Select(i => new Player { id = i, name = "Player" + i, descriptiveName = "Player " + i }).ToList();

            public int playerCount => all.Count;
            public IList<Player> Players => all;

            public Player GetPlayer(int playerId)
            {
                return all[playerId];
            }
        }

        public class ControllerHelper
        {
            public IList<Joystick> Joysticks => allJoysticks.Where(j => j.connected).ToList();
            /// <summary>
            /// Holds only the connected joysticks. Rewired's list of all controllers also includes
            /// the keyboard and mouse.
            /// </summary>
            public IEnumerable<Controller> Controllers => Joysticks;

            public void RemoveJoystickFromAllPlayers(Joystick joystick)
            {
                foreach (Player player in players.all)
                {
                    player.controllers.assigned.Remove(joystick);
                }
            }

            public bool IsControllerAssigned(ControllerType type, int id)
            {
                return players.all.Any(p => p.controllers.assigned.Any(c => c.type == type && c.id == id));
            }
        }

        // For the host: joystick J of the machine, plugged in or not.
        public static Joystick GetJoystick(int id)
        {
            return allJoysticks[id];
        }

        // For the host: back to the start, joysticks 0 to 3 plugged in, one to each player.
        public static void Reset()
        {
            configuration.autoAssignJoysticks = true;
            foreach (Player player in players.all)
            {
                player.controllers.assigned.Clear();
                allJoysticks[player.id].Clear();
                allJoysticks[player.id].connected = true;
                player.controllers.assigned.Add(allJoysticks[player.id]);
            }
        }

        public static void Plug(int id)
        {
            Joystick joystick = allJoysticks[id];
            if (joystick.connected)
            {
                return;
            }
            joystick.connected = true;
            if (configuration.autoAssignJoysticks)
            {
                players.all.FirstOrDefault(p => p.controllers.joystickCount == 0)?.controllers.AddController(joystick, true);
            }
            ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs { controllerId = id, controllerType = ControllerType.Joystick });
        }

        public static void Unplug(int id)
        {
            Joystick joystick = allJoysticks[id];
            if (!joystick.connected)
            {
                return;
            }
            // No disconnect event is raised here, unlike Rewired, which raises
            // ReInput.ControllerDisconnectedEvent when a joystick goes away.
            joystick.connected = false;
            joystick.Clear();
            controllers.RemoveJoystickFromAllPlayers(joystick);
        }

        internal static void BeginFrame(float deltaTime)
        {
            foreach (Joystick joystick in allJoysticks)
            {
                joystick.BeginFrame(deltaTime);
            }
        }
    }
}
