/// <summary>
/// Gender values: None is -1, Male is 0, Female follows as 1.
/// </summary>
public enum VungleGender { None = -1, Male = 0, Female }
