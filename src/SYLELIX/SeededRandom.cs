/*
 * Serves repeatable values from a list that UnityEngine.Random fills under a fixed seed. The
 * global generator is then reseeded, so other uses of UnityEngine.Random are not tied to that
 * seed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SYLELIX
{
    public class SeededRandom
    {
        #region Properties and Fields

        public static int index = 0;
        public static int seed = 0;
        public static List<float> seedList = new List<float>();

        /// <summary>
        /// Fills the list with seed 99 on first use. The index advances before reading, so after
        /// SetSeed the first value is seedList[1], and seedList[0] only comes after wrapping.
        /// </summary>
        public static float NextValue
        {
            get
            {
                if (seedList.Count == 0)
                {
                    SetSeed(99);
                }

                index++;

                if (index == seedList.Count)
                {
                    index = 0;
                }

                return seedList[index];
            }
        }

        #endregion

        #region Functions

        public static void SetSeed(int _seed, int poolSize = 10000)
        {
            seed = _seed;
            UnityEngine.Random.InitState(seed);
            index = 0;
            seedList.Clear();

            for (int i = 0, il = poolSize; i < il; i++)
            {
                seedList.Add(UnityEngine.Random.value);
            }

            Reset();
        }

        /// <summary>
        /// Packs year, month and day into one integer, so every reset on the same UTC day gives the
        /// global generator the same state.
        /// </summary>
        public static void Reset()
        {
            UnityEngine.Random.InitState(
                10000 * DateTime.UtcNow.Year + 100 * DateTime.UtcNow.Month + DateTime.UtcNow.Day
            );
        }

        public static bool SeededRoll(float probability = 0.5f)
        {
            return (NextValue < probability) ? true : false;
        }

        public static bool SeededRoll(int probability = 50)
        {
            return (NextValue * 100 < probability) ? true : false;
        }

        public static bool Roll(float probability = 0.5f)
        {
            return (UnityEngine.Random.value < probability) ? true : false;
        }

        /// <summary>
        /// Integer Random.Range excludes 100, so values run from 0 to 99: 100 always passes and 0
        /// never does.
        /// </summary>
        public static bool Roll(int probability = 50)
        {
            return (UnityEngine.Random.Range(0, 100) < probability) ? true : false;
        }

        #endregion

        static float Range(float start, float end, float rand)
        {
            return start + (rand * (end - start));
        }

        #region Public Functions

        /// <summary>
        /// Floors the scaled value and caps it at max − 1, since NextValue can be 1. With 0 and 10,
        /// 0.95 gives 9, and 1.0 gives 10, capped to 9.
        /// </summary>
        public static int Range(int min, int max)
        {
            return Mathf.Min(Mathf.FloorToInt(Range(min, max, NextValue)), max - 1);
        }

        public static float Range(float min, float max)
        {
            return Range(min, max, NextValue);
        }

        #endregion
    }
}
