// The start: dotnet run --project player [-- options] [save file]
// Reads commands from standard input, one a line, and runs the game between them.
using System;
using System.Globalization;

static class Program
{
    /// <summary>
    /// Parses the options into local settings, then hands each line of standard input to the
    /// session until Run returns false or input ends; the exit code is 2 for an unknown option and
    /// 0 otherwise.
    /// </summary>
    static int Main(string[] args)
    {
        // These defaults stand unless an option replaces them; options apply in order, so "--phone
        // --width 800" ends with width 800.
        int width = 1024, height = 768;
        float dpi = 132;
        string save = "balance.save";
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                // The value is the argument after the option; ++i also skips it in the loop,
                // parsed with the invariant culture so "1.5" reads the same on every locale.
                case "--width": width = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                case "--height": height = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                case "--dpi": dpi = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
                case "--phone": width = 1920; height = 1080; dpi = 400; break;
                case "--amazon": GlobalData.isAmazonStore = true; break;
                default:
                    if (args[i].StartsWith("--"))
                    {
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                    }
                    // Any argument not starting with "--" is the save path; with several, the last
                    // one wins.
                    save = args[i];
                    break;
            }
        }
        Session session = new Session(width, height, dpi, save, Console.WriteLine);
        string line;
        // A null from ReadLine means input has ended, which stops the loop just as "quit" does.
        while ((line = Console.ReadLine()) != null)
            if (!session.Run(line)) break;
        return 0;
    }
}
