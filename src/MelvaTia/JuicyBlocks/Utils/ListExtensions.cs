/*
 * Shuffles any IList in place with the Fisher–Yates method, using Unity's random generator. Lists
 * with zero or one element are left unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


namespace MelvaTia.JuicyBlocks.Utils
{
	public static class ListExtensions
	{
		public static void Shuffle<T>(this IList<T> self)
		{
			int count = self.Count;
			for (int i = 0; i < count - 1; i++)
			{
				// The integer form of Random.Range excludes its maximum, so j falls in i..count-1.
				// The last slot needs no turn of its own.
				int j = UnityEngine.Random.Range(i, count);
				if (i != j)
				{
					T t = self[i];
					self[i] = self[j];
					self[j] = t;
				}
			}
		}
	}
}
