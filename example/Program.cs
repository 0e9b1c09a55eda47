/*
 * Runs a built scene from text commands read line by line from standard input, echoing each
 * command and printing the screen after it. Blank lines and lines starting with # are skipped. An
 * ArgumentException from parsing or from the scene prints an error and skips that line's screen.
 */
using System;
using System.Globalization;
using UnityEngine;

// Reads the player's commands from standard input, one a line, and prints the screen after each.
Scene scene = SceneBuilder.Build();
Console.WriteLine("game started; commands: look <object> | look x y z | press <key> | hold <key> <seconds> | wait <seconds>");
Console.WriteLine(scene.Screen());
string line;
while ((line = Console.ReadLine()) != null) {
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0 || words[0].StartsWith("#")) {
        continue;
    }
    Console.WriteLine("> " + string.Join(" ", words));
    try {
        switch (words[0]) {
            // Checked before the general look, so exactly four words aim at a point; two or more
            // words otherwise join into an object name, spaces kept.
            case "look" when words.Length == 4:
                scene.Look(new Vector3(Number(words[1]), Number(words[2]), Number(words[3])));
                break;
            case "look" when words.Length >= 2:
                scene.Look(string.Join(" ", words, 1, words.Length - 1));
                break;
            case "press" when words.Length == 2:
                scene.Press(words[1]);
                break;
            case "hold" when words.Length == 3:
                scene.Hold(words[1], Number(words[2]), () => Console.WriteLine("still held:\n" + scene.Screen()));
                break;
            case "wait" when words.Length == 2:
                scene.Wait(Number(words[1]));
                break;
            default:
                throw new ArgumentException($"unknown command '{line.Trim()}'");
        }
    } catch (ArgumentException e) {
        Console.WriteLine("error: " + e.Message);
        continue;
    }
    Console.WriteLine(scene.Screen());
}

static float Number(string text) {
    // Invariant culture, so "0.5" parses on any locale; a word that isn't a number throws, and the
    // loop catches it like an unknown command.
    return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : throw new ArgumentException($"not a number '{text}'");
}
