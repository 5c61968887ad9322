//
// キャラクタールートの状態
//
public enum IMHCharaRouteState
{
	/// <summary>
	/// Values are explicit from 0, so integer conversions map to fixed states.
	/// </summary>
	unavailable = 0,
	available = 1,
	bought = 2,
	playable = 3,
}

//
// 共通ルートの状態
//
public enum IMHCommonRouteState
{
	unavailable = 0,
	lessprogress = 1,
	playable = 2,
}
