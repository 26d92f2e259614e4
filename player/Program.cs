// The start: `dotnet run --project player -- [FILE] [--seed N] [--offline] [--data DIR] [--editor LEVEL]`. Boots the game
// from its first scene, then runs the input commands from FILE or standard input, one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

public static class Program
{
    public static int Main(string[] args)
    {
        var options = new GamePlayer.Options();
        string file = null;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--seed": options.Seed = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                case "--offline": options.Offline = true; break;
                case "--data": options.DataDir = Path.GetFullPath(args[++i]); break;
                case "--editor": EditorEntry.Level = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                default: file = args[i]; break;
            }
        }
        TextReader input = file == null ? Console.In : new StreamReader(file);
        GamePlayer.Setup(options);
        if (EditorEntry.Level.HasValue) EditorEntry.Open(EditorEntry.Level.Value); else GamePlayer.Boot();
        var commands = new PlayerCommands(Console.Out);
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (!commands.Run(line)) break;
        }
        return 0;
    }
}
