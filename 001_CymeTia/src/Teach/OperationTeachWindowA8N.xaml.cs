/*
 * A guided tutorial window that walks the user through a fixed chain of steps: page down, page up,
 * laser, long presses, magnifier, double switch and pen. The constructor saves the spotlight
 * opacity, three feature flags and the switch model held on APSla.CoolMainContent, then forces the
 * opacity to 0.5 and all three flags on. RecvMessage receives step messages and advances only when
 * a message equals the current step, and OperationStep then redraws the prompts and the
 * highlighted key. Every exit path calls RestoryConfig to write the saved values back, sets
 * bOperationTeach and hides the window, while declining to finish restarts at PageDown_Click.
 */
using CymeTia.Common;
using APSla = CymeTia.Common.APSla;
using CymeTia.View.Msg;
using CymeTia.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace CymeTia.Teach
{
    /// <summary>
    /// OperationTeachWindowA8N.xaml 的交互逻辑
    /// </summary>
    public partial class OperationTeachWindowA8N : Window
    {
        /// <summary>
        /// Current tutorial step, read by OperationStep to pick prompts and by RecvMessage to
        /// decide which message advances the flow.
        /// </summary>
        eOperationStepA8N step = eOperationStepA8N.PageDown_Click;

        /// <summary>
        /// The default argument starts at PageDown_Click, so the Welcome step is shown only when a
        /// caller passes it explicitly; the restart paths below also go back to PageDown_Click.
        /// </summary>
        public OperationTeachWindowA8N(eOperationStepA8N step= eOperationStepA8N.PageDown_Click)
        {
            InitializeComponent();

            // The saved opacity must be read before the override below, otherwise RestoryConfig
            // would restore 0.5 instead of the user's value.
            opacity = APSla.CoolMainContent.SpotlightOpacity;
            //设置
            APSla.CoolMainContent.SpotlightOpacity = 0.5;

            // These three flags are captured before they are forced to true, so RestoryConfig can
            // put back whatever the user had chosen.
            bLaser = APSla.CoolMainContent.bDlIsChecked;
            bSpot = APSla.CoolMainContent.bSpotlightIsChecked;
            bZoom = APSla.CoolMainContent.bMagnifierIsChecked;

            // All three features are switched on for the whole tutorial, so the laser, spotlight
            // and magnifier steps can be tried regardless of the user's settings.
            APSla.CoolMainContent.bDlIsChecked = true;
            APSla.CoolMainContent.bSpotlightIsChecked = true;
            APSla.CoolMainContent.bMagnifierIsChecked = true;

            // Saved because the CloseLaser transition in RecvMessage overwrites switchModel with
            // Magnifier, and RestoryConfig writes this saved value back.
            model = APSla.CoolMainContent.switchModel;

            this.step = step;

            // Draws the starting step right away, so the window never appears with empty prompts.
            OperationStep();
        }




        /// <summary>
        /// 关闭指引
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // On the last step the close button ends the tutorial at once with no confirmation; on
            // any earlier step the user is asked first.
            if (step == eOperationStepA8N.Function_ClosePen)
            {
                //关闭
                this.Hide();
                APSla.CoolMainContent.bOperationTeach = true;
                RestoryConfig();
            }
            else
            {
                // A result of true confirms quitting. False or null, for example from a dismissed
                // dialog, sends the tutorial back to its first page-down step.
                bool? checkcode = OperationTeachMessage.Show(this, "");
                if (checkcode == true)
                {
                    APSla.CoolMainContent.bOperationTeach = true;
                    RestoryConfig();
                    this.Hide();
                }
                else
                {
                    // Restarting resets only the step; the forced settings stay active because
                    // RestoryConfig is not called here.
                    step = eOperationStepA8N.PageDown_Click;
                    OperationStep();
                }
            }
        }

        /// <summary>
        /// Ends the tutorial from any step by the same sequence as a confirmed close: set the flag,
        /// restore the settings, then hide.
        /// </summary>
        private void btnIknow_Click(object sender, RoutedEventArgs e)
        {
            APSla.CoolMainContent.bOperationTeach = true;
            RestoryConfig();
            this.Hide();
        }

        /// <summary>
        /// Jumps back to the first page-down step without touching the saved or forced settings.
        /// </summary>
        private void btnRestart_Click(object sender, RoutedEventArgs e)
        {
            step = eOperationStepA8N.PageDown_Click;
            OperationStep();
        }

        /// <summary>
        /// Writes back every value captured in the constructor. It does not reset step, so the
        /// window still holds the step it was on when it was hidden.
        /// </summary>
        private void RestoryConfig()
        {
            APSla.CoolMainContent.SpotlightOpacity = opacity;

            APSla.CoolMainContent.bDlIsChecked = bLaser;
            APSla.CoolMainContent.bSpotlightIsChecked = bSpot;
            APSla.CoolMainContent.bMagnifierIsChecked = bZoom;
            // This also undoes the Magnifier model set during the CloseLaser transition in
            // RecvMessage.
            APSla.CoolMainContent.switchModel = model;
        }


        /// <summary>
        /// 展示当前操作步骤
        /// </summary>
        public void OperationStep()
        {
            // All five text blocks are cleared first, because most steps fill only two or three of
            // them. Without this, text such as tb_fun1 from PageDown_Click would linger on steps
            // like CloseLaser that set only tb_fun0 and tb_fun4.
            tb_fun0.Text = "";
            tb_fun1.Text = "";
            tb_fun2.Text = "";
            tb_fun3.Text = "";
            tb_fun4.Text = "";

            // Both buttons are hidden on every redraw, and no step branch here makes them visible
            // again.
            btnIknow.Visibility = Visibility.Hidden;
            btnRestart.Visibility = Visibility.Hidden;

            // Each branch loads its texts by key from the current language definition, so the
            // wording follows the active language, and then highlights the one key the user must
            // press.
            if (step == eOperationStepA8N.Welcome)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Welcome");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_SwitchM2");
                ShowHideButtnState(ButtnTypeA8N.None);
            }
            else if (step == eOperationStepA8N.PageDown_Click)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Welcome");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_PageDown_StartPreview");
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_PageDown_ClickPageDownPPT");
                ShowHideButtnState(ButtnTypeA8N.BUTTON_PageDown);
            }
            else if (step == eOperationStepA8N.PageUp_Click)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_OT_PageUp");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_PageUp_ClickPageUp");
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_PageUp_ClickPageUpPPT");
                ShowHideButtnState(ButtnTypeA8N.BUTTON_PageUp);
            }
            else if (step == eOperationStepA8N.Function_OpenLaser)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_OT_Laser");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_LongPress_Laser");
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_Click_CloseFunction_1");
                ShowHideButtnState(ButtnTypeA8N.BUTTON_Laser);

            }
            else if (step == eOperationStepA8N.Function_LongPressPageDown)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_OT_Narrow");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_Narrow_LongPress");
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_Narrow_LongPressOnes");
                ShowHideButtnState(ButtnTypeA8N.BUTTON_PageDown);
            }
            else if (step == eOperationStepA8N.Function_LongPressPageUp)
            {

                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_OT_Enlarge");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_Enlarge_LongPress");
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_Enlarge_LongPressOnes");
                ShowHideButtnState(ButtnTypeA8N.BUTTON_PageUp);
            }
            else if (step == eOperationStepA8N.Function_CloseLaser)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_OT_CloseLaser");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_CloseLaser_Click");
                ShowHideButtnState(ButtnTypeA8N.BUTTON_Laser);
            }
            else if (step == eOperationStepA8N.Function_OpenMagnifier)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_OT_Magnifier");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_LongPress_Magnifier");
                // Unlike the laser step, this hint goes into tb_fun2 rather than tb_fun1.
                tb_fun2.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_Click_CloseFunction_2");
                ShowHideButtnState(ButtnTypeA8N.BUTTON_Left);
            }
            else if (step == eOperationStepA8N.Function_DoubleSwitch)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_OT_Switch");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_DoubleClick");
                ShowHideButtnState(ButtnTypeA8N.BUTTON_Left);
            }
            else if (step == eOperationStepA8N.Function_OpenPen)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_OT_Pen");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_LongPress_Pen");
                ShowHideButtnState(ButtnTypeA8N.BUTTON_Right);
            }
            else if (step == eOperationStepA8N.Function_ClosePen)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_OT_ClosePen");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_A8N_Click_CloseFunction_3");
                ShowHideButtnState(ButtnTypeA8N.BUTTON_Right);
            }
        }


        /// <summary>
        /// Advances the tutorial by exactly one step per matching message. Example: with step at
        /// PageUp_Click, a Function_OpenLaser message is ignored, while a PageUp_Click message
        /// moves step to Function_OpenLaser and redraws the laser prompts. Messages that do not
        /// match the current step never change anything, so steps cannot be skipped.
        /// </summary>
        public void RecvMessage(eOperationStepA8N msg)
        {
            if (step == eOperationStepA8N.Welcome)
            {
                if (msg == step)
                {
                    step = eOperationStepA8N.PageDown_Click;
                    OperationStep();
                }
            }
            else if (step == eOperationStepA8N.PageDown_Click)
            {
                if (msg == step)
                {
                    step = eOperationStepA8N.PageUp_Click;
                    OperationStep();
                }
            }
            else if (step == eOperationStepA8N.PageUp_Click)
            {
                if (msg == step)
                {
                    step = eOperationStepA8N.Function_OpenLaser;
                    OperationStep();
                }
            }
            else if (step == eOperationStepA8N.Function_OpenLaser)
            {
                if (msg == step)
                {
                    step = eOperationStepA8N.Function_LongPressPageDown;
                    OperationStep();
                }
            }
            else if (step == eOperationStepA8N.Function_LongPressPageDown)
            {
                if (msg == step)
                {
                    step = eOperationStepA8N.Function_LongPressPageUp;
                    OperationStep();
                }
            }
            else if (step == eOperationStepA8N.Function_LongPressPageUp)
            {
                if (msg == step)
                {
                    step = eOperationStepA8N.Function_CloseLaser;
                    OperationStep();
                }
            }
            else if (step == eOperationStepA8N.Function_CloseLaser)
            {
                if (msg == step)
                {
                    step = eOperationStepA8N.Function_OpenMagnifier;
                    // Entering the magnifier step also switches the main content into magnifier
                    // mode; the saved model is restored when the tutorial ends.
                    APSla.CoolMainContent.switchModel = eScreenModel.Magnifier;

                    OperationStep();
                }
            }
            else if (step == eOperationStepA8N.Function_OpenMagnifier)
            {
                if (msg == step)
                {
                    step = eOperationStepA8N.Function_DoubleSwitch;
                    OperationStep();
                }
            }
            else if (step == eOperationStepA8N.Function_DoubleSwitch)
            {
                if (msg == step)
                {
                    step = eOperationStepA8N.Function_OpenPen;
                    OperationStep();
                }
            }
            else if (step == eOperationStepA8N.Function_OpenPen)
            {
                if (msg == step)
                {
                    step = eOperationStepA8N.Function_ClosePen;
                    OperationStep();
                }
            }
            else if (step == eOperationStepA8N.Function_ClosePen)
            {
                if (msg == step)
                {
                    // The flag is set before the dialog appears, so it is already true even if the
                    // user then chooses to restart.
                    APSla.CoolMainContent.bOperationTeach = true;
                    bool? res = OperationTeachMessage.Show(this, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_Finish_Restart"));
                    // Only true closes the tutorial. False or null restarts at PageDown_Click and
                    // leaves the forced settings in place.
                    if (res == true)
                    {
                        RestoryConfig();
                        this.Hide();
                    }
                    else
                    {
                        step = eOperationStepA8N.PageDown_Click;
                        OperationStep(); 
                    }
                }
            }
        }


        /// <summary>
        /// 按钮状态展示
        /// </summary>
        /// <param name="type"></param>
        private void ShowHideButtnState(ButtnTypeA8N type)
        {
            // Every key highlight is hidden first, so exactly one stays visible afterwards;
            // ButtnTypeA8N.None matches no branch and leaves all five hidden, as on the Welcome
            // step.
            btnKeyUp.Visibility = Visibility.Hidden;
            btnKeyDown.Visibility = Visibility.Hidden;
            btn_laser.Visibility = Visibility.Hidden;
            btnKeyleft.Visibility = Visibility.Hidden;
            btnKeyRight.Visibility = Visibility.Hidden;

            if (type == ButtnTypeA8N.BUTTON_Laser)
            {
                btn_laser.Visibility = Visibility.Visible;
            }
            else if (type == ButtnTypeA8N.BUTTON_PageDown)
            {
                btnKeyDown.Visibility = Visibility.Visible;
            }
            else if (type == ButtnTypeA8N.BUTTON_PageUp)
            {
                btnKeyUp.Visibility = Visibility.Visible;
            }
            else if (type == ButtnTypeA8N.BUTTON_Left)
            {
                btnKeyleft.Visibility = Visibility.Visible;
            }
            else if (type == ButtnTypeA8N.BUTTON_Right)
            {
                btnKeyRight.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// The initial Magnifier value is always replaced in the constructor by the model current
        /// when the window was created.
        /// </summary>
        CymeTia.Common.eScreenModel model = CymeTia.Common.eScreenModel.Magnifier;




        #region 恢复配置

        /// <summary>
        /// Saved state of the three flags, in this order: bDlIsChecked, bSpotlightIsChecked and
        /// bMagnifierIsChecked. The constructor fills them and RestoryConfig writes them back.
        /// </summary>
        bool bLaser;
        bool bSpot;
        bool bZoom;

        /// <summary>
        /// The default of 1 is always overwritten in the constructor before it can be restored.
        /// </summary>
        double opacity = 1;
        #endregion
    }
}
