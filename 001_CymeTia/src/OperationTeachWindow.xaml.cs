using CymeTia.Common;
using CymeTia.Common.APSla;
using CymeTia.ViewModel;
using CymeTia.View.Msg;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace CymeTia
{
    /// <summary>
    /// OperationTeachWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OperationTeachWindow : Window
    {
        /// <summary>
        /// Current tutorial step. It starts at PageDown_Click and moves forward only through
        /// RecvMessage. A restart or a declined close sets it back to PageDown_Click.
        /// </summary>
        private eOperationStep step = eOperationStep.PageDown_Click;
        /// <summary>
        /// Counts matching Function_Press messages; the step advances when it reaches exactly 3.
        /// Every path back to the first step resets it to 0. Without the reset, a second run would
        /// start at 3, the first press would make it 4, the == 3 test could never match again, and
        /// the tutorial would stay on Function_Press.
        /// </summary>
        private int pressTimes = 0;
        /// <summary>
        /// This field and the next three hold the user's own values, read in the constructor before
        /// they are overwritten. RestoryConfig writes them back, so they matter only once the
        /// constructor has run.
        /// </summary>
        private double opacity = 1;
        private bool bLaser = false;
        private bool bSpot = false;
        private bool bZoom = false;

        /// <summary>
        /// The user's screen mode, saved so that RestoryConfig can undo the two places in
        /// RecvMessage that force switchModelA9 to Digitallaser.
        /// </summary>
        private eScreenModel model = eScreenModel.Digitallaser;
        

        public OperationTeachWindow()
        {
            InitializeComponent();
            //设置gif显示路径
            WpfAnimatedGif.ImageBehavior.SetAnimatedSource(this.image, new BitmapImage(new Uri("pack://application:,,,/Images/gif/device.jpg")));

            //存储原有配置
            opacity = CoolMainContent.SpotlightOpacity;                    //聚光灯透明度                
            // The saved opacity has to be read on the line above, before this overwrite; swapping
            // the two lines would save 0.5 and lose the user's value.
            CoolMainContent.SpotlightOpacity = 0.5;                        //配置默认的透明度数据
                       
            bLaser = CoolMainContent.bDlIsChecked;                         //缓存电子激光笔状态
            bSpot = CoolMainContent.bSpotlightIsChecked;                   //缓存 聚光灯开启状态
            bZoom = CoolMainContent.bMagnifierIsChecked;                   //缓存放大镜开启状态

            // The three flags were cached just above, so forcing them on here for the demo can be
            // undone exactly on exit.
            CoolMainContent.bDlIsChecked = true;                           //默认开启电子激光笔
            CoolMainContent.bSpotlightIsChecked = true;                    //默认开启聚光灯
            CoolMainContent.bMagnifierIsChecked = true;                    //默认开启放大镜

            // The mode is saved only now, after the feature flags are set; RestoryConfig restores
            // it last.
            model = CoolMainContent.switchModelA9;

            // Draws the first step straight away, so the window opens on the PageDown_Click
            // instructions.
            OperationStep();
        }

        /// <summary>
        /// 操作演示窗口关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // On the last step the tutorial is complete, so closing skips the confirmation dialog
            // and ends the tutorial directly.
            if (step == eOperationStep.Function_DoubleTouch)
            {
                // Hide leaves the window instance alive instead of closing it.
                this.Hide();
                CoolMainContent.bOperationTeach = true;
                RestoryConfig();
               return;
            }

            // Only an explicit true ends the tutorial. A false or null result (null when the
            // dialog closes without an answer) falls to the else branch and restarts from the
            // first step.
            bool? bReturn = OperationTeachMessage.Show(this, "");
            if (bReturn == true)
            {
                CoolMainContent.bOperationTeach = true;
                RestoryConfig();
                this.Hide();
            }
            else
            {
                // Same reset as btnRestart_Click: pressTimes must go back to 0 along with step, or
                // the three-press step could never complete.
                pressTimes = 0;
                step = eOperationStep.PageDown_Click;
                OperationStep();

            }
        }

        /// <summary>
        /// 每一步的操作演示
        /// </summary>
        public void OperationStep()
        {
            // All five text blocks are cleared first because most steps fill only some of them.
            // For example, Function_ClosePen sets only tb_fun0 and tb_fun4, so without this clear
            // the earlier step's tb_fun1 line would stay on screen.
            tb_fun0.Text = "";
            tb_fun1.Text = "";
            tb_fun2.Text = "";
            tb_fun3.Text = "";
            tb_fun4.Text = "";

            // Both end buttons start hidden; only the Function_DoubleTouch case makes them visible
            // again.
            btnIknow.Visibility = Visibility.Hidden;
            btnRestart.Visibility = Visibility.Hidden;

            // Each case puts the step title in tb_fun0 and the main instruction in tb_fun4, and
            // some add lines in tb_fun1 and tb_fun2. All text comes from the language definition
            // by key. ShowHideButtnState then shows the device button that the step uses.
            switch (step)
            {
                case eOperationStep.PageDown_Click:
                    {
                        //向前翻页
                        tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_PageDown");
                        tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PageDown_StartPreview");
                        tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PageDown_ClickPageDownPPT");

                        ShowHideButtnState(ButtnType.BUTTON_PageDown);

                        break;
                    }
                case eOperationStep.PageUp_Click:
                    {
                        //向后翻页
                        tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_PageUp");
                        tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PageUp_ClickPageUp");
                        tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PageUp_ClickPageUpPPT");

                        ShowHideButtnState(ButtnType.BUTTON_PageUp);
                        break;
                    }
                case eOperationStep.Function_Touch:
                    {
                        tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_Touch");
                        tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Touch_OneTime");
                        tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Touch_CanCloseFunction");

                        ShowHideButtnState(ButtnType.BUTTON_Function);

                        break;
                    }
                // This is the only step other than the last that also fills tb_fun2.
                case eOperationStep.Function_Press:
                    {
                        tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_Switch");
                        tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Switch_PressThree");
                        tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Switch_SwithFunction");
                        tb_fun2.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Switch_CloseFunction");

                        ShowHideButtnState(ButtnType.BUTTON_Function);
                        break;
                    }
                case eOperationStep.Function_LongPress:
                    {
                        tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Pen_Open");
                        tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Pen_LongPress");
                        tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Pen_LongPressOnes");
                        ShowHideButtnState(ButtnType.BUTTON_Function);
                        break;
                    }
                case eOperationStep.Function_ClosePen:
                    {
                        tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Pen_Close");
                        tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Pen_CloseFunction");
                        
                        ShowHideButtnState(ButtnType.BUTTON_Function);
                        break;
                    }
                case eOperationStep.Function_LongTouch:
                    {
                        tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_Open");
                        tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Open_LongPress");
                        tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Open_LongPressOnes");
                        ShowHideButtnState(ButtnType.BUTTON_Function);
                        break;
                    }
                case eOperationStep.Function_LongPressPageDown:
                    {
                        tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_Enlarge");
                        tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Enlarge_LongPress");
                        tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Enlarge_LongPressOnes");
                        ShowHideButtnState(ButtnType.BUTTON_PageDown);
                        break;
                    }
                case eOperationStep.Function_LongPressPageUp:
                    {
                        tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_Narrow");
                        tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Narrow_LongPress");
                        tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Narrow_LongPressOnes");
                        ShowHideButtnState(ButtnType.BUTTON_PageUp);
                        break;
                    }
                // This case and Function_CloseFlyMouse use the same instruction key and the same
                // two-button highlight; only the title differs.
                case eOperationStep.Function_FlyMouse:
                    {
                        tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Flymouse_Open");
                        tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Flymouse_PressTouchAndPageUp");
                        ShowHideButtnState(ButtnType.BUTTON_FlyMouse);
                        break;
                    }
                case eOperationStep.Function_CloseFlyMouse:
                    {
                        tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Flymouse_Close");
                        tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Flymouse_PressTouchAndPageUp");
                        ShowHideButtnState(ButtnType.BUTTON_FlyMouse);
                        break;
                    }
                case eOperationStep.Function_DoubleTouch:
                    {
                        tb_fun0.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OT_PhysicalLaser");
                        tb_fun4.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PhysicalLaser_DoubleTouch");
                        tb_fun1.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PhysicalLaser_Open");
                        tb_fun2.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PhysicalLaser_Close");
                        btnRestart.Visibility = Visibility.Visible;
                        btnIknow.Visibility = Visibility.Visible;
                        ShowHideButtnState(ButtnType.BUTTON_Function);
                        break;
                    }
            }

        }

        /// <summary>
        /// 接收消息
        /// </summary>
        public void RecvMessage(eOperationStep msg)
        {
            // The switch is on the current step, not on msg, and every case advances only when msg
            // equals that step. Any other message is ignored, so steps cannot be skipped. For
            // example, while on PageUp_Click a second PageDown_Click message does nothing.
            switch (step)
            {
                case eOperationStep.PageDown_Click:
                    {
                        if (msg == step)
                        {
                            step = eOperationStep.PageUp_Click;
                            OperationStep();
                        }

                        break;
                    }
                case eOperationStep.PageUp_Click:
                    {
                        if (msg == step)
                        {
                            step = eOperationStep.Function_Touch;
                            OperationStep();
                        }

                        break;
                    }
                case eOperationStep.Function_Touch:
                    {
                        if (msg == step)
                        {
                            step = eOperationStep.Function_Press;
                            // Entering Function_Press forces the screen mode to Digitallaser.
                            // Function_ClosePen does the same further down, and RestoryConfig puts
                            // the saved mode back on exit.
                            CoolMainContent.switchModelA9 = eScreenModel.Digitallaser;
                            OperationStep();
                        }

                        break;
                    }
                case eOperationStep.Function_Press:
                    {
                        if (msg == step)
                        {
                            // Worked count from a fresh start: the first and second Function_Press
                            // messages make pressTimes 1 and 2 and stay on this step. The third
                            // makes it 3 and moves to Function_LongPress.
                            pressTimes++;

                            if (pressTimes == 3)
                            {
                                step = eOperationStep.Function_LongPress;
                                OperationStep();
                            }
                        }
                        break;
                    }
                case eOperationStep.Function_LongPress:
                    {
                        if (msg == step)
                        {
                            step = eOperationStep.Function_ClosePen;
                            OperationStep();
                        }

                        break;
                    }
                case eOperationStep.Function_ClosePen:
                    {
                        if (msg == step)
                        {
                            step = eOperationStep.Function_LongTouch;
                            CoolMainContent.switchModelA9 = eScreenModel.Digitallaser;
                            OperationStep();
                        }
                        break;
                    }
                case eOperationStep.Function_LongTouch:
                    {
                        if (msg == step)
                        {
                            step = eOperationStep.Function_LongPressPageDown;
                            OperationStep();
                        }
                        break;
                    }
                case eOperationStep.Function_LongPressPageDown:
                    {
                        if (msg == step)
                        {
                            step = eOperationStep.Function_LongPressPageUp;
                            OperationStep();
                        }
                        break;
                    }
                case eOperationStep.Function_LongPressPageUp:
                    {
                        if (msg == step)
                        {
                            step = eOperationStep.Function_FlyMouse;
                            OperationStep();
                        }
                        break;
                    }
                case eOperationStep.Function_FlyMouse:
                    {
                        if (msg == step)
                        {
                            step = eOperationStep.Function_CloseFlyMouse;
                            OperationStep();
                        }
                        break;
                    }
                case eOperationStep.Function_CloseFlyMouse:
                    {
                        if (msg == step)
                        {
                            step = eOperationStep.Function_DoubleTouch;
                            OperationStep();
                        }
                        break;
                    }
                case eOperationStep.Function_DoubleTouch:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// "再来一遍"按钮 按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRestart_Click(object sender, RoutedEventArgs e)
        {
            // Restarts the tutorial without touching CoolMainContent, so the demo settings from
            // the constructor stay in force.
            pressTimes = 0;
            step = eOperationStep.PageDown_Click;
            OperationStep();
        }

        /// <summary>
        /// "我知道了"按钮 按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnIknow_Click(object sender, RoutedEventArgs e)
        {
            // Marks the tutorial as done before restoring settings, the same order used in both
            // exit paths of BtnClose_Click.
            CoolMainContent.bOperationTeach = true;

            RestoryConfig();
            this.Hide();
        }
        
        /// <summary>
        /// 恢复配置
        /// </summary>
        private void RestoryConfig()
        {
            // Each value the constructor changed is written back from its cached copy. Any new
            // setting that the constructor changes needs a matching line here, or it will stay in
            // its demo state after the window hides.
            CoolMainContent.SpotlightOpacity = opacity;                    //恢复聚光灯透明度 
            CoolMainContent.bDlIsChecked = bLaser;                         //恢复电子激光笔状态
            CoolMainContent.bSpotlightIsChecked = bSpot;                   //恢复 定屏聚光灯开启状态
            CoolMainContent.bMagnifierIsChecked = bZoom;                   //恢复放大镜开启状态
            CoolMainContent.switchModelA9 = model;                         //设回到初始模式
        }

        /// <summary>
        /// 控制按钮显示状态
        /// </summary>
        /// <param name="type"></param>
        private void ShowHideButtnState(ButtnType type)
        {
            // All three device buttons are hidden first, so only the buttons named by type remain
            // visible. A type that no case handles leaves none shown.
            btn_func.Visibility = Visibility.Hidden;
            btn_pagedown.Visibility = Visibility.Hidden;
            btn_pageup.Visibility = Visibility.Hidden;

            switch (type)
            {
                case ButtnType.BUTTON_Function:
                    btn_func.Visibility = Visibility.Visible;
                    break;
                case ButtnType.BUTTON_PageDown:
                    btn_pagedown.Visibility = Visibility.Visible;
                    break;
                case ButtnType.BUTTON_PageUp:
                    btn_pageup.Visibility = Visibility.Visible;
                    break;
                // The only type that shows two buttons at once: the function button and the
                // page-up button together.
                case ButtnType.BUTTON_FlyMouse:
                    btn_func.Visibility = Visibility.Visible;
                    btn_pageup.Visibility = Visibility.Visible;
                    break;
            }
        }
        
    }
}
