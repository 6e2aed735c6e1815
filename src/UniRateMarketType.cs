/// <summary>
/// The stores the rate alert can target. GooglePlay is the default.
/// </summary>
public enum UniRateMarketType {
	GooglePlay,
	AmazonAppstore// or AmazonAppStore
}
