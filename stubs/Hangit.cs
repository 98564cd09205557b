// Stand-in for the Hangit offers SDK; it is not rebuilt. Init does nothing.
public static class Hangit {
	public static void Init() { }
}
