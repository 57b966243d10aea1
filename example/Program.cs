using System;
using UnityEngine;

// Unity's player: loads the first scene ("Office", or the one named), then plays typed commands.
public static class Program
{
    public static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Scenes.Register();
        Host.Load(args.Length > 0 ? args[0] : "Office");
        Host.Run(Console.In, Console.Out);
    }
}
