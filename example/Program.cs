// Starts the arena scene and plays it from standard input, one status line for each input line.
using System;

Arena.Start();
string line;
while ((line = Console.ReadLine()) != null)
    Console.WriteLine(Arena.Feed(line));
