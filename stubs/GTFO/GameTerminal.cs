// Stand-in for the game's (GTFO's) level generation and terminals: serial numbers, uplinks, the
// reactor, and the terminal's line editing and command interpreter.
using System;
using System.Collections.Generic;
using System.Linq;
using LevelGeneration;
using UnhollowerBaseLib;
using UnityEngine;

public static class SessionSeedRandom
{
    private static System.Random s_random = new System.Random(1);

    internal static void SetSeed(int seed) => s_random = new System.Random(seed);

    /// <summary>A whole number from min up to, not including, max; the tag names who draws it.</summary>
    public static int Range(int min, int max, string tag) => s_random.Next(min, max);
}

public static class SerialGenerator
{
    public static Il2CppStringArray m_ips = new Il2CppStringArray(new string[0]);
    public static Il2CppStringArray m_codeWords = new Il2CppStringArray(new[] { "alpha", "bravo", "cargo", "delta", "ember", "frost", "ghost", "haven", "ivory", "joker" });

    /// <summary>Draws the level's uplink addresses; the level's codes come from m_codeWords as it is built.</summary>
    public static void Generate()
    {
        var ips = new string[4];
        for (int i = 0; i < ips.Length; i++)
            ips[i] = string.Join(".", Enumerable.Range(0, 4).Select(_ => SessionSeedRandom.Range(1, 255, "IP")));
        m_ips = new Il2CppStringArray(ips);
    }
}

namespace LevelGeneration.Builder
{
    /// <summary>Builds an expedition's level from what SerialGenerator generated for it.</summary>
    public static class LevelBuilder
    {
        internal static LG_ComputerTerminal[] Build(uint levelLayout, int seed)
        {
            RundownManager.ActiveExpedition = new GameData.ExpeditionInTierData { LevelLayoutData = levelLayout };
            SessionSeedRandom.SetSeed(seed);
            Clock.ExpeditionProgressionTime = 0;
            SerialGenerator.Generate();
            LG_ComputerTerminalManager.s_terminals.Clear();
            var terminals = new LG_ComputerTerminal[2];
            for (uint i = 0; i < terminals.Length; i++)
            {
                var uplink = new TerminalUplinkPuzzle { TerminalUplinkIP = SerialGenerator.m_ips[(int)i], IsCorrupted = i == 1, CurrentRound = new TerminalUplinkRound { CorrectCode = DrawCode() } };
                terminals[i] = new LG_ComputerTerminal(i) { UplinkPuzzle = uplink };
                Console.WriteLine($"objective: terminal {i} {(uplink.IsCorrupted ? "corrupted uplink" : "uplink")} {uplink.TerminalUplinkIP}, round code {uplink.CurrentRound.CorrectCode}");
            }
            terminals[0].ConnectedReactor = new LG_Reactor { CurrentStateOverrideCode = DrawCode() };
            terminals[0].m_password = DrawCode();
            Console.WriteLine($"objective: reactor override code {terminals[0].ConnectedReactor.CurrentStateOverrideCode}");
            Console.WriteLine($"objective: terminal 0 password {terminals[0].m_password}");
            return terminals;
        }

        private static string DrawCode() => SerialGenerator.m_codeWords[SessionSeedRandom.Range(0, SerialGenerator.m_codeWords.Length, "CODE")].ToUpperInvariant();
    }
}

namespace LevelGeneration
{
    public enum TERM_Command
    {
        None,
        TerminalUplinkConnect,
        TerminalCorruptedUplinkConnect,
        TerminalUplinkVerify,
        TerminalCorruptedUplinkVerify,
        ReactorVerify,
        EnterSecurityCheckpointCode,
        TestUplink = TerminalUplinkConnect,
        CorruptedTestUplink = TerminalCorruptedUplinkConnect,
    }

    public class TerminalUplinkRound
    {
        public string CorrectCode;
    }

    public class TerminalUplinkPuzzle
    {
        internal bool IsCorrupted;

        public string TerminalUplinkIP;
        public bool Connected;
        public bool Solved;
        public TerminalUplinkRound CurrentRound;
    }

    public class LG_Reactor
    {
        public bool ReadyForVerification = true;
        public string CurrentStateOverrideCode;
    }

    public class LG_ComputerTerminal
    {
        internal readonly uint SyncID;
        internal readonly LG_TERM_PlayerInteracting m_stateInteracting;

