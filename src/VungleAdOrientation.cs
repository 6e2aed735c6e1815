/// <summary>
/// Orientation of ads shown on an iOS device.
/// Relevant for iPad/iPad mini.
/// </summary>
public enum VungleAdOrientation {
	/// <summary>
	/// AutoRotate is zero, so it is the default orientation.
	/// </summary>
	AutoRotate, MatchVideo
}
