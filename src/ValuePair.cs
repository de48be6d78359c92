/*
 * Pairs a key with a value and can sort lists of int- or float-keyed pairs by key in ascending
 * order, when passed as the comparer through either Compare overload.
 */
using System.Collections.Generic;

public class ValuePair<T, K> : IComparer<ValuePair<int, K>>, IComparer<ValuePair<float, K>> {
	public T Key;
	public K Value;

	public ValuePair(T key, K value) {
		Key = key;
		Value = value;
	}

	public ValuePair() {
		Key = default(T);
		Value = default(K);
	}

	public int Compare(ValuePair<int, K> x, ValuePair<int, K> y) {
		return x.Key.CompareTo(y.Key);
	}

	public int Compare(ValuePair<float, K> x, ValuePair<float, K> y) {
		return x.Key.CompareTo(y.Key);
	}
}
