/*
 * Runs a console loop. Each pass reloads config, reads the NETSTATUS log, finds where the last
 * expedition started, extracts the bulkhead and color keys after that point, and prints them,
 * optionally filtered to configured zones. The static fields hold the latest pass's results and
 * are overwritten every pass. After printing, or after a file error, it waits for Enter, clears
 * the screen and starts over, so each Enter rereads the log from scratch.
 */
using System.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;


namespace GTFO_log_reader;


internal class Program
{
    /// <summary>
    /// After a config error GetConfig returns false here and null zones, so every key prints.
    /// </summary>
    static bool onlySpecificZone;
    static List<int> specificZones;
    static int ErrorWhileReadingConfig;

    static string NetStatusFile;
    static int ErrorWhileGetFilename;

    static List<string> data;

    static int lastDropIndex;

    // color
    static List<string> KeyNames = new List<string>();
    static List<int> KeyZones = new List<int>();
    static List<int> KeyRis = new List<int>();

    // bulk
    static List<string> BulkKeyNames = new List<string>();
    static List<int> BulkKeyZones = new List<int>();
    static List<int> BulkKeyRis = new List<int>();


    
    static void Main(string[] args)
    {
        Stopwatch stopwatch = new Stopwatch();

        while (true)
        {
            // Reset then Start times each pass alone. The elapsed time is printed before the wait
            // for Enter, so the wait is not counted.
            stopwatch.Reset();
            stopwatch.Start();

            (onlySpecificZone, specificZones, ErrorWhileReadingConfig) = GetData.GetConfig();
            switch (ErrorWhileReadingConfig)
            {
                case 0:
                    Console.WriteLine("config Loaded");
                    break;
                case 1:
                    Console.WriteLine("error while loading config");
                    Console.WriteLine("every config set as default");
                    break;
            }
            

            (NetStatusFile, ErrorWhileGetFilename) = GetData.GetFileName();
            switch (ErrorWhileGetFilename)
            {
                case 0:
                    // no error
                    break;
                case 1:
                    // error
                    Console.WriteLine("error");
                    Console.WriteLine("failed to get file name");
                    Console.WriteLine("maybe the gtfo is not running");
                    Console.WriteLine("press \"ENTER\" to refresh");
                    Console.ReadLine();
                    Console.Clear();
                    // continue skips the rest of the pass, and the next pass reloads config and
                    // retries the file lookup.
                    continue;
            }


            data = GetData.GetLogData(NetStatusFile);
            if (data == null)
            {
                // error
                Console.WriteLine("error while reading logfile");
                Console.WriteLine("press \"ENTER\" to refresh");
                Console.ReadLine();
                Console.Clear();
                continue;
            }


            // Both GetKey calls start at this index, so keys from earlier expeditions in the same
            // log are left out.
            lastDropIndex = GetData.GetLastDropIndex(data);


            // color key
            (KeyNames, KeyZones, KeyRis) = Analyzer.GetKey(data, lastDropIndex, false);

            // bulk key
            (BulkKeyNames, BulkKeyZones, BulkKeyRis) = Analyzer.GetKey(data, lastDropIndex, true);

            // specific zone
            if (onlySpecificZone == true)
            {
                Console.Write("Searching ");
                foreach (int zone in specificZones)
                {
                    Console.Write($"ZONE_{zone} ");
                }
                Console.WriteLine();
            }
            else
            {
                Console.WriteLine("Searching every zones");
            }

            // output

            Console.WriteLine("\nBULKHEAD KEY");
            if (BulkKeyNames.Count() > 0)
            {
                for (int i = 0; i < BulkKeyNames.Count(); i++)
                {
                    // Short-circuiting means specificZones, null when filtering is off, is only
                    // read when filtering is on. Then only keys whose zone is listed print, so a
                    // list of [3] shows ZONE_3 keys only. Zone and ri are read at the name's
                    // index.
                    if ((onlySpecificZone == false) || (onlySpecificZone == true && specificZones.Contains(BulkKeyZones[i])))
                    {
                        // PadRight(10) pads short fields to ten characters for alignment but never
                        // truncates longer ones.
                        string Zone = $"ZONE_{BulkKeyZones[i]}".PadRight(10);
                        string Ri = $"RI : {BulkKeyRis[i]}".PadRight(10);
                        string Name = $"NAME : {BulkKeyNames[i]}".PadRight(10);
                        Console.WriteLine($"  {Zone} {Ri} {Name}");
                    }
                }
            }

            Console.WriteLine("\nCOLOR KEY");
            if (KeyNames.Count() > 0)
            {
                for (int i = 0; i < KeyNames.Count(); i++)
                {
                    if ((onlySpecificZone == false) || (onlySpecificZone == true && specificZones.Contains(KeyZones[i])))
                    {
                        string Zone = $"ZONE_{KeyZones[i]}".PadRight(10);
                        string Ri = $"RI : {KeyRis[i]}".PadRight(10);
                        string Name = $"NAME : {KeyNames[i]}".PadRight(10);
                        Console.WriteLine($"  {Zone} {Ri} {Name}");
                    }
                }
            }

            Console.WriteLine($"\n{stopwatch.ElapsedMilliseconds} ms");
            // Pressing Enter is what triggers a refresh, and nothing is reread until it is
            // pressed.
            Console.ReadLine();
            Console.Clear();
        }
    }
}
