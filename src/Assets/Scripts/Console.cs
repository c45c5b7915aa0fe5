/// <summary>调试信息，显示在调试界面上</summary>
public static class Console
{
    /// <summary>
    /// Debug text; Main prints it after any command that changes it.
    /// </summary>
    public static string consoleStr = "";
}
