/*
 * A WPF window that walks the user through a fixed sequence of key-press lessons on a presenter
 * device, one step at a time. The constructor snapshots six shared settings on
 * APSla.CoolMainContent, forces the spotlight opacity and the three function flags to tutorial
 * values, and renders the starting step. Each call to RecvMessage moves the tutorial forward one
 * step only when the incoming message equals the current step, then OperationStep redraws the text
 * blocks and ShowHideButtnState shows the matching key. Leaving through the close button, or
 * confirming the final dialog, marks bOperationTeach as true and calls RestoryConfig to write the
 * snapshots back.
 */
using CymeTia.Common;
using APSla = CymeTia.Common.APSla;
using CymeTia.View.Msg;
using CymeTia.ViewModel;
using System.Windows;

namespace CymeTia.Teach
{
    /// <summary>
    /// OperationTeachWindowA16.xaml 的交互逻辑
    /// </summary>
    public partial class OperationTeachWindowA16 : Window
    {
        /// <summary>
        /// Current tutorial position. RecvMessage compares each incoming message against it, and
        /// OperationStep renders it. The constructor always overwrites this initial value.
        /// </summary>
        private eOperationStepA16 step = eOperationStepA16.PageDown_Click;
        /// <summary>
        /// These three flags hold the user's laser, spotlight and magnifier check states as they
        /// were before the tutorial. RestoryConfig writes them back.
        /// </summary>
        private bool bLaser = false;
        private bool bSpot = false;
        private bool bZoom = false;
        /// <summary>
        /// The initial value of 1 is replaced in the constructor before anything reads it.
        /// </summary>
        private double opacity = 1;
        /// <summary>
        /// Both screen-model snapshots are taken in the constructor. The initial Magnifier value is
        /// always overwritten there.
        /// </summary>
        private eScreenModel model = eScreenModel.Magnifier;
        private eScreenModel modelA16;

        /// <summary>
        /// The optional step lets a caller start the tutorial at any stage; it defaults to the
        /// page-down lesson.
        /// </summary>
        public OperationTeachWindowA16(eOperationStepA16 step = eOperationStepA16.PageDown_Click)
        {
            InitializeComponent();
            // The opacity has to be read before the next line overwrites it, otherwise the user's
            // value would be lost.
            opacity = APSla.CoolMainContent.SpotlightOpacity;
            APSla.CoolMainContent.SpotlightOpacity = 0.5;
            this.bLaser = APSla.CoolMainContent.bDlIsChecked;
            this.bSpot = APSla.CoolMainContent.bSpotlightIsChecked;
            this.bZoom = APSla.CoolMainContent.bMagnifierIsChecked;
            // All three functions are switched on for the whole tutorial. From this point the
            // user's own values exist only in the fields above.
            APSla.CoolMainContent.bDlIsChecked = true;
            APSla.CoolMainContent.bSpotlightIsChecked = true;
            APSla.CoolMainContent.bMagnifierIsChecked = true;
            // RecvMessage later changes both models (switchModelA16 at the page-up step,
            // switchModel at the close-pen step), so they are captured here first.
            this.model = APSla.CoolMainContent.switchModel;
            this.modelA16 = APSla.CoolMainContent.switchModelA16;
            this.step = step;
            // Renders the starting step so the window opens with text and a key already shown.
            OperationStep();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // At the close-pen step, closing ends the tutorial at once without asking for
            // confirmation.
            if (step == eOperationStepA16.Function_ClosePen)
            {
                this.Hide();
                APSla.CoolMainContent.bOperationTeach = true;
                RestoryConfig();
                return;
            }

            // Asks for confirmation with an empty message. Any result other than true restarts the
            // tutorial at PageDown_Click rather than at IntroduceToView, and the forced settings
            // stay in place.
            var result = OperationTeachMessage.Show(this, "");
            if (result == true)
            {
                APSla.CoolMainContent.bOperationTeach = true;
                RestoryConfig();
                this.Hide();
                return;
            }
            step = eOperationStepA16.PageDown_Click;
            OperationStep();
        }

