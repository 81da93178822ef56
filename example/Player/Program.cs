// The Player: `dotnet run --project example/Player -- [FirstScene]` (default Boot); commands on standard input.
using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // UTF-8 output keeps any non-ASCII text in command results intact on standard output.
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var first = args.Length > 0 ? args[0] : "Boot";
            if (!SceneTable.Scenes.ContainsKey(first))
            {
                Console.Error.WriteLine("unknown scene: " + first);
                // Exit code 2 marks an unknown first scene; a normal end returns 0.
                return 2;
            }
            PlayerHost.Start(first);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var output = PlayerHost.Execute(line);
                // A null result or a quit request ends the loop without writing anything.
                if (output == null || UnityEngine.EngineHost.quitRequested) break;
                Console.Out.Write(output);
                Console.Out.Flush();
            }
            return 0;
        }
    }
}
