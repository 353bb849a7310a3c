/*
 * Tutorial window that takes the user through a fixed sequence of device actions one step at a
 * time. The constructor saves the shared CoolMainContent settings, namely spotlight opacity, three
 * feature switches and switchModelA9, then forces teaching values and shows the first step.
 * RecvMessage moves to the next step only when the incoming step equals the current one, and
 * OperationStep redraws the texts and the button hint for that step. Every path that closes the
 * window sets bOperationTeach and calls RestoryConfig, which puts the saved settings back.
 */
using CymeTia.Common;
using APSla = CymeTia.Common.APSla;
using CymeTia.View.Msg;
using CymeTia.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WpfAnimatedGif;

namespace CymeTia.Teach
{
    /// <summary>
    /// OperationTeachWindowA9M.xaml 的交互逻辑
    /// </summary>
    public partial class OperationTeachWindowA9M : Window
    {
        /// <summary>
        /// Current step; it starts at PageDown_Click, and both restart paths reset it there.
        /// </summary>
        private eOperationStep step = eOperationStep.PageDown_Click;
        /// <summary>
        /// Counts Function_Press messages; the step advances on the third one, and both restart
        /// paths set it back to zero.
        /// </summary>
        private int pressTimes = 0;
        /// <summary>
        /// Laser, spotlight and magnifier switches as they were before the constructor forces them
        /// on; RestoryConfig writes them back.
        /// </summary>
        private bool bLaser, bSpot, bZoom;
        /// <summary>
        /// Holds 1.0 only until the constructor copies in the real spotlight opacity.
        /// </summary>
        private double opacity = 1.0;
        /// <summary>
        /// switchModelA9 as it was on entry; RecvMessage overwrites the shared value at
        /// Function_Touch, so this copy is what gets restored.
        /// </summary>
        private eScreenModel model;
        public OperationTeachWindowA9M()
        {
            InitializeComponent();
            ImageBehavior.SetAnimatedSource(image, new BitmapImage(new Uri("pack://application:,,,/Images/gif/device.jpg")));
            // Each shared value is read before it is overwritten, so RestoryConfig can undo
            // exactly what this window changed.
            opacity = APSla.CoolMainContent.SpotlightOpacity;
            // Dims the spotlight to 0.5 for the duration of the tutorial.
            APSla.CoolMainContent.SpotlightOpacity = 0.5;
            bLaser = APSla.CoolMainContent.bDlIsChecked;
            bSpot = APSla.CoolMainContent.bSpotlightIsChecked;
            bZoom = APSla.CoolMainContent.bMagnifierIsChecked;
            // All three features stay on for the whole tutorial, whatever the user had set.
            APSla.CoolMainContent.bDlIsChecked = true;
            APSla.CoolMainContent.bSpotlightIsChecked = true;
            APSla.CoolMainContent.bMagnifierIsChecked = true;
            model = APSla.CoolMainContent.switchModelA9;
            
            // Draws the first step's texts and button hint.
            OperationStep();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // At the final step the window closes without asking.
            if(step == eOperationStep.Function_DoubleTouch)
            {
                this.Hide();
                APSla.CoolMainContent.bOperationTeach = true;
                RestoryConfig();
            }
            else
            {
                // At any earlier step the user is asked first; any result other than true restarts
                // from the first step instead of staying on the current one.
                var result = OperationTeachMessage.Show(this, "");
                if (result == true)
                {
                    APSla.CoolMainContent.bOperationTeach = true;
                    RestoryConfig();
                    Hide();
                }
                else
                {
                    // Both the counter and the step are reset; otherwise Function_Press would
                    // resume partway through its count.
                    pressTimes = 0;
                    step = eOperationStep.PageDown_Click;
                    OperationStep();
                }
            }          
        }

