// Stand-in for GTFO.exe started with BepInEx: loads the plug-ins from BepInEx/plugins, then turns
// each line of standard input into a game event and prints what a player would see change.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using BepInEx.IL2CPP;
using CellMenu;
using Gear;
using LevelGeneration;
using LevelGeneration.Builder;
using Player;
using SNetwork;
using TMPro;
using UnityEngine;
using Weapon;

[assembly: InternalsVisibleTo("Tests")]

public static class Program
{
    public static void Main()
    {
        IL2CPPChainloader.Instance.Execute();
        var game = new Game();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!string.IsNullOrWhiteSpace(line) && !line.TrimStart().StartsWith("#"))
                game.Run(line.TrimStart());
        }
    }
}

internal class Game
{
    private const float FrameSeconds = 1f / 60;
    private readonly PlayerAgent _localAgent = new PlayerAgent { IsLocallyOwned = true };
    private readonly PlayerAgent _remoteAgent = new PlayerAgent();
    private readonly Collider _enemy = new GameObject("Enemy", typeof(Collider), typeof(EnemyRagdollBodyData)).GetComponent<Collider>();
    private readonly Collider _wall = new GameObject("Wall", typeof(Collider)).GetComponent<Collider>();
    private readonly CM_PageRundown_New _rundown = new GameObject("CM_PageRundown_New").AddComponent<CM_PageRundown_New>();
    private readonly SNet_Core_STEAM _core = new SNet_Core_STEAM();
    private readonly PlayerInteraction _interaction;
    private readonly Interact_Timed _timed = new GameObject("Timed Interaction").AddComponent<Interact_Timed>();
    private readonly Dictionary<TextMeshPro, string> _shownTexts = new Dictionary<TextMeshPro, string>();
    private LG_ComputerTerminal[] _terminals;
    private LG_ComputerTerminal _terminal;
    private string _shownNickname, _shownLine;

    public Game()
    {
        GuiManager.Setup();
        _interaction = new PlayerInteraction { m_owner = _localAgent };
        _timed.SetActive(true);
        ShowChanges(false);
    }

