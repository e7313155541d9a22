/*
 * Appends target's elements after sourceArray's into a resized copy and returns it, leaving the
 * caller's array unchanged; a null source returns target itself and a null target returns the
 * source.
 */
namespace Workstation.Utils
{
	public static class ArrayExtensions
	{
		public static T[] Concat<T>(this T[] sourceArray, T[] target)
		{
			if (sourceArray == null)
			{
				return target;
			}

			if (target != null)
			{
				lock (sourceArray.SyncRoot)
				{
					int length = sourceArray.Length;
					System.Array.Resize(ref sourceArray, length + target.Length);
					System.Array.Copy(target, 0, sourceArray, length, target.Length);
				}
			}

			return sourceArray;
		}

	}
}
