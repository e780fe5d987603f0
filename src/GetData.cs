/*
 * Gathers what the reader needs: filter settings from the application config, the path of a
 * NETSTATUS log under the current user's GTFO LocalLow folder, that log's lines, and the index of
 * the last expedition start. Each method except GetLastDropIndex catches its own exceptions and
 * reports failure through a return code or null, which Program checks before going on. Program
 * calls them in order: config, file name, lines, then drop index.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GTFO_log_reader;

public class GetData
{

    // (false, null, 1) -> cant get config for some reasons or error zone parse
    // (false, null, 0) -> config with no specific zone
    // (true, {values...}, 0) -> specific zone
    public static (bool, List<int>, int) GetConfig()
    {
        try {
            // Convert.ToBoolean returns false for a null string, so a missing OnlySpecificZone key
            // also gives the no-filter result. A value other than true or false throws and lands
            // in the catch.
            if (!Convert.ToBoolean(System.Configuration.ConfigurationSettings.AppSettings.Get("OnlySpecificZone")))
            {
                return (false, null, 0);
            }
            else if (Convert.ToBoolean(System.Configuration.ConfigurationSettings.AppSettings.Get("OnlySpecificZone")) && !(System.Configuration.ConfigurationSettings.AppSettings.Get("SpecificZones") == ""))
            {
                List<int> _zones = new List<int>();
                // Zones are split on single spaces and each is parsed as an int, so "3 5" gives
                // [3, 5]. A non-numeric or empty token, such as one from a double space, throws
                // and is reported as a config error.
                foreach (string zone in System.Configuration.ConfigurationSettings.AppSettings.Get("SpecificZones").Split(' '))
                {
                    _zones.Add(Convert.ToInt32(zone));
                }

                return (true, _zones, 0);
            }
            else
            {
                return (false, null, 1);
            }
        } catch {
            return (false, null, 1);
        }
    }


    // 0 -> no error
    // 1 -> failed to get file name, maybe gtfo is not running
    public static (string, int) GetFileName()
    {
        try {
            string Username = Environment.UserName;

            string[] files = Directory.GetFiles(@"C:\Users\" + Username + @"\AppData\LocalLow\10 Chambers Collective\GTFO");
            List<string> NetStatusFilename = new List<string>();
            foreach (string file in files)
            {
                if (file.Contains("NICKNAME_NETSTATUS"))
                {
                    NetStatusFilename.Add(file);
                }
            }

            // Only paths containing NICKNAME_NETSTATUS are kept, and the last one in GetFiles
            // order is returned. With no match the index is -1 and throws, which, like a missing
            // folder, ends as (null, 1).
            return (NetStatusFilename[NetStatusFilename.Count -1], 0);
        } 
        catch
        {
            return (null, 1);
        }
    }


    // return null -> error
    // return list(string) -> success
    public static List<string> GetLogData(string Filename)
    {
        List<string> data = new List<string>(capacity: 60000);
        string line;

        try { 

            // FileShare.ReadWrite lets the file be opened while another process still has it open
            // for writing. The 60000 capacity only presizes the list.
            using (FileStream fs = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(fs, System.Text.Encoding.UTF8))
            {
                while (!reader.EndOfStream)
                {
                    line = reader.ReadLine();
                    data.Add(line);
                }

            }
            return data;
        } 
        catch { return null; }
        
    }

    /// <summary>
    /// Returns the index of the last line containing "SelectActiveExpedition :". For example,
    /// matches at 10 and 500 give 500. With no match it returns 0, so the key scan covers the whole
    /// log.
    /// </summary>
    public static int GetLastDropIndex(List<string> data)
    {
        int lastDropIndex = 0;

        for (int index = 0; index < data.Count; index++)
        {
            if (data[index].Contains("SelectActiveExpedition :"))
            {
                lastDropIndex = index;
            }
        }

        return lastDropIndex;
    }
}