        public string m_currentLine = "";
        public int m_caretBlinkOffsetFromEnd;
        public CellSoundPlayer m_sound = new CellSoundPlayer();
        public LG_ComputerTerminalCommandInterpreter m_command;
        public TerminalUplinkPuzzle UplinkPuzzle;
        public LG_Reactor ConnectedReactor;
        public string m_password;

        internal LG_ComputerTerminal(uint syncID)
        {
            SyncID = syncID;
            m_command = new LG_ComputerTerminalCommandInterpreter { m_terminal = this };
            m_stateInteracting = new LG_TERM_PlayerInteracting { m_terminal = this };
            LG_ComputerTerminalManager.s_terminals[syncID] = this;
        }

        public bool IsWaitingForAnyKeyInLinePause { get; internal set; }

        internal void AddOutput(string line) => Console.WriteLine("terminal: " + line);
    }

    /// <summary>The terminal while a player uses it: the line editing of each frame's input.</summary>
    public class LG_TERM_PlayerInteracting
    {
        internal const int MaxLineLength = 40;

        public LG_ComputerTerminal m_terminal;
        public bool m_allowStepBuffer = true;
        public bool m_allowMoveCaretLeftRight = true;
        public bool m_allowAutoComplete = true;
        public char[] m_forbiddenChars = { '`', '~' };

        /// <summary>The game's own input: typed characters, backspace and return, on lines under 40 characters.</summary>
        public void ParseInput()
        {
            foreach (char c in FocusStateManager.CurrentState == eFocusState.FPS ? Input.inputString : "")
            {
                int length = m_terminal.m_currentLine.Length;
                if (m_forbiddenChars.Contains(c))
                    return;
                if (c == '\b' && length > 0)
                    OnBack(false, length, length);
                else if (c == '\r')
                    OnReturn();
                else if (c != '\b' && length < MaxLineLength)
                    OnRegularInput(false, length, c);
            }
        }

        /// <summary>Removes the character before the caret, or the last one when the caret is at the end.</summary>
        public void OnBack(bool caretInLine, int caretIndex, int length)
        {
            var line = m_terminal.m_currentLine;
            if (!caretInLine && line.Length > 0)
                m_terminal.m_currentLine = line.Substring(0, line.Length - 1);
            else if (caretInLine && caretIndex > 0 && caretIndex <= line.Length)
                m_terminal.m_currentLine = line.Remove(caretIndex - 1, 1);
        }

        public void OnReturn()
        {
            var line = m_terminal.m_currentLine;
            m_terminal.m_currentLine = "";
            m_terminal.m_caretBlinkOffsetFromEnd = 0;
            m_terminal.m_command.EvaluateInput(line);
        }

        /// <summary>Puts the character, in upper case, at the caret, or at the end when the caret is there.</summary>
        public void OnRegularInput(bool caretInLine, int caretIndex, char c)
        {
            var line = m_terminal.m_currentLine;
            var text = char.ToUpperInvariant(c).ToString();
            m_terminal.m_currentLine = caretInLine ? line.Insert(Math.Min(caretIndex, line.Length), text) : line + text;
        }
    }

    public class LG_ComputerTerminalCommandInterpreter
    {
        private static readonly string[] s_commandWords = { "UPLINK_CONNECT", "UPLINK_VERIFY", "REACTOR_VERIFY", "ENTER_CODE" };
        private readonly List<string> m_history = new List<string>();
        private int m_historyIndex;

        public LG_ComputerTerminal m_terminal;

        /// <summary>The previous (backward) or next line of the history; past the newest, an empty line.</summary>
        public string StepBuffer(bool backward)
        {
            m_historyIndex = Math.Clamp(m_historyIndex + (backward ? -1 : 1), 0, m_history.Count);
            return m_historyIndex < m_history.Count ? m_history[m_historyIndex] : "";
        }

        /// <summary>Completes the line to the one command word that starts with it.</summary>
        public bool TryUpdateLineForAutoComplete(string line, ref string newLine)
        {
            var matches = s_commandWords.Where(word => line.Length > 0 && word.StartsWith(line, StringComparison.OrdinalIgnoreCase)).ToList();
            if (matches.Count != 1)
                return false;
            newLine = matches[0] + " ";
            return true;
        }

