// The example host: does the engine's part of loading the scene and feeding input, one command a line
// from standard input (../shared/example-scene.md).
using System;
using UnityEngine;

int seed = args.Length > 0 ? int.Parse(args[0]) : new System.Random().Next();
if (args.Length == 0) Console.WriteLine("seed " + seed);
try
{
    Host.Load(seed, args.Length > 2 ? int.Parse(args[1]) : 12, args.Length > 2 ? int.Parse(args[2]) : 8);
    string line;
    while (!Application.quitAsked && (line = Console.ReadLine()) != null) Console.Write(Host.Run(line));
    return 0;
}
catch (Exception e)
{
    Console.Error.WriteLine(e.Message);
    return 1;
}
