/*
 * Lists mouse button press and release states, plus None for neither.
 */
namespace _SCREEN_CAPTURE
{
    /// <summary>
    /// 定义鼠标按键状态
    /// </summary>
    enum ButtonStatus
    {
        LeftDown,
        LeftUp,
        RightDown,
        RightUp,
        None
    }
}
