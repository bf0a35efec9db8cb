using UnityEngine;
using System;
using System.Collections.Generic;


namespace ZalneLia {
	/// <summary>
	/// A string-to-string map marked Serializable so it can go where serializable types are
	/// required.
	/// </summary>
	[Serializable]
	public class StringDictionary: Dictionary<string, string> {}
}
