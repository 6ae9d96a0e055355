/*
 * Runs one command per input line and prints the screen afterwards, or the help if the command is
 * unknown.
 */
using System;
using UnityEngine;

bool running = true;
Application.quitting += () => running = false;

Game.Open();
Console.WriteLine(Game.Screen());

string line;
while (running && (line = Console.ReadLine()) != null)
{
    Console.WriteLine(Game.Command(line) ? Game.Screen() : Game.Help);
}
