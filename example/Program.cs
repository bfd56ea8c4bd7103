// The game's start. It does Unity's part: it builds the scenes, runs the frames and passes on the keys and
// clicks that are typed to it, one command a line:
//   N [KEY ...]            runs N frames of 1/60 s with those keys held (A, D, W, S, the arrows, Space)
//   click OBJECT METHOD    sends METHOD to the active object named OBJECT, as a UI button's click
//   show                   prints each active object with its position, its text and its animator's true bools
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "LevelSelectScene");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            if (int.TryParse(words[0], out int frames))
            {
                var keys = words.Skip(1).Select(k => Enum.TryParse(k, out KeyCode key) ? key : (KeyCode?)null).ToList();
                if (keys.Contains(null))
                {
                    Console.WriteLine("Unknown key in: " + line);
                    continue;
                }
                for (int i = 0; i < frames; i++) Engine.RunFrame(keys.Select(k => k.Value));
            }
            else if (words[0] == "click" && words.Length == 3)
            {
                var target = Engine.Find(words[1]);
                if (target == null) Console.WriteLine("Nothing active is named " + words[1]);
                else target.SendMessage(words[2]);
            }
            else if (words[0] == "show")
            {
                foreach (var shown in Engine.Show()) Console.WriteLine(shown);
            }
            else Console.WriteLine("Unknown command: " + line);
        }
    }
}
