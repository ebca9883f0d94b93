using System;
using System.Diagnostics;
using System.IO;

/// <summary>Starts the game stand-in in a new game folder with the given plug-ins and feeds it commands.</summary>
public static class GameRun
{
    public static readonly string[] All = { "AccuracyShow", "ConnectIPV6", "DistancedInteract", "ComplicatedPassword", "RunHorseLight" };

    /// <summary>A new game folder holding the plug-ins' DLLs in BepInEx/plugins.</summary>
    public static string Folder(params string[] plugins)
    {
        var folder = Directory.CreateTempSubdirectory("gtfo-").FullName;
        var pluginPath = Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "plugins")).FullName;
        foreach (var plugin in plugins)
            File.Copy(Path.Combine(AppContext.BaseDirectory, plugin + ".dll"), Path.Combine(pluginPath, plugin + ".dll"));
        return folder;
    }

    /// <summary>Everything the game prints for the commands, one a line, until its input ends.</summary>
    public static string Play(string folder, params string[] commands)
    {
        var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            WorkingDirectory = folder,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GTFO.dll"));
        using var game = Process.Start(start);
        game.StandardInput.Write(string.Join("\n", commands) + "\n");
        game.StandardInput.Close();
        var output = game.StandardOutput.ReadToEnd();
        game.WaitForExit();
        return output.Replace("\r\n", "\n");
    }

    public static string Play(string[] plugins, params string[] commands) => Play(Folder(plugins), commands);
}
