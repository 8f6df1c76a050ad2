/*
 * Defines where a form is placed on screen and whether images scale by width or height first.
 */
namespace quadaDex
{
    /// <summary>
    /// 窗口显示位置设置
    /// </summary>
    public enum FormLocation
    {
        TopLeft,
        TopMiddle,
        TopRight,
        DesktopMiddle,
        BottomLeft,
        BottomMiddle,
        BottomRight,
        ParentMiddle
    }

    /// <summary>
    /// 图片缩放模式
    /// </summary>
    public enum ResizeMode
    {
        WidthFirst,
        HeightFirst
    }
}
