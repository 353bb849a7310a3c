/*
 * Lets the user choose what each of three press gestures (single click, double click, long press)
 * does for an up or a down key, with one possible choice being a keyboard shortcut recorded live.
 * InitData reads the saved choices, and SetCustomFun turns each one into a set of mutually
 * exclusive flags that the view binds to. FunctionCommand reacts to the view: it reloads the flags
 * when the gesture changes, and copies the checked function back into that gesture. While the
 * custom-key option is on, a global keyboard hook feeds NewKeyPress, which builds a text such as
 * "LControlKey+C" for the gesture being edited. SaveConfigToRegister writes the three choices to
 * the registry and notifies the main window.
 */
using CymeTia.Common;
using CymeTia.Helper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace CymeTia.ViewModel
{
    public class CustomKeyViewModel : ViewModelBase
    {
		#region 系统
		/// <summary>
		/// Created and installed in the constructor, and it stays installed until UninstallHook is
		/// called, so the owner must call that when the view closes.
		/// </summary>
		private KeyboardHook _keyboardHook = null;

		/// <summary>
		/// Current function for each gesture; only FunctionCommand and InitData assign these, and
		/// SaveConfigToRegister persists them.
		/// </summary>
		public eCustomKeyFun singleClickKey;
		public eCustomKeyFun doubleClickKey;
		public eCustomKeyFun pressClickKey;

		/// <summary>
		/// Keys currently held down during shortcut capture, in press order, capped by NewKeyPress
		/// at four entries.
		/// </summary>
		private List<System.Windows.Forms.Keys> shotKeyDown = new List<System.Windows.Forms.Keys> { };
		/// <summary>
		/// Released keys gathered for the combination being built; modifiers go to the front so
		/// they lead the resulting text.
		/// </summary>
		private List<System.Windows.Forms.Keys> shotKeyUp = new List<System.Windows.Forms.Keys> { };

		private List<int> singleClickList = new List<int>();
		private List<int> doubleClickList = new List<int>();
		private List<int> pressClickList = new List<int>();

		/// <summary>
		/// Working buffer for the joined combination; NewKeyPress empties it after each finished
		/// combination so shortcuts never run together.
		/// </summary>
		private string keyStr = string.Empty;
		#endregion

		/// <summary>
		///  无操作选项
		/// </summary>
		private bool _bNone = false;
		/// <summary>
		///  单击
		/// </summary>
		private bool _bSingleClick = true;
		/// <summary>
		/// 双击
		/// </summary>
		private bool _bDoubleClick = false;
		/// <summary>
		/// 长按
		/// </summary>
		private bool _bPress = false;

		/// <summary>
		/// 默认选项
		/// </summary>
		private bool _bDefault = true;

		/// <summary>
		/// 回退
		/// </summary>
		private bool _bBack = false;
		/// <summary>
		/// 前进
		/// </summary>
		private bool _bForward = false;
		/// <summary>
		/// 黑屏
		/// </summary>
		private bool _bBlankScreen = false;
		/// <summary>
		/// 上一首
		/// </summary>
		private bool _bLastSong = false;
		/// <summary>
		/// 下一首
		/// </summary>
		private bool _bNextSong = false;

		/// <summary>
		/// 向上滚动
		/// </summary>
		private bool _bScrollUp = false;
		/// <summary>
		/// 向下滚动
		/// </summary>
		private bool _bScrollDown = false;

		/// <summary>
		/// 音量增加
		/// </summary>
		private bool _bVolumeUp = false;
		/// <summary>
		/// 音量减少
		/// </summary>
		private bool _bVolumeDown = false;

		/// <summary>
		/// 启动演示
		/// </summary>
		private bool _bStartDemo = false;

		/// <summary>
		/// 上键
		/// </summary>
		private bool _bUpKey = false;
		/// <summary>
		/// 下键
		/// </summary>
		private bool _bDownKey = false;

		/// <summary>
		/// 自定义按键
		/// </summary>
		private bool _bCustomKey = false;

		//快捷键集合
		private string _singleClickString = "";
		private string _doubleClickString = "";
		private string _pressClickString = "";
		/// <summary>
		/// True enables the shortcut text box of the matching gesture; set only by the bCustomKey
		/// setter and SetCustomTextBoxState.
		/// </summary>
		private bool _bSingleClickString = false;
		private bool _bDoubleClickString = false;
		private bool _bPressClickString = false;

		/// <summary>
		/// The hook callback is registered before InstallHook so that no key event arrives without
		/// a handler.
		/// </summary>
		public CustomKeyViewModel()
		{
			_keyboardHook = new KeyboardHook();
			_keyboardHook.SetHookCallBack(new KeyboardHook.ProcessKeyHandle(NewKeyPress));
			_keyboardHook.InstallHook();
		}

		/// <summary>
		/// Expects three comma-separated "Function:value" entries in single, double, press order,
		/// e.g. "Default:,None:,CustomKey:LControlKey+C"; fewer entries, an unknown enum name, or a
		/// CustomKey entry without a colon throws.
		/// </summary>
		public void InitData(string custom)
		{
			// Double click and long press are applied first and single click last because each
			// SetCustomFun call clears all function flags, so the flags left showing belong to
			// single click, the gesture selected by default.
			string[] customs = custom.Split(',');
			doubleClickKey = (eCustomKeyFun)Enum.Parse(typeof(eCustomKeyFun), customs[1].Split(':')[0]);
			if (doubleClickKey == eCustomKeyFun.CustomKey)
			{
				DoubleClickString = customs[1].Split(':')[1];
			}
			
			SetCustomFun(doubleClickKey);

			pressClickKey = (eCustomKeyFun)Enum.Parse(typeof(eCustomKeyFun), customs[2].Split(':')[0]);
			if (pressClickKey == eCustomKeyFun.CustomKey)
			{
				PressClickString = customs[2].Split(':')[1];
			}
			
			SetCustomFun(pressClickKey);

			singleClickKey = (eCustomKeyFun)Enum.Parse(typeof(eCustomKeyFun), customs[0].Split(':')[0]);
			if (singleClickKey == eCustomKeyFun.CustomKey)
			{
				SingleClickString = customs[0].Split(':')[1];
			}

			SetCustomFun(singleClickKey);
		}

		/// <summary>
		/// 新的快捷键
		/// </summary>
		/// <param name="param"></param>
		/// <param name="handle"></param>
		private void NewKeyPress(KeyboardHook.HookStruct param, int flag, out bool handle)
		{
			// Assigned before the early return because C# requires an out parameter to be set on
			// every path.
			handle = true;
			// Capture runs only while the custom-key function is selected; otherwise key events
			// change nothing here.
			if (!bCustomKey)
				return;
			System.Windows.Forms.Keys pdKey = (System.Windows.Forms.Keys)param.vkCode;
			// Flag 0 marks a key press; any other value is treated as a release.
			if (flag == 0) //按键按下  
			{
				// The Contains test ignores auto-repeat while a key is held; the count test stops
				// adding once four keys are held.
				if (!shotKeyDown.Contains(pdKey) && shotKeyDown.Count <= 3)
				{
					shotKeyDown.Add(pdKey);
				}
			}
			else
			{
				// A release counts only if its press was recorded, so keys held before capture
				// began are dropped.
				if (shotKeyDown.Contains(pdKey))
				{
					// Shift, Control and Alt (Menu) keys go to the front, others to the back.
					// Pressing LControlKey then C and releasing C first gives [C], then
					// [LControlKey, C], which joins to "LControlKey+C".
					switch (pdKey)
					{
						case System.Windows.Forms.Keys.LShiftKey:
						case System.Windows.Forms.Keys.RShiftKey:
						case System.Windows.Forms.Keys.LControlKey:
						case System.Windows.Forms.Keys.RControlKey:
						case System.Windows.Forms.Keys.LMenu:
						case System.Windows.Forms.Keys.RMenu:
							{
								shotKeyUp.Insert(0, pdKey);
								break;
							}
						default:
							{
								shotKeyUp.Add(pdKey);
								break;
							}
					}
					shotKeyDown.Remove(pdKey);
					// The combination is complete only when every recorded key has been released.
					if (shotKeyDown.Count == 0)
					{
						//最终按键的组合
						for (int b = 0; b < shotKeyUp.Count; b++)
						{
							keyStr += shotKeyUp[b].ToString();
							if (b != shotKeyUp.Count - 1)
								keyStr += "+";
							else
								break;
						}
						// Cleared before the next combination starts so that keys from this one
						// are not carried over.
						shotKeyUp.Clear();
						// The text goes to whichever gesture is selected; if several gesture flags
						// were true, each would receive it.
						if (bSingleClick)
						{
							SingleClickString = keyStr;
						}
						if (bDoubleClick)
						{
							DoubleClickString = keyStr;
						}
						if (bPress)
						{
							PressClickString = keyStr;
						}
						keyStr = string.Empty;
					}
				}
			}
		}

		/// <summary>
		/// 卸载快捷键监听
		/// </summary>
		public void UninstallHook()
		{
			// Safe to call repeatedly; it only forwards to the hook when one exists.
			if (_keyboardHook != null)
				_keyboardHook.UninstallHook();
		}

		/// <summary>
		///  上
		/// </summary>
		public bool bUpKey
		{
			// Chooses which registry value SaveConfigToRegister writes: true selects the up-key
			// entry, false the down-key entry.
			get
			{
				return _bUpKey;
			}
			set
			{
				this._bUpKey = value;
				this.RaisePropertyChanged("bUpKey");
			}
		}
		/// <summary>
		///  下
		/// </summary>
		public bool bDownKey
		{
			get
			{
				return _bDownKey;
			}
			set
			{
				this._bDownKey = value;
				this.RaisePropertyChanged("bDownKey");
			}
		}

		/// <summary>
		///  单击
		/// </summary>
		public bool bSingleClick
		{
			// Starts true, so single click is the gesture being edited until the view selects
			// another.
			get
			{
				return _bSingleClick;
			}
			set
			{
				this._bSingleClick = value;
				this.RaisePropertyChanged("bSingleClick");
			}
		}

		/// <summary>
		///  双击
		/// </summary>
		public bool bDoubleClick
		{
			get
			{
				return _bDoubleClick;
			}
			set
			{
				this._bDoubleClick = value;
				this.RaisePropertyChanged("bDoubleClick");
			}
		}

		/// <summary>
		///  长按
		/// </summary>
		public bool bPress
		{
			get
			{
				return _bPress;
			}
			set
			{
				this._bPress = value;
				this.RaisePropertyChanged("bPress");
			}
		}

		/// <summary>
		///  默认选项
		/// </summary>
		public bool bDefault
		{
			// Starts true, matching a single-click function of Default before InitData runs.
			get
			{
				return _bDefault;
			}
			set
			{
				_bDefault = value;
				this.RaisePropertyChanged("bDefault");
			}
		}

		/// <summary>
		///  无操作选项
		/// </summary>
		public bool bNone
		{
			get
			{
				return _bNone;
			}
			set
			{
				_bNone = value;
				this.RaisePropertyChanged("bNone");
			}
		}

		/// <summary>
		///  回退
		/// </summary>
		public bool bBack
		{
			get
			{
				return _bBack;
			}
			set
			{
				_bBack = value;
				this.RaisePropertyChanged("bBack");
			}
		}

		/// <summary>
		///  前进
		/// </summary>
		public bool bForward
		{
			get
			{
				return _bForward;
			}
			set
			{
				_bForward = value;
				this.RaisePropertyChanged("bForward");
			}
		}

		/// <summary>
		///  黑屏
		/// </summary>
		public bool bBlankScreen
		{
			get
			{
				return _bBlankScreen;
			}
			set
			{
				_bBlankScreen = value;
				this.RaisePropertyChanged("bBlankScreen");
			}
		}

		/// <summary>
		///  上一首
		/// </summary>
		public bool bLastSong
		{
			get
			{
				return _bLastSong;
			}
			set
			{
				_bLastSong = value;
				this.RaisePropertyChanged("bLastSong");
			}
		}

		/// <summary>
		///  下一首
		/// </summary>
		public bool bNextSong
		{
			get
			{
				return _bNextSong;
			}
			set
			{
				_bNextSong = value;
				this.RaisePropertyChanged("bNextSong");
			}
		}

		/// <summary>
		///  向上滚动
		/// </summary>
		public bool bScrollUp
		{
			get
			{
				return _bScrollUp;
			}
			set
			{
				_bScrollUp = value;
				this.RaisePropertyChanged("bScrollUp");
			}
		}

		/// <summary>
		///  向下滚动
		/// </summary>
		public bool bScrollDown
		{
			get
			{
				return _bScrollDown;
			}
			set
			{
				_bScrollDown = value;
				this.RaisePropertyChanged("bScrollDown");
			}
		}

		/// <summary>
		///  音量增加
		/// </summary>
		public bool bVolumeUp
		{
			get
			{
				return _bVolumeUp;
			}
			set
			{
				_bVolumeUp = value;
				this.RaisePropertyChanged("bVolumeUp");
			}
		}

		/// <summary>
		///  音量减少
		/// </summary>
		public bool bVolumeDown
		{
			get
			{
				return _bVolumeDown;
			}
			set
			{
				_bVolumeDown = value;
				this.RaisePropertyChanged("bVolumeDown");
			}
		}

		/// <summary>
		///  启动演示
		/// </summary>
		public bool bStartDemo
		{
			get
			{
				return _bStartDemo;
			}
			set
			{
				_bStartDemo = value;
				this.RaisePropertyChanged("bStartDemo");
			}
		}

		/// <summary>
		/// Besides storing the value, turning this on enables the shortcut text box of the selected
		/// gesture, and turning it off disables that box; boxes of other gestures are left alone.
		/// </summary>
		public bool bCustomKey
		{
			get
			{
				return _bCustomKey;
			}
			set
			{
				_bCustomKey = value;
				if (bSingleClick)
				{
					bSingleClickString = value ? true : false; 
				}
				if (bSingleClick)
					bSingleClickString = value ? true : false;
				if (bDoubleClick)
					bDoubleClickString = value ? true : false;
				if (bPress)
					bPressClickString = value ? true : false;
				this.RaisePropertyChanged("bCustomKey");
			}
		}

		/// <summary>
		/// Holds the recorded shortcut; SaveConfigToRegister writes it only when singleClickKey is
		/// CustomKey.
		/// </summary>
		public string SingleClickString
		{
			get
			{
				return _singleClickString;
			}
			set
			{
				this._singleClickString = value;
				this.RaisePropertyChanged("SingleClickString");
			}
		}

		public bool bSingleClickString
		{
			get
			{
				return _bSingleClickString;
			}
			set
			{
				_bSingleClickString = value;
				this.RaisePropertyChanged("bSingleClickString");
			}
		}

		public string DoubleClickString
		{
			get
			{
				return _doubleClickString;
			}
			set
			{
				this._doubleClickString = value;
				this.RaisePropertyChanged("DoubleClickString");
			}
		}

		public bool bDoubleClickString
		{
			get
			{
				return _bDoubleClickString;
			}
			set
			{
				_bDoubleClickString = value;
				this.RaisePropertyChanged("bDoubleClickString");
			}
		}

		public string PressClickString
		{
			get
			{
				return _pressClickString;
			}
			set
			{
				this._pressClickString = value;
				this.RaisePropertyChanged("PressClickString");
			}
		}

		public bool bPressClickString
		{
			get
			{
				return _bPressClickString;
			}
			set
			{
				_bPressClickString = value;
				this.RaisePropertyChanged("bPressClickString");
			}
		}

		/// <summary>
		/// Enables at most the text box of the selected gesture while custom-key is on. The checks
		/// run in order, so if more than one gesture flag were true the last one, long press, would
		/// win. With custom-key off, all three boxes are disabled.
		/// </summary>
		private void SetCustomTextBoxState()
		{
			if (bCustomKey)
			{
				if (bSingleClick)
				{
					bSingleClickString = true;
					bDoubleClickString = false;
					bPressClickString = false;
				}
				if (bDoubleClick)
				{
					bSingleClickString = false;
					bDoubleClickString = true;
					bPressClickString = false;
				}
				if (bPress)
				{
					bSingleClickString = false;
					bDoubleClickString = false;
					bPressClickString = true;
				}
			}
			else
			{
				bSingleClickString = false;
				bDoubleClickString = false;
				bPressClickString = false;
			}
		}

		/// <summary>
		/// Every function flag is reset first so that exactly one stays true afterwards; the
		/// gesture flags, bUpKey and bDownKey are not touched.
		/// </summary>
		private void SetCustomFun(eCustomKeyFun type)
		{
			this.bDefault = false;
			this.bNone = false;
			this.bBlankScreen = false;
			this.bLastSong = false;
			this.bNextSong = false;
			this.bBack = false;
			this.bForward = false;
			this.bScrollUp = false;
			this.bScrollDown = false;
			this.bVolumeDown = false;
			this.bVolumeUp = false;
			this.bStartDemo = false;
			// Going through the setter also disables the shortcut text box of the selected gesture
			// before the matching flag may turn it back on.
			this.bCustomKey = false;
			if (type == eCustomKeyFun.Default)
			{
				this.bDefault = true;
			}
			else if (type == eCustomKeyFun.None)
			{
				this.bNone = true;
			}
			else if (type == eCustomKeyFun.BlankScreen)
			{
				this.bBlankScreen = true;
			}
			else if (type == eCustomKeyFun.Back)
			{
				this.bBack = true;
			}
			else if (type == eCustomKeyFun.Forward)
			{
				this.bForward = true;
			}
			else if (type == eCustomKeyFun.ScrollUp)
			{
				this.bScrollUp = true;
			}
			else if (type == eCustomKeyFun.ScrollDown)
			{
				this.bScrollDown = true;
			}
			else if (type == eCustomKeyFun.VolumeDown)
			{
				this.bVolumeDown = true;
			}
			else if (type == eCustomKeyFun.VolumeUp)
			{
				this.bVolumeUp = true;
			}
			else if (type == eCustomKeyFun.StartDemo)
			{
				this.bStartDemo = true;
			}
			else if (type == eCustomKeyFun.LastSong)
			{
				this.bLastSong = true;
			}
			else if (type == eCustomKeyFun.NextSong)
			{
				this.bNextSong = true;
			}
			else if (type == eCustomKeyFun.CustomKey)
			{
				this.bCustomKey = true;
			}
		}

		/// <summary>
		/// 监听ListView中的Command
		/// </summary>
		public ICommand FunctionCommand
		{
			get
			{
				// A new command is built on each get, and its second delegate lets it run at any
				// time.
				return new RelayCommand<string>((parameter) =>
				{
					if (!string.IsNullOrEmpty(parameter))
					{
						switch (parameter)
						{
							// The gesture cases run after the view changes the gesture choice: the
							// stored function of the newly selected gesture is loaded into the
							// flags, and the text boxes follow.
							case "singleClick":
								{
									if (bSingleClick)
										SetCustomFun(singleClickKey);
									SetCustomTextBoxState();
									break;
								}
							case "doubleClick":
								{
									if (bDoubleClick)
										SetCustomFun(doubleClickKey);
									SetCustomTextBoxState();
									break;
								}
							case "press":
								{
									if (bPress)
										SetCustomFun(pressClickKey);
									SetCustomTextBoxState();
									break;
								}
							case "default":
								{
									// The function cases run after a function option is toggled.
									// The option's flag is checked first, so a change that clears
									// it leaves the stored gesture function as it was.
									if (bDefault)
									{
										if (bSingleClick)
											singleClickKey = eCustomKeyFun.Default;
										if (bDoubleClick)
											doubleClickKey = eCustomKeyFun.Default;
										if (bPress)
											pressClickKey = eCustomKeyFun.Default;
									}
									break;
								}
							case "none":
								{
									if (bNone)
									{
										if (bSingleClick)
											singleClickKey = eCustomKeyFun.None;
										if (bDoubleClick)
											doubleClickKey = eCustomKeyFun.None;
										if (bPress)
											pressClickKey = eCustomKeyFun.None;
									}
									break;
								}
							case "BlankScreen":
								{
									if (bBlankScreen)
									{
										if (bSingleClick)
											singleClickKey = eCustomKeyFun.BlankScreen;
										if (bDoubleClick)
											doubleClickKey = eCustomKeyFun.BlankScreen;
										if (bPress)
											pressClickKey = eCustomKeyFun.BlankScreen;
									}
									break;
								}
							case "LastSong":
								{
									if (bLastSong)
									{
										if (bSingleClick)
											singleClickKey = eCustomKeyFun.LastSong;
										if (bDoubleClick)
											doubleClickKey = eCustomKeyFun.LastSong;
										if (bPress)
											pressClickKey = eCustomKeyFun.LastSong;
									}
									break;
								}
							case "NextSong":
								{
									if (bNextSong)
									{
										if (bSingleClick)
											singleClickKey = eCustomKeyFun.NextSong;
										if (bDoubleClick)
											doubleClickKey = eCustomKeyFun.NextSong;
										if (bPress)
											pressClickKey = eCustomKeyFun.NextSong;
									}
									break;
								}
							case "Back":
								{
									if (bBack)
									{
										if (bSingleClick)
											singleClickKey = eCustomKeyFun.Back;
										if (bDoubleClick)
											doubleClickKey = eCustomKeyFun.Back;
										if (bPress)
											pressClickKey = eCustomKeyFun.Back;
									}
									break;
								}
							case "Forward":
								{
									if (bForward)
									{
										if (bSingleClick)
											singleClickKey = eCustomKeyFun.Forward;
										if (bDoubleClick)
											doubleClickKey = eCustomKeyFun.Forward;
										if (bPress)
											pressClickKey = eCustomKeyFun.Forward;
									}
									break;
								}
							case "ScrollUp":
								{
									if (bScrollUp)
									{
										if (bSingleClick)
											singleClickKey = eCustomKeyFun.ScrollUp;
										if (bDoubleClick)
											doubleClickKey = eCustomKeyFun.ScrollUp;
										if (bPress)
											pressClickKey = eCustomKeyFun.ScrollUp;
									}
									break;
								}
							case "ScrollDown":
								{
									if (bScrollDown)
									{
										if (bSingleClick)
											singleClickKey = eCustomKeyFun.ScrollDown;
										if (bDoubleClick)
											doubleClickKey = eCustomKeyFun.ScrollDown;
										if (bPress)
											pressClickKey = eCustomKeyFun.ScrollDown;
									}
									break;
								}
							case "VolumeDown":
								{
									if (bVolumeDown)
									{
										if (bSingleClick)
											singleClickKey = eCustomKeyFun.VolumeDown;
										if (bDoubleClick)
											doubleClickKey = eCustomKeyFun.VolumeDown;
										if (bPress)
											pressClickKey = eCustomKeyFun.VolumeDown;
									}
									break;
								}
							case "VolumeUp":
								{
									if (bVolumeUp)
									{
										if (bSingleClick)
											singleClickKey = eCustomKeyFun.VolumeUp;
										if (bDoubleClick)
											doubleClickKey = eCustomKeyFun.VolumeUp;
										if (bPress)
											pressClickKey = eCustomKeyFun.VolumeUp;

									}
									break;
								}
							case "StartDemo":
								{
									if (bStartDemo)
									{
										if (bSingleClick)
											singleClickKey = eCustomKeyFun.StartDemo;
										if (bDoubleClick)
											doubleClickKey = eCustomKeyFun.StartDemo;
										if (bPress)
											pressClickKey = eCustomKeyFun.StartDemo;
									}
									break;
								}
							case "CustomKey":
								{
									if (bCustomKey)
									{
										if (bSingleClick)
											singleClickKey = eCustomKeyFun.CustomKey;
										if (bDoubleClick)
											doubleClickKey = eCustomKeyFun.CustomKey;
										if (bPress)
											pressClickKey = eCustomKeyFun.CustomKey;
										// Only this function case refreshes the text boxes,
										// because only the custom-key choice shows one.
										SetCustomTextBoxState();
									}
									break;
								}
							default:
								break;
						}
					}
				}, (parameter) =>
				{
					return true;
				});
			}
		}

		/// <summary>
		/// Writes the three choices back in the form InitData reads, e.g.
		/// "Default:,None:,CustomKey:LControlKey+C", and sends the new state to the device.
		/// </summary>
		public void SaveConfigToRegister() 
		{
			// Functions other than CustomKey are written with an empty value after the colon, so
			// InitData can read each entry back in the same place.
			string custom = string.Format("{0}:{1},{2}:{3},{4}:{5}",
				singleClickKey, singleClickKey == eCustomKeyFun.CustomKey ? SingleClickString : "",
				doubleClickKey, doubleClickKey == eCustomKeyFun.CustomKey ? DoubleClickString : "",
				pressClickKey, pressClickKey == eCustomKeyFun.CustomKey ? PressClickString : "");
			RegistryHelper.AddValue(bUpKey ? "UpKeyCustom" : "DownKeyCustom", custom);

			// Assumes the application's main window is a MainWindow; any other window type makes
			// this cast throw.
			MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
			mainWindow.SendStateData(true);
		}
	}
}
