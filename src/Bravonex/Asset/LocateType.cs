/*
 * Asset location kinds, with fixed integer values 0 through 6.
 */
namespace Bravonex.Asset
{
	// アセットの配置場所
	public enum LocateType
	{
		remote = 0,
		local = 1,
		streaming = 2,
		resource = 3,
		localUrl = 4,
		remoteUrl = 5,
		other = 6,
	}
}
