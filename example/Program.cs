/*
 * Host.Reset runs before any building, the chosen scene then runs for the given seconds (5 by
 * default), and one summary line is logged before Host.Quit: the creator's mode and gear count, or
 * the current view, map and level count.
 */
using System.Globalization;
using Daldatix.PlayTheBall;
using UnityEngine;

namespace Example
{
    // The host: builds the scene named on the command line and runs the frame loop.
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Any name other than LevelCreator builds the game scene.
            string scene = args.Length > 0 ? args[0] : "Game";
            // With the invariant culture, "2.5" means two and a half seconds on any locale; text
            // that is not a number throws FormatException.
            float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 5f;

            Host.Reset();
            GameScene game = null;
            LevelCreatorScene creator = null;
            if (scene == "LevelCreator")
                creator = LevelCreatorScene.Build();
            else
                game = GameScene.Build();
            Host.RunSeconds(seconds);
            if (creator != null)
                Debug.Log("Level creator: " + creator.creator.mode + " mode, gears in the list: " + GearFactory.instance.prefabs.Count);
            else
                Debug.Log("View: " + game.uiController.currentView?.name + ", map: " + game.gameController.levelName
                    + ", levels: " + LevelManager.instance.gameLevelNames.Count);
            Host.Quit();
        }
    }
}
