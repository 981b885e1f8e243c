// The start: `dotnet run --project example [-- JoiningScreen]` loads the main menu scene and runs it in real time,
// 60 frames a second, carrying out the commands typed on standard input (end of input quits).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Game game = Game.Start(args.Contains("JoiningScreen"));
        BlockingCollection<string> commands = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            commands.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        long frame = 0;
        int framesBeforeNextCommand = 0;
        while (!Application.isQuitting)
        {
            if (framesBeforeNextCommand > 0)
            {
                framesBeforeNextCommand--;
            }
            else if (commands.TryTake(out string command))
            {
                Console.WriteLine("> " + command);
                framesBeforeNextCommand = game.Execute(command);
            }
            else if (commands.IsCompleted)
            {
                break;
            }
            PlayerLoop.RunFrame();
            frame++;
            long wait = frame * 1000 / Game.FramesPerSecond - clock.ElapsedMilliseconds;
            if (wait > 0)
            {
                Thread.Sleep((int)wait);
            }
        }
    }
}
