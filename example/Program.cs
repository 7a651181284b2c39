// The start: plays the host's part (Unity's) for the loader and the main menu.
class Program
{
	static void Main(string[] args)
	{
	}
}
