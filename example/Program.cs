using System;

// The start: loads the Boot scene, then takes the player's commands, one a line, until end of input.
Scenes.Register();
Scenes.Boot();
for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
{
    Console.WriteLine("> " + line);
    Commands.Run(line);
}
