/// <summary>
/// 输入状态
/// </summary>
public static class InputUtil
{
    //加载界面等挡住点击时为true
    public static bool isOnUI = false;

    public static bool CheckMouseOnUI()
    {
        return isOnUI;
    }
}
