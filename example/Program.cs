using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Core.Utilities;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part, as a phone would, from the loading scene on. The first
/// argument is the simulated seconds to run (180 by default); the save stays beside the program.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 180;
        Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "save");
        Debug.Muted = true;
        Host.RegisterScene("GameScene", GameScene.Build);
        GameScene.BuildLoading();
        for (float t = 10; t <= seconds; t += 10)
        {
            Host.RunSeconds(10);
            var data = SingletonBase<GameDataManager>.instance;
            var game = GameManager.instance;
            int queue = game.facilityQueueDic.Values.Concat(game.buildQueueDic.Values).Sum(q => q.Sum());
            Console.WriteLine($"{t,5}s  money {data.GetMoney()}  diamonds {data.GetDiamond()}  passengers {game.personCount}  cars parked {game.CarParkCount}  queue {queue}  guide step {data.Domain.guideStepId}");
        }
        Host.SendQuit();
    }
}