        /// <summary>
        /// Redraws the window for the current step: it fills up to three text blocks with localized
        /// strings and shows the single key the user should press next.
        /// </summary>
        public void OperationStep()
        {
            #region
            // Every block is cleared first because each branch fills only some of them. Without
            // this, text from the previous step would stay on screen.
            tb_fun0.Text = "";
            tb_fun1.Text = "";
            tb_fun2.Text = "";
            tb_fun3.Text = "";
            tb_fun4.Text = "";

            // The introduction step shows no key button, so it cannot be advanced by pressing a
            // shown key.
            if (step == eOperationStepA16.IntroduceToView)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Welcome");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_SwitchM2");
                ShowHideButtnState(ButtnTypeA16.None);
            }
            else if (step == eOperationStepA16.PageDown_Click)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Welcome");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_PageDown_StartPreview");
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_PageDown_ClickPageDownPPT");
                ShowHideButtnState(ButtnTypeA16.BUTTON_PageDown);
            }
            else if (step == eOperationStepA16.PageUp_Click)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_OT_PageUp");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_PageUp_ClickPageUp");//单击翻页上键
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_PageUp_ClickPageUpPPT");
                ShowHideButtnState(ButtnTypeA16.BUTTON_PageUp);
            }
            else if (step == eOperationStepA16.Function_OpenLaser)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_OT_Laser");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_LongPress_Laser");// 长按"方向键左" 或"键盘左"
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_Click_CloseFunction_1");
                ShowHideButtnState(ButtnTypeA16.BUTTON_Left);
            }
            else if (step == eOperationStepA16.Function_LongPressPageDown)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_OT_Narrow");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_Narrow_LongPress");//在聚光灯模式中长按"翻页下键" 或"键盘下键 "
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_Narrow_LongPressOnes");
                ShowHideButtnState(ButtnTypeA16.BUTTON_PageDown);
            }
            else if (step == eOperationStepA16.Function_LongPressPageUp)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_OT_Enlarge");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_Enlarge_LongPress");// 在聚光灯模式中长按"翻页上键" 或"键盘上键"
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_Enlarge_LongPressOnes");
                ShowHideButtnState(ButtnTypeA16.BUTTON_PageUp);
            }
            else if (step == eOperationStepA16.Function_CloseLaser)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_OT_CloseLaser");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_CloseLaser_Click");// 单击"方向键左"或"键盘左"关闭激光笔
                ShowHideButtnState(ButtnTypeA16.BUTTON_Left);
            }
            else if (step == eOperationStepA16.Function_DoubleClickOpenPen)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_OT_SwitchPen");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_DoubleClick_OpenPen");// 双击"方向键左" 或双击"键盘左" 开启普通画笔
                ShowHideButtnState(ButtnTypeA16.BUTTON_Left);
            }
            else if (step == eOperationStepA16.Function_ClosePen)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_OT_ClosePen");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_ClosePen_Click");// 单击"方向键左" 或"键盘左"关闭画笔
                ShowHideButtnState(ButtnTypeA16.BUTTON_Left);
            }
            #endregion

            #region
            else if (step == eOperationStepA16.Function_OpenMagnifier)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_OT_Magnifier");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_LongPress_Magnifier");//长按"方向键右"或"键盘右"激活放大镜模式
                // This is the only step that fills tb_fun2.
                tb_fun2.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_Click_CloseFunction_2");
                ShowHideButtnState(ButtnTypeA16.BUTTON_Right);
            }
            else if (step == eOperationStepA16.Function_DoubleClickOpenSpot)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_OT_Switch");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_DoubleClick");// 双击"方向键右" "键盘右" 激活聚光灯模式
                ShowHideButtnState(ButtnTypeA16.BUTTON_Right);

            }
            else if (step == eOperationStepA16.Function_CloseSpot)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_OT_CloseSpot");
                // The close-spotlight step uses the same text key that the magnifier step placed
                // in tb_fun2, but shows it in tb_fun4.
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A16_Click_CloseFunction_2");//   单击"方向键右"或"键盘右"                   
                ShowHideButtnState(ButtnTypeA16.BUTTON_Right);
            }
            #endregion
        }

        /// <summary>
        /// 接收用户操作引导的消息
        /// </summary>
        /// <param name="msg"></param>
        public void RecvMessage(eOperationStepA16 msg)
        {
            // Each branch advances only when msg equals the current step. Any other message, or a
            // repeat of an earlier step, is ignored without effect. Example: while at
            // PageUp_Click, receiving PageDown_Click changes nothing, while receiving PageUp_Click
            // moves to Function_OpenLaser.
            if (step == eOperationStepA16.IntroduceToView)
            {
                if (msg == this.step)
                {
                    step = eOperationStepA16.PageDown_Click;
                    OperationStep();
                    return;
                }
            }
            else if (step == eOperationStepA16.PageDown_Click)
            {
                if (msg == this.step)
                {
                    step = eOperationStepA16.PageUp_Click;
                    OperationStep();
                    return;
                }
            }
            else if (step == eOperationStepA16.PageUp_Click)
            {
                if (msg == this.step)
                {
                    // Before the laser lessons begin, the A16 screen model is switched to the
                    // digital laser.
                    APSla.CoolMainContent.switchModelA16 = eScreenModel.Digitallaser;
                    step = eOperationStepA16.Function_OpenLaser;
                    OperationStep();
                    return;
                }
            }
            else if (step == eOperationStepA16.Function_OpenLaser)
            {
                if (msg == this.step)
                {
                    step = eOperationStepA16.Function_LongPressPageDown;
                    OperationStep();
                    return;
                }
            }
            else if (step == eOperationStepA16.Function_LongPressPageDown)
            {
                if (msg == this.step)
                {
                    step = eOperationStepA16.Function_LongPressPageUp;
                    OperationStep();
                    return;
                }
            }
            else if (step == eOperationStepA16.Function_LongPressPageUp)
            {
                if (msg == this.step)
                {
                    step = eOperationStepA16.Function_CloseLaser;
                    OperationStep();
                    return;
                }
            }
            else if (step == eOperationStepA16.Function_CloseLaser)
            {
                if (msg == this.step)
                {
                    step = eOperationStepA16.Function_DoubleClickOpenPen;
                    OperationStep();
                    return;
                }
            }
            else if (step == eOperationStepA16.Function_DoubleClickOpenPen)
            {
                if (msg == this.step)
                {
                    step = eOperationStepA16.Function_ClosePen;
                    OperationStep();
                    return;
                }
            }
            else if (step == eOperationStepA16.Function_ClosePen)
            {
                if (msg == this.step)
                {
                    // Before the magnifier and spotlight lessons begin, the main screen model is
                    // switched to Magnifier.
                    APSla.CoolMainContent.switchModel = eScreenModel.Magnifier;
                    step = eOperationStepA16.Function_OpenMagnifier;
                    OperationStep();
                    return;
                }
            }
            else if (step == eOperationStepA16.Function_OpenMagnifier)
            {
                if (msg == this.step)
                {
                    step = eOperationStepA16.Function_DoubleClickOpenSpot;
                    OperationStep();
                    return;
                }
            }
            else if (step == eOperationStepA16.Function_DoubleClickOpenSpot)
            {
                if (msg == this.step)
                {
                    step = eOperationStepA16.Function_CloseSpot;
                    OperationStep();
                    return;
                }
            }
            else if (step == eOperationStepA16.Function_CloseSpot)
            {
                if (msg == this.step)
                {
                    // The flag is set before the dialog, so it stays true even if the user chooses
                    // to go through the tutorial again.
                    APSla.CoolMainContent.bOperationTeach = true;
                    ShowHideButtnState(ButtnTypeA16.None);
                    var result = OperationTeachMessage.Show(this, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_Finish_Restart"));
                    // A true result restores the settings and hides the window. Any other result
                    // loops back to PageDown_Click without restoring, so the tutorial settings
                    // remain active for the repeat.
                    if (result == true)
                    {
                        RestoryConfig();
                        this.Hide();
                        return;
                    }
                    step = eOperationStepA16.PageDown_Click;
                    OperationStep();
                }
            }
        }

        /// <summary>
        /// Writes all six values captured in the constructor back to the shared content object. It
        /// is called only on the two exit paths and never on a restart, so the snapshots stay valid
        /// for the whole session.
        /// </summary>
        private void RestoryConfig()
        {
            APSla.CoolMainContent.SpotlightOpacity = opacity;
            APSla.CoolMainContent.bDlIsChecked = this.bLaser;
            APSla.CoolMainContent.bSpotlightIsChecked = this.bSpot;
            APSla.CoolMainContent.bMagnifierIsChecked = this.bZoom;
            APSla.CoolMainContent.switchModel = this.model;
            APSla.CoolMainContent.switchModelA16 = this.modelA16;
        }

        /// <summary>
        /// Collapses all four key buttons and then shows at most one. For example, BUTTON_Left
        /// makes only btnKeyLeft visible, while None or any unmatched value leaves all four hidden.
        /// </summary>
        private void ShowHideButtnState(ButtnTypeA16 type)
        {
            btnKeyUp.Visibility = Visibility.Collapsed;
            btnKeyDown.Visibility = Visibility.Collapsed;
            btnKeyLeft.Visibility = Visibility.Collapsed;
            btnKeyRight.Visibility = Visibility.Collapsed;
            switch (type)
            {
                case ButtnTypeA16.BUTTON_PageDown:
                    btnKeyDown.Visibility = Visibility.Visible;
                    break;
                case ButtnTypeA16.BUTTON_PageUp:
                    btnKeyUp.Visibility = Visibility.Visible;
                    break;
                case ButtnTypeA16.BUTTON_Left:
                    btnKeyLeft.Visibility = Visibility.Visible;
                    break;
                case ButtnTypeA16.BUTTON_Right:
                    btnKeyRight.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }
    }
}
