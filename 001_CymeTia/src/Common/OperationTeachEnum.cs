namespace CymeTia.Common
{
    /// <summary>
    /// 操作教学步骤（A9M 及其他型号），名字与设备按键事件名相同
    /// </summary>
    public enum eOperationStep
    {
        PageDown_Click,
        PageUp_Click,
        Function_Touch,
        Function_Press,
        Function_LongPress,
        Function_ClosePen,
        Function_LongTouch,
        Function_LongPressPageDown,
        Function_LongPressPageUp,
        Function_FlyMouse,
        Function_CloseFlyMouse,
        Function_DoubleTouch,
    }

    /// <summary>
    /// 操作教学步骤（A8_Pluse），第一步为 PageDown_Click
    /// </summary>
    public enum eOperationStepA8N
    {
        PageDown_Click,
        Welcome,
        PageUp_Click,
        Function_OpenLaser,
        Function_LongPressPageDown,
        Function_LongPressPageUp,
        Function_CloseLaser,
        Function_OpenMagnifier,
        Function_DoubleSwitch,
        Function_OpenPen,
        Function_ClosePen,
    }

    /// <summary>
    /// 操作教学步骤（A16），第一步为 PageDown_Click
    /// </summary>
    public enum eOperationStepA16
    {
        PageDown_Click,
        IntroduceToView,
        PageUp_Click,
        Function_OpenLaser,
        Function_LongPressPageDown,
        Function_LongPressPageUp,
        Function_CloseLaser,
        Function_DoubleClickOpenPen,
        Function_ClosePen,
        Function_OpenMagnifier,
        Function_DoubleClickOpenSpot,
        Function_CloseSpot,
    }

    /// <summary>
    /// 操作教学中高亮的遥控器按键
    /// </summary>
    public enum ButtnType
    {
        BUTTON_Function,
        BUTTON_PageDown,
        BUTTON_PageUp,
        BUTTON_FlyMouse,
    }

    /// <summary>
    /// 操作教学中高亮的遥控器按键（A8_Pluse）
    /// </summary>
    public enum ButtnTypeA8N
    {
        None,
        BUTTON_PageDown,
        BUTTON_PageUp,
        BUTTON_Laser,
        BUTTON_Left,
        BUTTON_Right,
    }

    /// <summary>
    /// 操作教学中高亮的遥控器按键（A16）
    /// </summary>
    public enum ButtnTypeA16
    {
        None,
        BUTTON_PageDown,
        BUTTON_PageUp,
        BUTTON_Left,
        BUTTON_Right,
    }
}
