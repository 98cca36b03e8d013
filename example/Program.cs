// The start: does Unity's part for the scripts of src/, on the engine stand-in of stubs/UnityEngine,
// from commands typed one a line (see README.md).
using System;

UnityEngine.Random.InitState(1);
Game.Load();
Console.WriteLine(Game.Command(""));
for (string line; (line = Console.ReadLine()) != null;)
    Console.WriteLine(Game.Command(line));
