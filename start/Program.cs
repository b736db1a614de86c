// The start: plays Unity's part. Loads the menu scene and runs the frame loop until
// Application.Quit() or Ctrl+C; "-frames N" stops it by itself after N frames.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        int frames = -1;
        int at = Array.IndexOf(args, "-frames");
        if (at >= 0 && at + 1 < args.Length)
        {
            frames = int.Parse(args[at + 1]);
        }
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        Assembly.Load("Game");
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; Application.Quit(); };
        SceneManager.LoadScene("menu");
        PlayerLoop.Run(frames);
    }
}