    /// <summary>
    /// The game runs frames on its own, but here time passes only in the frames that wait, shoot,
    /// type, key and hold run. Rundown, level, join and away act at once, with no Update before
    /// their changes are printed.
    /// </summary>
    public void Run(string line)
    {
        int space = line.IndexOf(' ');
        string word = space < 0 ? line : line.Substring(0, space), rest = space < 0 ? "" : line.Substring(space + 1);
        var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (word)
            {
                case "rundown":
                    _rundown.PlaceRundown();
                    break;
                case "level" when args.Length is 1 or 2 && uint.TryParse(args[0], out var layout) && int.TryParse(args.ElementAtOrDefault(1) ?? "1", out var seed):
                    _terminals = LevelBuilder.Build(layout, seed);
                    _terminal = null;
                    break;
                case "join":
                    _core.CreateLocalPlayer();
                    break;
                case "wait" when args.Length == 1 && float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) && seconds >= 0:
                    Wait(seconds);
                    break;
                case "shoot" when args.Length > 0 && args.All(ray => ray is "hit" or "miss" or "remote"):
                    Frame(FrameSeconds, () =>
                    {
                        foreach (var ray in args)
                            BulletWeapon.BulletHit(new WeaponHitData { rayHit = new RaycastHit { collider = ray == "miss" ? _wall : _enemy }, owner = ray == "remote" ? _remoteAgent : _localAgent }, true);
                    });
                    break;
                case "terminal" when _terminals == null:
                    Console.WriteLine("no level: start one with level ID");
                    break;
                case "terminal" when args.Length == 1 && int.TryParse(args[0], out var number) && number >= 0 && number < _terminals.Length:
                    _terminal = _terminals[number];
                    break;
                case "type" or "key" when _terminal == null:
                    Console.WriteLine("no terminal in use: use one with terminal N");
                    break;
                case "type":
                    Frame(FrameSeconds, () => TerminalInput(rest, KeyCode.None, InputAction.None));
                    break;
                case "key" when Keys.TryGetValue(rest, out var key):
                    Frame(FrameSeconds, () => TerminalInput(key.text, key.code, key.action));
                    break;
                case "hold":
                    _timed.m_inViewAndReach = true;
                    _localAgent.m_holdingInteract = true;
                    Frame(FrameSeconds);
                    break;
                case "away":
                    _timed.m_inViewAndReach = false;
                    break;
                case "rundown" or "level" or "join" or "wait" or "shoot" or "terminal" or "key":
                    Console.WriteLine($"bad argument: {line}");
                    break;
                default:
                    Console.WriteLine($"unknown command: {word}");
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine($"[Error  :      Game] {e}");
        }
        ShowChanges(true);
    }

    private static readonly Dictionary<string, (string text, KeyCode code, InputAction action)> Keys = new Dictionary<string, (string, KeyCode, InputAction)>
    {
        ["up"] = ("", KeyCode.None, InputAction.Terminal_StepBackward_UpArrow),
        ["down"] = ("", KeyCode.None, InputAction.Terminal_StepForward_DownArrow),
        ["left"] = ("", KeyCode.None, InputAction.Terminal_MoveLeft),
        ["right"] = ("", KeyCode.None, InputAction.Terminal_MoveRight),
        ["delete"] = ("", KeyCode.None, InputAction.Terminal_Delete),
        ["tab"] = ("", KeyCode.Tab, InputAction.None),
        ["backspace"] = ("\b", KeyCode.None, InputAction.None),
        ["enter"] = ("\r", KeyCode.None, InputAction.None),
    };

    private void TerminalInput(string text, KeyCode code, InputAction action)
    {
        Input.inputString = text;
        Input.s_keyDown = code;
        InputMapper.s_pressed = action;
        _terminal.m_stateInteracting.ParseInput();
        Input.inputString = "";
        Input.s_keyDown = KeyCode.None;
        InputMapper.s_pressed = InputAction.None;
    }

    /// <summary>Frames in real time until the seconds have passed.</summary>
    private void Wait(float seconds)
    {
        var clock = Stopwatch.StartNew();
        double last = 0;
        // A wait of 0 runs no frame. Each frame sleeps a fixed 16 ms rather than however long a
        // game frame takes, and the last delta is cut short so that the deltas add up to the
        // seconds asked.
        while (last < seconds)
        {
            Thread.Sleep((int)(FrameSeconds * 1000));
            double now = Math.Min(clock.Elapsed.TotalSeconds, seconds);
            Frame((float)(now - last));
            last = now;
        }
    }

    /// <summary>One frame: the clock moves, the frame's input acts, then every update runs.</summary>
    private void Frame(float delta, Action input = null)
    {
        Clock.Delta = delta;
        Clock.ExpeditionProgressionTime += delta;
        input?.Invoke();
        MonoBehaviour.UpdateAll();
        _core.SNetUpdate();
        _interaction.UpdateWorldInteractions();
        ShowChanges(true);
    }

    /// <summary>Prints each visible HUD text, the nickname and the terminal's line where they changed.</summary>
    private void ShowChanges(bool print)
    {
        foreach (var text in GameObject.s_all.Where(o => o.activeInHierarchy).SelectMany(o => o.m_components.OfType<TextMeshPro>()))
        {
            if (_shownTexts.TryGetValue(text, out var shown) && shown == text.text)
                continue;
            _shownTexts[text] = text.text;
            var position = text.transform.position;
            if (print)
                Console.WriteLine(FormattableString.Invariant($"hud: {text.text} @ ({position.x:0.##}, {position.y:0.##})"));
        }
        if (SNet.LocalPlayer?.NickName is { } nickname && nickname != _shownNickname)
            Console.WriteLine("nickname: " + (_shownNickname = nickname));
        if (_terminal != null && _terminal.m_currentLine != _shownLine)
            Console.WriteLine("terminal> " + (_shownLine = _terminal.m_currentLine));
    }
}
