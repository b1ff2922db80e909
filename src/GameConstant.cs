// The game's state shared across scenes.
public static class GameConstant
{
    /// <summary>
    /// Build resets this to 1 before parsing "levelNo=N".
    /// </summary>
    public static int levelNo = 1;
    public static bool winner;
    public static bool wl1;
    public static bool wl2;
    public static bool wl3;
    public static bool wl4;
    public static bool gameFinish;
    public static int finishType;
    /// <summary>
    /// The tests expect 1 for forward and -1 for reverse.
    /// </summary>
    public static int moveDic = 1;
}