        /// <summary>
        /// Clears all five text blocks and hides both finish buttons first, so nothing from the
        /// previous step lingers; each branch then fills only the blocks it uses. For example,
        /// Function_Press fills tb_fun0, tb_fun4, tb_fun1 and tb_fun2, while PageDown_Click leaves
        /// tb_fun2 and tb_fun3 empty.
        /// </summary>
        public void OperationStep()
        {
            tb_fun0.Text = "";
            tb_fun1.Text = "";
            tb_fun2.Text = "";
            tb_fun3.Text = "";
            tb_fun4.Text = "";
            btnIknow.Visibility = Visibility.Hidden;
            btnRestart.Visibility = Visibility.Hidden;

            if (step == eOperationStep.PageDown_Click)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Welcome");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PageDown_StartPreview");
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PageDown_ClickPageDownPPT");
                ShowHideButtnState(ButtnType.BUTTON_PageDown);
            }
            else if (step == eOperationStep.PageUp_Click)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_PageUp");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PageUp_ClickPageUp");
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PageUp_ClickPageUpPPT");
                ShowHideButtnState(ButtnType.BUTTON_PageUp);
            }
            else if (step == eOperationStep.Function_Touch)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_Touch");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Touch_OneTime");
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Touch_CanCloseFunction");
                ShowHideButtnState(ButtnType.BUTTON_Function);
            }
            else if (step == eOperationStep.Function_Press)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_Switch");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Switch_PressThree");
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Switch_SwithFunction");
                tb_fun2.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Switch_CloseFunction");
                ShowHideButtnState(ButtnType.BUTTON_Function);
            }
            else if (step == eOperationStep.Function_LongPress)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_PhysicalLaser");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Pen_LongPress");
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PhysicalLaser_Open");
                tb_fun3.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_ClosePhysicalLaser");
                ShowHideButtnState(ButtnType.BUTTON_Function);
            }
            else if (step == eOperationStep.Function_LongTouch)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_Open");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Open_LongPress");
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Open_LongPressOnes");
                ShowHideButtnState(ButtnType.BUTTON_Function);
            }
            else if (step == eOperationStep.Function_LongPressPageDown)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_Enlarge");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Enlarge_LongPress");
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Enlarge_LongPressOnes");
                ShowHideButtnState(ButtnType.BUTTON_PageDown);
            }
            else if (step == eOperationStep.Function_LongPressPageUp)
            {
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_Narrow");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Narrow_LongPress");
                tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Narrow_LongPressOnes");
                ShowHideButtnState(ButtnType.BUTTON_PageUp);
            }
            else if (step == eOperationStep.Function_FlyMouse)
            {
                // The fly-mouse steps leave tb_fun1 empty and light up the function and page-up
                // hints together.
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Flymouse_Open");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Flymouse_PressTouchAndPageUp");
                ShowHideButtnState(ButtnType.BUTTON_FlyMouse);
            }
            else if (step == eOperationStep.Function_CloseFlyMouse)
            {
                // Uses the same instruction text as the opening step; only the title differs.
                tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Flymouse_Close");
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Flymouse_PressTouchAndPageUp");
                ShowHideButtnState(ButtnType.BUTTON_FlyMouse);
            }
            else if (step == eOperationStep.Function_DoubleTouch)
            {
                // Last step: it has no title and is the only step that shows the restart and
                // I-know buttons.
                tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_Finish_Restart");
                btnRestart.Visibility = Visibility.Visible;
                btnIknow.Visibility = Visibility.Visible;
                ShowHideButtnState(ButtnType.BUTTON_Function);
            }
        }

        /// <summary>
        /// Each branch requires msg to equal the current step, so messages meant for other steps
        /// are ignored. Steps advance strictly in order: PageDown_Click, PageUp_Click,
        /// Function_Touch, Function_Press, Function_LongPress, Function_LongTouch,
        /// Function_LongPressPageDown, Function_LongPressPageUp, Function_FlyMouse,
        /// Function_CloseFlyMouse, Function_DoubleTouch. No branch handles Function_DoubleTouch, so
        /// the last step stays on screen until a button is used.
        /// </summary>
        public void RecvMessage(eOperationStep msg)
        {
            if (step == eOperationStep.PageDown_Click && msg == step)
            {
                step = eOperationStep.PageUp_Click;
                OperationStep();
            }
            else if (step == eOperationStep.PageUp_Click && msg == step)
            {
                step = eOperationStep.Function_Touch;
                OperationStep();
            }
            else if (step == eOperationStep.Function_Touch && msg == step)
            {
                step = eOperationStep.Function_Press;
                // Sets the shared mode to Digitallaser on entering the press step; RestoryConfig
                // later writes back the saved model.
                APSla.CoolMainContent.switchModelA9 = eScreenModel.Digitallaser;
                OperationStep();
            }
            else if (step == eOperationStep.Function_Press && msg == step)
            {
                // Example: three Function_Press messages take pressTimes to 1, 2 and 3, and only
                // the third advances the step; after that the step no longer matches, so the count
                // stops.
                pressTimes++;
                if(pressTimes == 3)
                {
                    step = eOperationStep.Function_LongPress;
                    OperationStep();
                }
            }
            else if (step == eOperationStep.Function_LongPress && msg == step)
            {
                step = eOperationStep.Function_LongTouch;
                OperationStep();
            }
            else if (step == eOperationStep.Function_LongTouch && msg == step)
            {
                step = eOperationStep.Function_LongPressPageDown;
                OperationStep();
            }
            else if (step == eOperationStep.Function_LongPressPageDown && msg == step)
            {
                step = eOperationStep.Function_LongPressPageUp;
                OperationStep();
            }
            else if (step == eOperationStep.Function_LongPressPageUp && msg == step)
            {
                step = eOperationStep.Function_FlyMouse;
                OperationStep();
            }
            else if (step == eOperationStep.Function_FlyMouse && msg == step)
            {
                step = eOperationStep.Function_CloseFlyMouse;
                OperationStep();
            }
            else if (step == eOperationStep.Function_CloseFlyMouse && msg == step)
            {
                step = eOperationStep.Function_DoubleTouch;
                OperationStep();
            }
        }

        /// <summary>
        /// Restarts without calling RestoryConfig, so the forced teaching values, including the
        /// Digitallaser mode if it was reached, stay in effect.
        /// </summary>
        private void btnRestart_Click(object sender, RoutedEventArgs e)
        {
            pressTimes = 0;
            step = eOperationStep.PageDown_Click;
            OperationStep();
        }

        /// <summary>
        /// Follows the same close sequence as BtnClose_Click at the last step.
        /// </summary>
        private void btnIknow_Click(object sender, RoutedEventArgs e)
        {
            APSla.CoolMainContent.bOperationTeach = true;
            RestoryConfig();
            Hide();
        }

        /// <summary>
        /// Writes back every value the constructor saved. Each close path calls it, so the shared
        /// settings return to their state from before the tutorial.
        /// </summary>
        private void RestoryConfig()
        {
            APSla.CoolMainContent.SpotlightOpacity = opacity;
            APSla.CoolMainContent.bDlIsChecked = bLaser;
            APSla.CoolMainContent.bSpotlightIsChecked = bSpot;
            APSla.CoolMainContent.bMagnifierIsChecked = bZoom;
            APSla.CoolMainContent.switchModelA9 = model;
        }

        /// <summary>
        /// Hides all three hint buttons, then shows the ones for type; BUTTON_FlyMouse is the only
        /// type that shows two, btn_func and btn_pageup.
        /// </summary>
        private void ShowHideButtnState(ButtnType type)
        {
            btn_func.Visibility = Visibility.Hidden;
            btn_pagedown.Visibility = Visibility.Hidden;
            btn_pageup.Visibility = Visibility.Hidden;

            if(type == ButtnType.BUTTON_Function)
            {
                btn_func.Visibility = Visibility.Visible;
            }
            else if (type == ButtnType.BUTTON_PageDown)
            {
                btn_pagedown.Visibility = Visibility.Visible;
            }
            else if (type == ButtnType.BUTTON_PageUp)
            {
                btn_pageup.Visibility = Visibility.Visible;
            }
            else if (type == ButtnType.BUTTON_FlyMouse)
            {
                btn_func.Visibility = Visibility.Visible;
                btn_pageup.Visibility = Visibility.Visible;
            }
        }
    }
}
