/*
 * Adds a ForEach extension that calls the action on each item in order.
 */
using System.Collections.Generic;

namespace DalroTo.MMC.CoreUI.Tools.ContainerExtensions
{
	public static class Enumerables
	{
		public static void ForEach<T>(this IEnumerable<T> source, OneParamFunc<T> action)
		{
			foreach (T item in source)
				action(item);
		}
	}
}
