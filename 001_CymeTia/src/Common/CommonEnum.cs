namespace CymeTia.Common
{
    /// <summary>
    /// 设备型号
    /// </summary>
    public enum eDevicemodel
    {
        A9,
        A9M,
        A9Pro,
        A9S,
        A8_Pluse,
        A10,
        A12M,
        A16,
        A20,
        A20C,
        A20T,
        A30,
        A31,
        A32_1,
        A32_2,
        A81,
    }

    /// <summary>
    /// 当前屏幕功能模式
    /// </summary>
    public enum eScreenModel
    {
        None,
        Digitallaser,
        Magnifier,
        Spotlight,
    }

    /// <summary>
    /// 自定义按键：上键、下键
    /// </summary>
    public enum eCustomKeyType
    {
        Up,
        Down,
    }

    /// <summary>
    /// 自定义按键的功能
    /// </summary>
    public enum eCustomKeyFun
    {
        Default,
        None,
        BlankScreen,
        LastSong,
        NextSong,
        Back,
        Forward,
        ScrollUp,
        ScrollDown,
        VolumeDown,
        VolumeUp,
        StartDemo,
        CustomKey,
    }
}
