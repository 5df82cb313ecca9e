using System;
using System.IO;

/// <summary>
/// The host program: dotnet run --project example/Player -- --data DIR [--web URL] [--platform NAME] [SCRIPT]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string data = Path.Combine(Path.GetTempPath(), "player-data"), web = null, platform = null, script = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data") data = args[++i];
            else if (args[i] == "--web") web = args[++i];
            else if (args[i] == "--platform") platform = args[++i];
            else script = args[i];
        }
        Host.Start(data, web, platform);
        using (TextReader input = script != null ? File.OpenText(script) : Console.In)
            new Commands(Console.Out).Run(input);
        return 0;
    }
}
