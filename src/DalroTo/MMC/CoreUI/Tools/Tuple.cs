/*
 * An immutable pair of two values; New infers the type arguments from the values it gets.
 */
namespace DalroTo.MMC.CoreUI.Tools
{
	public static class Tuple
	{
		public static Tuple<T1, T2> New<T1, T2>(T1 first, T2 second) => new Tuple<T1, T2>(first, second);
	}

	public class Tuple<T1, T2>
	{
		public Tuple(T1 first, T2 second)
		{
			First = first;
			Second = second;
		}

		public T1 First { get; }
		public T2 Second { get; }
	}
}
