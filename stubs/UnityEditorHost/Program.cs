// Stand-in for the Unity Editor: reads host commands (see README) and plays the editor's part.
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