        /// <summary>Takes a submitted line: its command word and parameters are sent on to the terminal.</summary>
        internal void EvaluateInput(string line)
        {
            m_history.Add(line);
            m_historyIndex = m_history.Count;
            m_terminal.AddOutput("> " + line);
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return;
            bool corrupted = m_terminal.UplinkPuzzle?.IsCorrupted == true;
            var command = parts[0].ToUpperInvariant() switch
            {
                "UPLINK_CONNECT" => corrupted ? TERM_Command.TerminalCorruptedUplinkConnect : TERM_Command.TerminalUplinkConnect,
                "UPLINK_VERIFY" => corrupted ? TERM_Command.TerminalCorruptedUplinkVerify : TERM_Command.TerminalUplinkVerify,
                "REACTOR_VERIFY" => TERM_Command.ReactorVerify,
                "ENTER_CODE" => TERM_Command.EnterSecurityCheckpointCode,
                _ => TERM_Command.None,
            };
            if (command == TERM_Command.None)
                m_terminal.AddOutput(parts[0] + " is not a command");
            else
                LG_ComputerTerminalManager.WantToSendTerminalCommand(m_terminal.SyncID, command, line, parts.ElementAtOrDefault(1) ?? "", parts.ElementAtOrDefault(2) ?? "");
        }

        /// <summary>Hands a command that reached this terminal to the method that checks it.</summary>
        public void ReceiveCommand(TERM_Command cmd, string inputLine, string param1, string param2)
        {
            switch (cmd)
            {
                case TERM_Command.TerminalUplinkConnect:
                    TerminalUplinkConnect(param1, param2);
                    break;
                case TERM_Command.TerminalCorruptedUplinkConnect:
                    TerminalCorruptedUplinkConnect(param1, param2);
                    break;
                case TERM_Command.TerminalUplinkVerify:
                case TERM_Command.TerminalCorruptedUplinkVerify:
                    TerminalUplinkVerify(param1);
                    break;
                case TERM_Command.ReactorVerify:
                    var reactor = m_terminal.ConnectedReactor;
                    Answer("REACTOR_VERIFY", reactor != null && reactor.ReadyForVerification && Matches(param1, reactor.CurrentStateOverrideCode));
                    break;
                case TERM_Command.EnterSecurityCheckpointCode:
                    Answer("ENTER_CODE", Matches(param1, m_terminal.m_password));
                    break;
            }
        }

        public void TerminalUplinkConnect(string param1, string param2) => UplinkConnect(param1, false);

        public void TerminalCorruptedUplinkConnect(string param1, string param2) => UplinkConnect(param1, true);

        private void UplinkConnect(string address, bool corrupted)
        {
            var uplink = m_terminal.UplinkPuzzle;
            bool accepted = uplink != null && uplink.IsCorrupted == corrupted && Matches(address, uplink.TerminalUplinkIP);
            if (accepted)
                uplink.Connected = true;
            Answer("UPLINK_CONNECT", accepted);
        }

        private void TerminalUplinkVerify(string code)
        {
            var uplink = m_terminal.UplinkPuzzle;
            bool accepted = uplink != null && uplink.Connected && !uplink.Solved && Matches(code, uplink.CurrentRound.CorrectCode);
            if (accepted)
                uplink.Solved = true;
            Answer("UPLINK_VERIFY", accepted);
        }

        private static bool Matches(string typed, string expected) => expected != null && string.Equals(typed, expected, StringComparison.OrdinalIgnoreCase);

        private void Answer(string commandWord, bool accepted) => m_terminal.AddOutput($"{commandWord} {(accepted ? "accepted" : "refused")}");
    }

    public static class LG_ComputerTerminalManager
    {
        internal static readonly Dictionary<uint, LG_ComputerTerminal> s_terminals = new Dictionary<uint, LG_ComputerTerminal>();

        /// <summary>Sends a command to its terminal as the network would: the parameters arrive in lower case.</summary>
        public static void WantToSendTerminalCommand(uint terminalID, TERM_Command command, string inputString, string param1, string param2)
        {
            if (s_terminals.TryGetValue(terminalID, out var terminal))
                terminal.m_command.ReceiveCommand(command, inputString, param1?.ToLowerInvariant(), param2?.ToLowerInvariant());
        }
    }
}
