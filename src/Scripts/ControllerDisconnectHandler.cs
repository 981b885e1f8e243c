/*
 * Keeps Rewired controllers attached to the right players when pads drop out and come back, mostly
 * by polling. Awake starts a loop that calls UpdateControllerAssignements once a second. That
 * method remembers each controller's first owner under a "name_id" key and notes which players now
 * have no controller. Outside a match, it also hands a returning controller back to that owner.
 * When match info lists a player whose Rewired input id has lost every controller, a second
 * coroutine scans every 0.1 seconds for a controller to give that player. Both routines share the
 * two dictionaries and the lost and missing lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DralaLio.Networking;
using Rewired;
using UnityEngine;
using ControllerStatusChangedEventArgs = Rewired.ControllerStatusChangedEventArgs;

public class ControllerDisconnectHandler: MonoBehaviour
{
    /// <summary>
    /// Controller ids reported by the disconnect handler, appended once per event with no
    /// de-duplication.
    /// </summary>
    public List<int> disconnectedControllers;
    /// <summary>
    /// Rewired player ids of the players in the current match, filled once per match from the match
    /// info; ids of -1 are left out.
    /// </summary>
    List<int> inGamePlayerInputIds =  new List<int>();
    /// <summary>
    /// In-match player ids whose Rewired player currently has no controller, served in order by the
    /// search coroutine from index 0.
    /// </summary>
    List<int> inGamePlayerInputIdsWithMissingController =  new List<int>();
    
    /// <summary>
    /// "name_id" keys of controllers whose owning player has been seen with zero controllers; an
    /// entry stays until that controller is handed back or given away.
    /// </summary>
    List<string> lostControllers = new List<string>();

    /// <summary>
    /// Player name to the controller first recorded for it. TryAdd keeps only the first, so a
    /// second pad on the same player is never stored here.
    /// </summary>
    Dictionary<string, Controller> reInputPlayerControlledControllers;
    
    /// <summary>
    /// Controller "name_id" key to the player that owns it; it is only filled for keys not yet
    /// present, and the search coroutine overwrites it.
    /// </summary>
    Dictionary<string, Player> ctrlerToReinputPlayer;
    
    /// <summary>
    /// Set once the match player ids have been collected, so they are not re-added each poll;
    /// cleared when match info goes away.
    /// </summary>
    private bool playersListed = false;

    private MatchInfoData _matchInfData;

    /// <summary>
    /// Frame of the last joystick disconnect handled, so several disconnect events in one frame are
    /// treated as one.
    /// </summary>
    private int _lastDisconnectFrame;
    
    private void Awake()
    {
        Debug.Log("connecting disconnect handler to events");
        disconnectedControllers = new List<int>();
        Debug.Log("ReInput players:" + ReInput.players);
        // The polling coroutine runs for the object's whole life, and it is what drives all the
        // reassignment logic.
        StartCoroutine(CheckForControllers());
        // The connect handler only logs; reconnects are picked up by the next poll instead.
        ReInput.ControllerConnectedEvent += OnControllerConnected;
    }
   
    private void OnDisable()
    {
        Debug.Log("disconnecting");

    }

    /// <summary>
    /// Runs once per second from CheckForControllers. If the MatchInfoHolder singleton is absent,
    /// _matchInfData keeps whatever value it had before, so the match state is only reset when the
    /// holder exists and returns null.
    /// </summary>
    private void UpdateControllerAssignements()
    {
        if (SingletonMB<MatchInfoHolder>.Instance != null)
        {
            Debug.Log("We have a match info holder");
            _matchInfData = SingletonMB<MatchInfoHolder>.Instance.GetMatchInfo();
            if (_matchInfData != null)
            {
                Debug.Log("We have match Info");
            }
            else
            {
                // Leaving a match clears the in-match lists, so the next match's players are
                // listed afresh.
                Debug.Log(" No Match info");
                playersListed = false;
                if (inGamePlayerInputIds.Count != 0)
                {
                    inGamePlayerInputIds.Clear();
                }

                if (inGamePlayerInputIdsWithMissingController.Count != 0)
                {
                    inGamePlayerInputIdsWithMissingController.Clear();
                }
            }
        }
        if (reInputPlayerControlledControllers == null)
        {
            reInputPlayerControlledControllers = new Dictionary<string, Controller>();
        }

        if (ctrlerToReinputPlayer == null)
        {
            ctrlerToReinputPlayer = new Dictionary<string, Player>();
        }
        // The dictionaries are created lazily above, because this can run before anything else has
        // touched them.
        if (_matchInfData != null && !playersListed )
        {
            Debug.Log("We are in game With the following players :");
            foreach (var matchInfDataPlayersInfo in _matchInfData.PlayersInfos)
            {
                Debug.Log("Player " + matchInfDataPlayersInfo.PlayerId.ToString() + " Reinput id " + matchInfDataPlayersInfo.InputId.ToString());
                if (matchInfDataPlayersInfo.InputId != -1)
                {
                    inGamePlayerInputIds.Add(matchInfDataPlayersInfo.InputId);
                }
            }
            playersListed = true;
        }

        foreach (var player in ReInput.players.Players)
        {
            foreach (var controller in player.controllers.Controllers)
            {
                // Key example: a controller named "Pad" with id 3 gives "Pad_3"; the same string
                // format is used everywhere a controller is looked up.
                var ctrlerKey = controller.name + "_" + controller.id.ToString();
                if (!ctrlerToReinputPlayer.ContainsKey(ctrlerKey ))
                {
                    // Only a controller's first owner is recorded; later moves to other players
                    // are not reflected unless the search coroutine rewrites the entry.
                    ctrlerToReinputPlayer.TryAdd(ctrlerKey, player); 
                    reInputPlayerControlledControllers.TryAdd(player.name, controller);
                    Debug.Log(ctrlerKey + "assigned to" + player.name);

                }
            }
            // A player with no controllers is treated as having lost one. For in-match players
            // this queues them for the search, starting it only if it is not already running.
            if (player.controllers.Controllers.Count() == 0 )
            {
                if (inGamePlayerInputIds.Contains(player.id) && !inGamePlayerInputIdsWithMissingController.Contains(player.id))
                {
                    Debug.Log("An ingame player has Lost his Controller");
                    inGamePlayerInputIdsWithMissingController.Add(player.id);
                    if (!lookingForControllersForIngamePlayers)
                    {
                        StartCoroutine(FindAnyControllerNotAssignedToIngamePlayer());
                    }
                }
                // The controller remembered for this player is marked lost once, so its return can
                // be matched by key later.
                if (reInputPlayerControlledControllers.ContainsKey(player.name))
                {
                    var combName = reInputPlayerControlledControllers[player.name].name + "_" + reInputPlayerControlledControllers[player.name].id;
                    if (!lostControllers.Contains(combName))
                    {
                        Debug.Log(player.name + " has lost a controller");
                        lostControllers.Add(combName);
                    }
                }
            }
        }

        // Outside a match, each connected controller that is both known and marked lost is offered
        // back to its recorded owner.
        if (_matchInfData == null)
        {
            foreach (var controller in ReInput.controllers.Controllers)
            {
                var ctrlerKey = controller.name + "_" + controller.id.ToString();
                if (ctrlerToReinputPlayer.ContainsKey(ctrlerKey) && lostControllers.Contains(ctrlerKey))
                {
                    Debug.Log(ctrlerKey + "is unassigned");
                    // If the owner already has another controller, the old mapping is dropped
                    // instead. That way the returning pad stays free and is treated like an
                    // unknown one on later polls.
                    if (ctrlerToReinputPlayer[ctrlerKey].controllers.Controllers.Count() != 0)
                    {
                        Debug.Log("player found another controller already , Abort");
                        ctrlerToReinputPlayer.Remove(ctrlerKey);
                        lostControllers.Remove(ctrlerKey);
                    }
                    else
                    {
                        // The true argument asks Rewired to take the controller away from any
                        // other player it is assigned to.
                        ctrlerToReinputPlayer[ctrlerKey].controllers.AddController(controller, true);
                        Debug.Log("Reassigned to" + ctrlerToReinputPlayer[ctrlerKey].name);
                        lostControllers.Remove(ctrlerKey);
                    }
                }

            }
        }

        
    }

    /// <summary>
    /// Guards against starting a second search coroutine while one is still draining the missing
    /// list.
    /// </summary>
    private bool lookingForControllersForIngamePlayers = false;
    /// <summary>
    /// Each pass checks every connected controller and takes one of three actions. A pad owned by a
    /// player outside the match is stolen for the first missing player once any button is pressed
    /// on it. A lost pad whose in-match owner is still missing is reattached without a button
    /// press. An unknown joystick is given to the first missing player on a button press.
    /// </summary>
    IEnumerator FindAnyControllerNotAssignedToIngamePlayer()
    {
        
        lookingForControllersForIngamePlayers = true;
        Debug.Log("Trying to find a controller for the player");
        // The loop ends, and the guard flag clears, once every missing player has been given a
        // controller.
        while (inGamePlayerInputIdsWithMissingController.Count != 0)
        {
            foreach (var controller in ReInput.controllers.Controllers)
            {
                var ctrlerKey= controller.name + "_" + controller.id.ToString();
                if (ctrlerToReinputPlayer.ContainsKey(ctrlerKey))
                {
                    var owningPlayer = ctrlerToReinputPlayer[ctrlerKey];
                    // Requiring a button press means only a pad someone is actually holding gets
                    // taken from a player outside the match.
                    if (!inGamePlayerInputIds.Contains(owningPlayer.id))
                    {
                        if (controller.GetAnyButton())
                        {
                            reInputPlayerControlledControllers.Remove(owningPlayer.name);
                            // Missing players are served first-in, first-out: the controller goes
                            // to index 0, which is then removed.
                            var missingInputPlayer = ReInput.players.GetPlayer(inGamePlayerInputIdsWithMissingController[0]);
                            reInputPlayerControlledControllers[missingInputPlayer.name] = controller;
                            ctrlerToReinputPlayer[ctrlerKey] = missingInputPlayer;
                            missingInputPlayer.controllers.AddController(controller, true);
                            inGamePlayerInputIdsWithMissingController.RemoveAt(0);
                            if (lostControllers.Contains(ctrlerKey))
                            {
                                lostControllers.Remove(ctrlerKey);
                            }
                            Debug.Log("Stole a controller from unused player");
                        }
                    }
                    else
                    {
                        // A returning pad goes back to its own in-match owner only if that owner
                        // is still waiting for it.
                        if (inGamePlayerInputIdsWithMissingController.Contains(owningPlayer.id) && lostControllers.Contains(ctrlerKey))
                        {
                            owningPlayer.controllers.AddController(controller, true);
                            lostControllers.Remove(ctrlerKey);
                            inGamePlayerInputIdsWithMissingController.Remove(owningPlayer.id);
                            Debug.Log("Reconnecting old controller");
                        }
                    }


                }
                else
                {
                    // Only joysticks count here, so keyboards and mice unknown to the dictionary
                    // are never handed to a missing player.
                    if (controller.type == ControllerType.Joystick && controller.GetAnyButton())
                    {
                        Debug.Log("Connecting new controller");
                        var missingInputPlayer = ReInput.players.GetPlayer(inGamePlayerInputIdsWithMissingController[0]);
                        reInputPlayerControlledControllers[missingInputPlayer.name] = controller;
                        ctrlerToReinputPlayer[ctrlerKey] = missingInputPlayer;
                        missingInputPlayer.controllers.AddController(controller, true); 
                        inGamePlayerInputIdsWithMissingController.RemoveAt(0);
                    }
                }

            }
            // Polls every 0.1 seconds, so GetAnyButton is sampled repeatedly while the player
            // presses a button.
            yield return new WaitForSeconds(0.1f);

        }
        lookingForControllersForIngamePlayers = false;

    }
    
    
    /// <summary>
    /// Waits a second before each update, so the first assignment pass runs one second after Awake.
    /// </summary>
    IEnumerator CheckForControllers()
    {
        Debug.Log("Starting controller check routine");
        while (true)
        {
            yield return new WaitForSeconds(1f);
            UpdateControllerAssignements();

        }
        
    }
    private void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("Connected devicce");
    }
    
    /// <summary>
    /// Records the id for every controller type before the joystick filter, and only then applies
    /// the once-per-frame check.
    /// </summary>
    private void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("heyooo");
        HandleControllerDisconnectWindows(args);

        if (args.controllerType != ControllerType.Joystick)
        {
            return;
        }

        if (_lastDisconnectFrame == Time.frameCount)
        {
            return;
        }
        _lastDisconnectFrame = Time.frameCount;
        
    }
    /// <summary>
    /// Adds the dropped id to disconnectedControllers and logs how many controllers each Rewired
    /// player has left.
    /// </summary>
    private void HandleControllerDisconnectWindows(ControllerStatusChangedEventArgs args)
    {
        disconnectedControllers.Add(args.controllerId);

        Debug.Log("oh no we dropped controller #" + args.controllerId);
        foreach (var player in ReInput.players.Players)
        {
            Debug.Log("player " + player.descriptiveName + " uses " + player.controllers.Controllers.Count().ToString() + "controller" );
        }
    }

    private IEnumerator OpenControllerAppletAtEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
    }
}
