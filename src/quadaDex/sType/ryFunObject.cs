using System.Windows.Forms;

namespace quadaDex.sType
{
    /// <summary>
    /// 图片类型
    /// </summary>
    public enum ImageType
    {
        Bmp,
        Jpeg,
        Png,
        Gif,
        Tiff
    }
}
namespace quadaDex
{
    /// <summary>
    /// 添加水印所在位置，其中4为中间位置。
    /// </summary>
    public enum WatermarkPosition
    {
        TopLeftCorner = 0,        // 左上角
        TopCenter = 1,            // 中间靠上
        TopRightCorner = 2,       // 右上角
        CenterLeft = 3,           // 左中间
        Center = 4,               // 完全居中
        CenterRight = 5,          // 右中间
        BottomLeftCorner = 6,     // 左底部
        BottomCenter = 7,         // 中间靠下
        BottomRightCorner = 8,    // 右底部
        /// <summary>
        /// Tiling falls outside the grid and covers the whole image.
        /// </summary>
        FullScreenTile = 9,       // 平铺整个图片
    }
}
