using System;

/// <summary>
/// The start: one Session on the console, fed with the typed commands (one a line) until quit or the input ends.
/// </summary>
public static class Program
{
    public static void Main(string[] p_args)
    {
        Session session = new Session(Console.Out, p_args);
        string line;
        while (!session.Quit && (line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            session.Execute(line);
        }
        Environment.Exit(0);
    }
}
