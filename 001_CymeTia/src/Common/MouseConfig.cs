namespace CymeTia.Common
{
    /// <summary>
    /// 鼠标位置（屏幕像素）
    /// </summary>
    public class MousePosition
    {
        public int X { get; set; }
        public int Y { get; set; }
    }

    /// <summary>
    /// 鼠标
    /// </summary>
    public static class MouseConfig
    {
        /// <summary>
        /// 当前鼠标的屏幕位置
        /// </summary>
        public static MousePosition GetMousePosition()
        {
            POINT point = new POINT();
            Win32API.GetCursorPos(ref point);
            return new MousePosition { X = point.X, Y = point.Y };
        }
    }
}
