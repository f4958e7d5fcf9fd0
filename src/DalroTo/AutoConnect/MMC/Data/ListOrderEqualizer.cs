using System;
using System.Collections;
using System.Collections.Generic;

namespace DalroTo.AutoConnect.MMC.Data
{
	/// <summary>
	/// Adjusts the element order of the <see cref="IList">target list</see> according
	/// to the order of the <see cref="IList">source list</see>, without changing the content.
	/// </summary>
	public class ListOrderEqualizer
	{
		protected IList source_;

		public ListOrderEqualizer(IList source)
		{
			source_ = source;
		}

		/// <summary>
		/// Adjusts the element order of the <see cref="IList">target list</see> according
		/// to the order of the <see cref="IList">source list</see>, without changing the content.
		/// </summary>
		public static void ApplyOrder(IList source, IList target)
		{
			// The target list must be a generic type whose first type argument is the element
			// type. If it has no Sort(IComparer<T>), the call is silently skipped.
			Type elemType = target.GetType().GetGenericArguments()?[0];
			object eqInstance = Activator.CreateInstance(typeof(ListOrderEqualizer<>).MakeGenericType(elemType), source);

			Type comparerType = typeof(IComparer<>).MakeGenericType(elemType);
			target.GetType().GetMethod("Sort", new Type[] { comparerType })?.Invoke(target, new object[] { eqInstance });
		}
	}

	/// <summary>
	/// Orders elements by their position in the source list, keyed by the DataEntity identifier.
	/// Elements without an identifier are skipped and do not take up an index.
	/// </summary>
	public class ListOrderEqualizer<T> : ListOrderEqualizer, IComparer<T>
	{
		private Dictionary<object, int> elementIndexMap_;

		public ListOrderEqualizer(IList source): base(source)
        {
			elementIndexMap_ = new Dictionary<object, int>();

			int index = 0;
			foreach (var element in source_)
			{
				string entityIdentifier = DataEntityReferences.GetIdentifier(element as DataEntity);
				if (entityIdentifier != null)
				{
					// Add throws if two source elements share an identifier.
					elementIndexMap_.Add(entityIdentifier, index++);
				}
			}
		}

		/// <summary>
		/// Adjusts the element order of the <see cref="List{T}">target list</see> according
		/// to the order of the <see cref="List{T}">source list</see>, without changing the content.
		/// </summary>
		public static void ApplyOrder(List<T> source, List<T> target)
		{
			ListOrderEqualizer<T> eq = new ListOrderEqualizer<T>(source);
			target.Sort(eq);
		}

		/// <summary>
		/// If either identifier is null, the result is 0. A target element with an identifier
		/// absent from the source throws KeyNotFoundException. For example, source order B,A maps B
		/// to 0 and A to 1, so A compared with B gives 1.
		/// </summary>
		public int Compare(T x, T y)
		{
			string entityIdentifierX = DataEntityReferences.GetIdentifier(x as DataEntity);
			string entityIdentifierY = DataEntityReferences.GetIdentifier(y as DataEntity);

			if (entityIdentifierX != null && entityIdentifierY != null)
			{
				return elementIndexMap_[entityIdentifierX] - elementIndexMap_[entityIdentifierY];
			}

			return 0;
		}
	}
}
