/*
 * Parses and runs host console commands, each given as a name plus an optional text argument, and
 * replies through the HostConsole on the same GameObject. Init_ConsoleCommand matches the name
 * against each command in turn. A match either logs a reply, changes server or client state, or
 * starts the ShutDown_Countdown coroutine. The _isEmittingShutdown flag is shared by the
 * countdown, the cancelsd command and Update, and it keeps a second countdown from starting while
 * one runs. Awake must run before any command, because every branch uses the cached console.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Mirror;

public class ConsoleCommandManager : MonoBehaviour
{
    HostConsole _hostConsole;

    void Awake()
    {
        // A HostConsole component is required on this same GameObject, or every command fails on a
        // null reference.
        _hostConsole = GetComponent<HostConsole>();
    }

    /// <summary>
    /// True only while a countdown coroutine is active. It is set when the countdown begins and
    /// cleared when the countdown finishes, is cancelled, or the server stops.
    /// </summary>
    bool _isEmittingShutdown = false;

    void Update()
    {
        /// <summary>
        ///     In the event the server is shut down prematurely by other means, this will stop any active shutdown coroutines to free it.
        /// </summary>
        if (!NetworkServer.active)
        {
            // This runs on every frame the server is inactive. It stops every coroutine started on
            // this component, not only the countdown.
            StopAllCoroutines();

            _isEmittingShutdown = false;
        }
    }

    public void Init_ConsoleCommand(string _name, string _output)
    {
        int _valueOutput = -1;
        int.TryParse(_output, out _valueOutput);

        bool _resultCheck = int.TryParse(_output, out _valueOutput);

        // A failed parse forces the value to -1. An argument such as "abc", or no argument at all,
        // therefore reads as -1: shutdown then disconnects at once and kick rejects it as invalid
        // output.
        if (!_resultCheck)
        {
            _valueOutput = -1;
        }

        string _invalidCmdReply = "'/" + _name + "' is invalid command.";
        string _invalidOutput = "Invalid output.";

        // Names are compared exactly and case-sensitively, so "Help" falls through to the
        // invalid-command reply at the end.
        if (_name == "help") //display commands list
        {
            string _cmds = "Commands: " + '\n';
            _cmds += "/shutdown - shuts down the server. Add a number output to apply a countdown. (ex: /shutdown 5)" + '\n';
            _cmds += "/cancelsd - cancels an ongoing server shutdown counter. Must have a countdown going." + '\n';
            _cmds += "/starthost - initalizes the server. Server instance must be shut down to initalize." + '\n';
            _cmds += "/kick - kicks a connected client. Must have a output of the connection ID number. (ex: /kick 2)" + '\n';
            _cmds += "/ban - same as kick, but also bans the client's address from connecting to the server. (ex: /ban 2)" + '\n';
            _cmds += "/clients - displays all clients that are connected to the server with Connnection IDs." + '\n';
            _cmds += "/maplist - displays all loaded map instances on the server." + '\n';
            _cmds += "/savelog - saves an audit log file from the server session to the game build directory." + '\n';
            _cmds += "/clear - clears console log.";

            _hostConsole.New_LogMessage(_cmds);

            return;
        }

        if (_name == "shutdown")
        {
            // A positive number starts a countdown of that many seconds. Zero, a negative number
            // or a missing argument shuts down at once, even while a countdown is running.
            if (_valueOutput > 0)
            {
                // Only one countdown may run at a time. A second numbered /shutdown is refused and
                // does not restart the timer.
                if (!_isEmittingShutdown)
                {
                    StartCoroutine(ShutDown_Countdown(_valueOutput));
                }
                else
                {
                    _hostConsole.New_LogMessage("Server already undergoing shutdown phase.");
                }
            }
            else
            {
                _hostConsole.Init_ServerDisconnect();
            }

            return;
        }

        if (_name == "cancelsd")
        {
            if (!_isEmittingShutdown)
            {
                _hostConsole.New_LogMessage("Server is not undergoing a shutdown.");
            }
            else
            {
                // The cancellation is announced before the coroutine is stopped. The flag is then
                // cleared so that a later /shutdown can start a new countdown.
                _hostConsole.Init_ServerMessage("Server shutdown cancelled.");

                StopAllCoroutines();
                _isEmittingShutdown = false;
            }

            return;
        }

        if (_name == "starthost")
        {
            if (NetworkServer.active)
            {
                _hostConsole.New_LogMessage("Server is already running.");

                return;
            }

            AtlyssNetworkManager._current.StartServer();

            return;
        }

        if (_name == "kick")
        {
            if (_output == string.Empty)
            {
                _hostConsole.New_LogMessage(_invalidOutput);
                return;
            }

            if (_valueOutput < 0)
            {
                _hostConsole.New_LogMessage(_invalidOutput);
                return;
            }

            // This checks the server's connection table first. The search below matches the number
            // against each peer entry's _dataID, not against the table.
            if (NetworkServer.connections.Count <= 0)
            {
                _hostConsole.New_LogMessage("There are no connected clients.");
                return;
            }

            for (int i = 0; i < _hostConsole._peerListEntries.Count; i++)
            {
                if (_hostConsole._peerListEntries[i]._dataID == _valueOutput)
                {
                    string _kickMessage = _hostConsole._peerListEntries[i]._peerPlayer._nickname + " was kicked from the server.";

                    ServerMessage _message = new ServerMessage
                    {
                        servMsg = _kickMessage,
                    };

                    // The notice goes to every client before the disconnect. Logging, the
                    // disconnect and removal of the peer list entry follow in that order.
                    NetworkServer.SendToAll(_message, Channels.Reliable, false);

                    _hostConsole.New_LogMessage(string.Format("Kicked connectionID {0}.", _valueOutput));

                    // This indexes the connection table directly with the same number, so a
                    // matching entry's _dataID is expected to equal its connection ID.
                    NetworkServer.connections[_valueOutput].Disconnect();

                    HostConsole._current.Destroy_PeerListEntry(_hostConsole._peerListEntries[i]._dataID);
                    return;
                }
            }

            _hostConsole.New_LogMessage(string.Format("connectionID {0} does not exist.", _valueOutput));

            return;
        }

        if (_name == "ban")
        {
            if (_output == string.Empty)
            {
                _hostConsole.New_LogMessage(_invalidOutput);
                return;
            }

            // The address is recorded only if the connection ID exists. The command then reuses
            // the kick branch with the same argument, which does the validation, notice,
            // disconnect and list removal. For example, "/ban 99" with no connection 99 records
            // nothing, and kick then reports the failure.
            if (NetworkServer.connections.TryGetValue(_valueOutput, out NetworkConnectionToClient _bannedConn)) AtlyssNetworkManager._current._bannedAddresses.Add(_bannedConn.address);
            Init_ConsoleCommand("kick", _output);
            return;
        }

        if (_name == "clients")
        {
            if (NetworkServer.connections.Count <= 0)
            {
                _hostConsole.New_LogMessage("There are no connected clients.");
                return;
            }

            // The count comes from the peer list entries rather than from
            // NetworkServer.connections, so it can differ from the connection count checked just
            // above.
            _hostConsole.New_LogMessage(string.Format("{0} connected clients found.", _hostConsole._peerListEntries.Count));

            for (int i = 0; i < _hostConsole._peerListEntries.Count; i++)
            {
                // Each line is the peer entry's label, for example "[connID: 2] Rook ".
                string _idName = _hostConsole._peerListEntries[i]._dataNameText.text ?? "";

                _hostConsole.New_LogMessage(_idName);
            }

            return;
        }

        if (_name == "maplist")
        {
            if (_hostConsole._instanceListEntries.Count <= 0)
            {
                _hostConsole.New_LogMessage("There are no loaded map instances.");
                return;
            }

            _hostConsole.New_LogMessage(string.Format("{0} map instances found.", _hostConsole._instanceListEntries.Count));

            for (int i = 0; i < _hostConsole._instanceListEntries.Count; i++)
            {
                string _idName = _hostConsole._instanceListEntries[i]._dataNameText.text ?? "";

                _hostConsole.New_LogMessage(_idName);
            }

            return;
        }

        if (_name == "savelog")
        {
            _hostConsole.Save_AuditFile();

            return;
        }

        if (_name == "clear")
        {
            _hostConsole.Clear_Log();
            // Both the in-game log and the process's standard console window are cleared.
            Console.Clear();

            return;
        }

        // Reached only when no command name matched.
        _hostConsole.New_LogMessage(_invalidCmdReply);
    }

    /// <summary>
    /// Counts down once per second from _timer, then disconnects the server. With 5, it announces
    /// the set timer, waits one second, then announces 5, 4, 3, 2, 1 and 0 a second apart, and
    /// disconnects about seven seconds after starting. Above 10, only multiples of 10 are
    /// announced: a timer of 25 speaks at 20, then every second from 10 down to 0.
    /// </summary>
    IEnumerator ShutDown_Countdown(int _timer)
    {
        _isEmittingShutdown = true;

        int _currentTimer = _timer;

        _hostConsole.Init_ServerMessage(string.Format("The server will be shutting down soon (Set Timer: {0}).", _currentTimer));

        yield return new WaitForSeconds(1);

        do
        {
            // The flag is checked on every tick, so clearing it ends the countdown at the next
            // second.
            if (!_isEmittingShutdown)
            {
                yield break;
            }

            if (_currentTimer <= 10)
            {
                _hostConsole.Init_ServerMessage(string.Format("Server shut down in {0} seconds...", _currentTimer));
            }
            else
            {
                if(_currentTimer % 10 == 0)
                {
                    _hostConsole.Init_ServerMessage(string.Format("Server shut down in {0} seconds...", _currentTimer));
                }
            }

            _currentTimer--;

            yield return new WaitForSeconds(1);
        }
        while (_currentTimer > -1);

        // This is checked again after the final wait, so a cancel during the last second still
        // prevents the disconnect.
        if (!_isEmittingShutdown)
        {
            yield break;
        }

        _hostConsole.Init_ServerDisconnect();
        _isEmittingShutdown = false;
    }
}
