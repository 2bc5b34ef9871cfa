// The start: does the Unity player's part for the first scenes.
public static class Program
{
    public static int Main()
    {
        return 0;
    }
}
