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
}
