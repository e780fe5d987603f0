using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GTFO_log_reader;

public class LogReaderTests
{
    static readonly string Stubs = Path.Combine(AppContext.BaseDirectory, "stubs");
    static readonly string SampleLog = Directory.GetFiles(Stubs, "*NICKNAME_NETSTATUS*").Single();

    // A new working folder where the game's stand-in has written its log, as a user starts it.
    static string StartGame()
    {
        string dir = Directory.CreateTempSubdirectory("gtfo").FullName;
        Process.Start(new ProcessStartInfo("bash", $"\"{Path.Combine(Stubs, "gtfo.sh")}\"") { WorkingDirectory = dir }).WaitForExit();
        return dir;
    }

    static void SetConfig(string onlySpecificZone, string specificZones)
    {
        Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        // Clear first: adding a key that is still present would not replace its old value, so a
        // stale setting could leak in from an earlier test.
        config.AppSettings.Settings.Clear();
        config.AppSettings.Settings.Add("OnlySpecificZone", onlySpecificZone);
        config.AppSettings.Settings.Add("SpecificZones", specificZones);
        config.Save();
        // The saved file is not reread until the section is refreshed, so GetConfig would
        // otherwise see the previous values.
        ConfigurationManager.RefreshSection("appSettings");
    }

    [Fact]
    public void KeysOfTheLastDropOnly()
    {
        List<string> data = GetData.GetLogData(SampleLog);
        int lastDropIndex = GetData.GetLastDropIndex(data);

        var (bulkNames, bulkZones, bulkRis) = Analyzer.GetKey(data, lastDropIndex, true);
        var (names, zones, ris) = Analyzer.GetKey(data, lastDropIndex, false);

        Assert.Equal(["BULKHEAD_KEY_522"], bulkNames);
        Assert.Equal([51], bulkZones);
        Assert.Equal([9], bulkRis);
        Assert.Equal(["KEY_WHITE_259", "KEY_BLUE_731"], names);
        Assert.Equal([3, 51], zones);
        Assert.Equal([17, 4], ris);
    }

    [Fact]
    public void WithNoDropLineTheWholeLogIsRead()
    {
        List<string> data = GetData.GetLogData(SampleLog).Where(line => !line.Contains("SelectActiveExpedition :")).ToList();

        Assert.Equal(0, GetData.GetLastDropIndex(data));
        // Index 0 lets KEY_RED_104, which comes before the removed drop line, be read too.
        Assert.Equal(["KEY_RED_104", "KEY_WHITE_259", "KEY_BLUE_731"], Analyzer.GetKey(data, 0, false).Item1);
    }

