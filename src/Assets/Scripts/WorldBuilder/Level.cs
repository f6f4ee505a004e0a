/// <summary>
/// Three enums: four layer values, five mode values and one lock channel.
/// </summary>
public enum Layer {
	Bottom,
	Middle,
	Top,
	Plants
}

public enum Mode {
	Draw,
	Erase,
	Fill,
	Decal,
	Plant
}

public enum LockChannel {
	Dialog
}
