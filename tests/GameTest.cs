using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game's state is static (the scene, PlayerPrefs, singletons): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game through the host on a data folder of its own, with the default settings,
/// and reads what the host prints.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Directory.CreateTempSubdirectory("game-test-").FullName;
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Environment.SetEnvironmentVariable("GAME_ACCOUNT", null);
        Environment.SetEnvironmentVariable("GAME_NETWORK", null);
        Console.SetOut(output);
        Host.Boot();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(DataDir, true);
    }

    /// <summary>Runs host commands and returns what they printed.</summary>
    protected string Run(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string command in commands) Host.Run(command);
        return output.ToString().Substring(start);
    }

    /// <summary>Everything printed since the game started.</summary>
    protected string Printed => output.ToString();

    /// <summary>Quits and starts again on the same data folder.</summary>
    protected void Restart()
    {
        Run("quit");
        Host.Boot();
    }

    protected static Manager Game => Manager.Instance;
    protected static MyObject Data => MyObject.myChar;
    protected static bool Shown(string name) => GameObject.Find(name) != null;
    protected static string TextOf(string name) => GameObject.Find(name).GetComponent<Text>().text;

    /// <summary>The next column's slot of the given colour, by its child name.</summary>
    protected static string SlotOf(int colour)
    {
        Transform column = GameObject.Find("Block_" + Game.blockCount).transform;
        return new[] { "top2", "top", "middle", "bottom", "bottom2" }
            .First(n => column.FindChild(n) != null && column.FindChild(n).GetComponent<Block>().Type == colour);
    }

    /// <summary>Brings the target colour (or another one) onto the landing line in button mode, jumps and lands.</summary>
    protected void Jump(bool rightColour = true)
    {
        Transform column = GameObject.Find("Block_" + Game.blockCount).transform;
        string slot = rightColour ? SlotOf(Game.startNum) : new[] { "top", "middle", "bottom" }.First(n => column.FindChild(n).GetComponent<Block>().Type != Game.startNum);
        string move = slot == "top" || slot == "top2" ? "click Down_Btn" : "click Up_Btn";
        int steps = slot == "middle" ? 0 : slot.EndsWith("2") ? 2 : 1;
        for (int i = 0; i < steps; i++) Run(move);
        Run("click Move_Btn", "wait 0.5");
    }

    /// <summary>Starts the host program itself on this data folder, feeds it the input and returns its output.</summary>
    protected string RunProgram(string input, string account = null)
    {
        var start = new ProcessStartInfo("dotnet", typeof(Host).Assembly.Location)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        start.Environment["GAME_DATA_DIR"] = DataDir;
        if (account != null) start.Environment["GAME_ACCOUNT"] = account;
        using Process process = Process.Start(start);
        process.StandardInput.Write(input);
        process.StandardInput.Close();
        string text = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return text;
    }
}
