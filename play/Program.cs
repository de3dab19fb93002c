// The start: builds the scene and runs it at 60 frames a second, one input command a line from standard input.
// Options: --data DIR (persistent data folder), --promo 3,6 (saved promo icon positions), --locks N.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        string data = Path.Combine(Path.GetTempPath(), "game-data");
        string promo = null, locks = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") data = args[i + 1];
            if (args[i] == "--promo") promo = args[i + 1];
            if (args[i] == "--locks") locks = args[i + 1];
        }
        Directory.CreateDirectory(data);
        SceneBuilder.Start(data, () =>
        {
            if (promo != null) PlayerPrefs.SetString("PromoPosition", promo);
            if (locks != null) PlayerPrefs.SetInt("Locks", int.Parse(locks));
        });
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string shown = Player.Command(line.Trim());
            if (shown != null) Console.WriteLine(shown);
        }
    }
}
