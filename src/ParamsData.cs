/*
 * Init only sets a one-time flag, and repeated calls return early.
 */
using UnityEngine;

public static class ParamsData
{
	private static bool _loaded;

	public static void Init()
	{
		if (_loaded)
			return;

		_loaded = true;
	}
		
}
