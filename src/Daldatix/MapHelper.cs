/*
 * When its object wakes, reads Easy.txt, Medium.txt and Hard.txt from the working directory, each
 * a space-separated list of level names. It then copies each OldLevels/<name>.txt into Levels/ as
 * a numbered file, counting up from 13 in that order and replacing an earlier run's file. A name
 * seen twice is logged as an error but still copied under a new number.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Daldatix
{
    public class MapHelper : MonoBehaviour
    {
        void Awake()
        {
            var files = new List<string>()
            {
                "Easy.txt",
                "Medium.txt",
                "Hard.txt",
            };

            var filenames = files.SelectMany(file => File.ReadAllText(file).Split(' '), (file, level) => level + ".txt");

            Directory.CreateDirectory("Levels");

            var set = new HashSet<string>();

            int number = 13;
            foreach (var filename in filenames)
            {
                if (set.Contains(filename))
                {
                    Debug.LogError(filename);
                }
                set.Add(filename);

                File.Copy("OldLevels/" + filename, "Levels/" + number + ".txt", true);

                number++;
            }
        }
    }
}
