/// <summary>
/// In-app products. The order must match PluginsBinding.inAppId.
/// </summary>
public enum ProductName
{
	SmallDiamondPack,
	MediumDiamondPack,
	BigDiamondPack,
	MegaDiamondPack,
	UnlockAll,
	EasyMode
}
