using UnityEngine;
using Bravonex.Helper;
using System;

/// <summary>
/// BravonexMessageAdditions側双方に登録したAction<bool>を呼び出すコンポーネント。
/// </summary>
public class BravonexSkip : MonoBehaviour
{
	/// <summary>
	/// The skip.BravonexMessageAdditions側双方に登録したAction<bool>。
	/// </summary>
	public Action skip;

	void Awake()
	{
		// Stays off until enabled elsewhere, then calls skip every frame.
		enabled = false;
	}
	
	void Update()
	{
		skip.Call();
	}
}
