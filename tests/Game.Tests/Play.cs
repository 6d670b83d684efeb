using System;
using System.IO;
using System.Linq;

namespace Game.Tests
{
    /// <summary>Runs typed commands in a new Session, as the README's run command does; gives back what it printed.</summary>
    public static class Play
    {
        /// <summary>
        /// The keys I, D, K, F and A, each ending in ';' so that Level can split them.
        /// </summary>
        public const string Idkfa = "key I;key D;key K;key F;key A;";

        /// <summary>
        /// Ten Space presses, in the same ';' form.
        /// </summary>
        public static readonly string LevelFive = string.Concat(Enumerable.Repeat("key Space;", 10));

        public static string Run(string p_args, params string[] p_commands)
        {
            return Run(p_args, null, p_commands);
        }

        /// <summary>As Run; the command "change" makes p_change to the running game, as a scene could have it.</summary>
        public static string Run(string p_args, Action p_change, params string[] p_commands)
        {
            StringWriter output = new StringWriter();
            TextWriter synced = TextWriter.Synchronized(output);
            // Empty entries are dropped, so "" passes no arguments.
            Session session = new Session(synced, p_args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            foreach (string command in p_commands)
            {
                // Every command is echoed as "> command" so that After and Shows can find where
                // its output starts.
                synced.WriteLine("> " + command);
                if (command == "change")
                {
                    p_change();
                }
                else
                {
                    session.Execute(command);
                }
            }
            return Text(synced, output);
        }

        /// <summary>What was printed so far: the game's threads print too, so the text is read under the writer's lock.</summary>
        public static string Text(TextWriter p_synced, StringWriter p_output)
        {
            lock (p_synced)
            {
                return p_output.ToString();
            }
        }

        /// <summary>Starts the level p_scene, closes its intel popups, waits out the countdown, then runs p_commands (separated by ';').</summary>
        public static string Level(string p_scene, string p_commands, Action p_change = null)
        {
            return Run("--scene " + p_scene, p_change, (Intro(p_scene) + p_commands).Split(';'));
        }

        public static string Intro(string p_scene)
        {
            LevelData level = Array.Find(LevelScenes.Levels, p_level => p_level.Scene == p_scene);
            // Boss levels wait 10.5 s and others 7.5 s. Then one Close click is made for each
            // intel entry, and 4 s pass for the countdown.
            return (level.Boss ? "wait 10.5;" : "wait 7.5;") + string.Concat(Enumerable.Repeat("click Close;", level.Intel.Length)) + "wait 4;";
        }

        /// <summary>What each show printed, in order.</summary>
        public static string[] Shows(string p_output)
        {
            // Skip(1) drops the text before the first show. Each part runs until the next show, so
            // it also holds the commands that follow.
            return p_output.Split(new[] { "> show" }, StringSplitOptions.None).Skip(1).ToArray();
        }

        /// <summary>What was printed after the last line starting with p_command.</summary>
        public static string After(string p_output, string p_command)
        {
            // The last match is used, so a repeated command gives the output of its final run.
            return p_output.Substring(p_output.LastIndexOf("> " + p_command, StringComparison.Ordinal));
        }

        /// <summary>A profile service file holding the player's profile with these level scores.</summary>
        public static string Profiles(bool p_music, params int[] p_scores)
        {
            string file = System.IO.Path.GetTempFileName();
            // Scores are padded with zeros to eight levels, so more than eight scores throw. For
            // example, (2600, 1600) becomes 2600,1600,0,0,0,0,0,0.
            int[] scores = p_scores.Concat(new int[8 - p_scores.Length]).ToArray();
            // "player 1" stores the profile at version 1. Each level is complete if its score is
            // above 0 and has score / 100 minions killed, so 2600 gives 26.
            File.WriteAllText(file, "player 1 {\"ProfileVersion\":1.1,\"TutorialComplete\":true,\"Sound\":true,\"Music\":" + p_music.ToString().ToLower()
                + ",\"VoiceOvers\":true,\"Scores\":[" + string.Join(",", scores) + "],\"CompletedAllMissions\":[" + string.Join(",", scores.Select(p_s => p_s > 0 ? "true" : "false"))
                + "],\"MinionsKilled\":[" + string.Join(",", scores.Select(p_s => p_s / 100)) + "],\"LevelDuration\":[" + string.Join(",", scores.Select(p_s => "{\"Value\":95.0}")) + "],\"Achievements\":0}\n");
            return file;
        }
    }
}