    [Fact]
    public void FindsTheGamesLogOrReportsTheGameNotRunning()
    {
        string before = Directory.GetCurrentDirectory();
        try
        {
            // The current directory is shared by the whole process, so it is restored in finally.
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("nogame").FullName);
            Assert.Equal((null, 1), GetData.GetFileName());

            Directory.SetCurrentDirectory(StartGame());
            string folder = Directory.GetDirectories(".").Single();
            // An empty Player.log in the same folder must not be picked instead of the game's log.
            File.WriteAllText(Path.Combine(folder, "Player.log"), "");
            var (file, error) = GetData.GetFileName();
            Assert.Equal(0, error);
            Assert.Equal(Path.GetFileName(SampleLog), Path.GetFileName(file));
            Assert.Equal(File.ReadAllLines(SampleLog), GetData.GetLogData(file));

            File.Delete(file);
            Assert.Equal((null, 1), GetData.GetFileName());
            Assert.Null(GetData.GetLogData(file));
        }
        finally
        {
            Directory.SetCurrentDirectory(before);
        }
    }

    [Fact]
    public void ConfigChoosesZonesOrFallsBackToEveryZone()
    {
        SetConfig("true", "3 51");
        var (only, zones, error) = GetData.GetConfig();
        Assert.Equal((true, 0), (only, error));
        Assert.Equal([3, 51], zones);

        SetConfig("false", "3");
        Assert.Equal((false, null, 0), GetData.GetConfig());

        // A flag that is not a boolean, a zone that is not a number and an empty zone list each
        // fall back to every zone with error 1.
        foreach (var (onlySpecificZone, specificZones) in new[] { ("yes", "3"), ("true", "3 x"), ("true", "") })
        {
            SetConfig(onlySpecificZone, specificZones);
            Assert.Equal((false, null, 1), GetData.GetConfig());
        }
    }

    // Main as a user starts it: the built program beside its config, run where the game writes its log.
    [Fact]
    public void ListsOnlyTheChosenZoneAndRefreshesOnEnter()
    {
        string game = StartGame();
        // The program finds the log from its working directory, so it runs from the game folder
        // with its own assemblies beside it.
        foreach (string file in Directory.GetFiles(AppContext.BaseDirectory).Where(file => Path.GetFileName(file).StartsWith("GTFO_log_reader.") || Path.GetFileName(file).StartsWith("System.")))
        {
            File.Copy(file, Path.Combine(game, Path.GetFileName(file)));
        }
        File.WriteAllText(Path.Combine(game, "GTFO_log_reader.dll.config"),
            "<configuration><appSettings><add key=\"OnlySpecificZone\" value=\"true\" /><add key=\"SpecificZones\" value=\"3\" /></appSettings></configuration>");

        using Process program = Process.Start(new ProcessStartInfo("dotnet", "GTFO_log_reader.dll")
            { WorkingDirectory = game, RedirectStandardInput = true, RedirectStandardOutput = true });
        try
        {
            string[] pass = ["config Loaded", "Searching ZONE_3", "BULKHEAD KEY", "COLOR KEY"];
            // Only zone 3 is chosen, so KEY_BLUE_731 in zone 51 is left out.
            Assert.Equal([.. pass, "ZONE_3 RI : 17 NAME : KEY_WHITE_259"], ReadPass(program));

            // These lines form a newer drop, so the next pass must list only its key.
            File.AppendAllLines(Directory.GetFiles(game, "*NICKNAME_NETSTATUS*", SearchOption.AllDirectories).Single(), [
                "21:02:11.400 - SelectActiveExpedition : Selected! TierB 1",
                "21:02:20.133 - CreateKeyItemDistribution, keyItem: PublicName: KEY_GREEN_88 SpawnedItem: KeyItem",
                "21:02:20.134 - TryGetExistingGenericFunctionDistributionForSession, foundDist in zone: ZONE3 function: ResourceContainerWeak available: 20 randomValue: 0.33 ri: 5 had weight: 25001"]);
            program.StandardInput.WriteLine();
            Assert.Equal([.. pass, "ZONE_3 RI : 5 NAME : KEY_GREEN_88"], ReadPass(program));
        }
        finally
        {
            // The program keeps waiting for Enter, so it is ended here even when an assertion
            // fails.
            program.Kill();
        }
    }

    // One pass of the output up to its time in ms, with runs of spaces made one and blank lines left out.
    static string[] ReadPass(Process program)
    {
        Task<string[]> pass = Task.Run(() =>
        {
            List<string> lines = new List<string>();
            string line;
            // A line ending in " ms" closes a pass; null means the output has closed.
            while ((line = program.StandardOutput.ReadLine()) != null && !line.EndsWith(" ms"))
            {
                // Runs of spaces are collapsed so column padding in the output does not matter.
                lines.Add(string.Join(' ', line.Split(' ', StringSplitOptions.RemoveEmptyEntries)));
            }
            return lines.Where(l => l != "").ToArray();
        });
        // ReadLine blocks on a silent program, so reading runs on a task and a hang fails after a
        // minute instead of stalling the run.
        Assert.True(pass.Wait(TimeSpan.FromMinutes(1)), "no pass printed its time");
        return pass.Result;
    }
}
