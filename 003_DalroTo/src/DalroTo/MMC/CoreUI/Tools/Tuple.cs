namespace DalroTo.MMC.CoreUI.Tools
{
	/// <summary>
	/// A pair of values (a reference type, so it can be tested with "as").
	/// </summary>
	public class Tuple<T1, T2>
	{
		public T1 First { get; set; }
		public T2 Second { get; set; }

		public Tuple(T1 first, T2 second)
		{
			First = first;
			Second = second;
		}
	}

	public static class Tuple
	{
		public static Tuple<T1, T2> New<T1, T2>(T1 first, T2 second)
		{
			return new Tuple<T1, T2>(first, second);
		}
	}
}
