/*
 * Generic sequence and dictionary helpers; the game uses them to pair item types with an endless
 * sequence of counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class Ext {

	public static IEnumerable<KeyValuePair<T1,T2>> ZipT<T1,T2>(this IEnumerable<T1> a, IEnumerable<T2> b) {
		var ea = a.GetEnumerator ();
		var eb = b.GetEnumerator ();
		// Stops at the shorter input, so pairing with the endless Generate sequence ends when the
		// first sequence does.
		while (ea.MoveNext() && eb.MoveNext()) {
			yield return new KeyValuePair<T1,T2> (ea.Current, eb.Current);
		}
	}
	/// <summary>
	/// Never ends by itself; the caller must bound it.
	/// </summary>
	public static IEnumerable<T> Generate<T>(T seed, System.Func<T,T> mutate) {
		while (true) {
			yield return seed;
			seed = mutate (seed);
		}
	}
	public static V DefaultGet<K,V>(this Dictionary<K,V> dict, K key, V defaultValue) {
		V v;
		return dict.TryGetValue (key, out v) ? v : defaultValue;
	}
}
