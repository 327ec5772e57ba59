/*
 * Buffers timestamped tags in memory and appends them to loop_log.txt in batches. The first write
 * of a run empties any file that already exists.
 */
using System.IO;
using UnityEngine;

public static class LoopLogger
{
    private static bool init = false;

    private static BetterList<string> messageList = new BetterList<string>();

    public static void WriteLog(string tag)
    {
        if (!init)
        {
            // The file is truncated rather than deleted, and only if it already exists.
            if (File.Exists("loop_log.txt"))
            {
                File.WriteAllText("loop_log.txt", string.Empty);
            }
            init = true;
        }

        messageList.Add(System.DateTime.Now.ToString() + " : " + tag);

        // Writes once the buffer passes 25 entries, which is the 26th call since the last flush.
        // The buffer is then cleared.
        if (messageList.Count > 25)
        {
            using (FileStream fileStream = new FileStream("loop_log.txt", FileMode.Append, FileAccess.Write))
            {
                using (StreamWriter streamWriter = new StreamWriter(fileStream))
                {
                    for (int i = 0; i < messageList.Count; i++)
                    {
                        streamWriter.WriteLine(messageList[i]);
                    }
                }
            }
            messageList.Clear();
        }
    }

    public static void DeleteFile()
    {
        if (File.Exists("loop_log.txt"))
        {
            File.Delete("loop_log.txt");
        }
    }
}
