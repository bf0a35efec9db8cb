/*
 * Small shared types: a serializable string-to-string dictionary, a source of enumerable list
 * data, and select and deselect hooks that take a point.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace ZalneLia {
	[Serializable]
	public class StringDictionary: Dictionary<string, string> {}

	public interface IDataSource<T>
	{
		IEnumerable<T> EnumerableData();
	}

	public interface ISelectable
	{
		void Select(Vector3 point);
		void Deselect(Vector3 point);
	}
}
