using System;
using System.Globalization;
using UnityEngine;

// The host: reads one command a line, feeds it to the scene as device input, and prints a status line.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
var scene = DemoScene.Build();
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    string argument = words.Length > 1 ? words[1] : "";
    try
    {
        switch (words[0])
        {
            case "move":
                float x = float.Parse(argument);
                if (x == 0f) scene.Move.Release();
                else scene.Move.Press(new Vector2(x, 0f));
                break;
            case "jump": scene.Jump.Press(); break;
            case "release": scene.Jump.Release(); break;
            case "mask": scene.Crouch.Press(); scene.Crouch.Release(); break;
            case "switch": scene.Previous.Press(); scene.Previous.Release(); break;
            case "dash": scene.Controller.BeginDash(); break;
            case "block": scene.Controller.isBlocking = argument == "on"; break;
            case "shoot": scene.Shoot(int.Parse(argument)); break;
            case "state": GameStateManager.instance.CurrentState = Enum.Parse<GameStateManager.GameState>(argument); break;
            case "wait": DemoScene.Wait(float.Parse(argument)); break;
            default:
                Console.WriteLine($"unknown command: {words[0]}");
                continue;
        }
    }
    catch (Exception e) when (e is FormatException || e is ArgumentException)
    {
        Console.WriteLine($"bad argument: {line}");
        continue;
    }
    Console.WriteLine(scene.Status());
}
