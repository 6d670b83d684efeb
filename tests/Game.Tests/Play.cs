using System;
using System.IO;
using System.Linq;

namespace Game.Tests
{
    /// <summary>Runs typed commands in a new Session, as the README's run command does; gives back what it printed.</summary>
    public static class Play
    {
        public static string Run(string p_args, params string[] p_commands)
        {
            StringWriter output = new StringWriter();
            Session session = new Session(output, p_args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            foreach (string command in p_commands)
            {
                output.WriteLine("> " + command);
                session.Execute(command);
            }
            return output.ToString();
        }

        /// <summary>What was printed after the last line starting with p_command.</summary>
        public static string After(string p_output, string p_command)
        {
            return p_output.Substring(p_output.LastIndexOf("> " + p_command, StringComparison.Ordinal));
        }

        /// <summary>A profile service file holding the player's profile with these level scores.</summary>
        public static string Profiles(bool p_music, params int[] p_scores)
        {
            string file = System.IO.Path.GetTempFileName();
            int[] scores = p_scores.Concat(new int[8 - p_scores.Length]).ToArray();
            File.WriteAllText(file, "player 1 {\"ProfileVersion\":1.1,\"TutorialComplete\":true,\"Sound\":true,\"Music\":" + p_music.ToString().ToLower()
                + ",\"VoiceOvers\":true,\"Scores\":[" + string.Join(",", scores) + "],\"CompletedAllMissions\":[" + string.Join(",", scores.Select(p_s => p_s > 0 ? "true" : "false"))
                + "],\"MinionsKilled\":[" + string.Join(",", scores.Select(p_s => p_s / 100)) + "],\"LevelDuration\":[" + string.Join(",", scores.Select(p_s => "{\"Value\":95.0}")) + "],\"Achievements\":0}\n");
            return file;
        }
    }
}
