/*
 * Main window where the user picks displays and sets brightness, contrast and gamma on them with
 * three sliders, and keeps named presets with optional global hotkeys. Settings load in the
 * constructor, which also registers stored hotkeys, and are saved on close. Every slider change
 * builds a gamma ramp and sends it to the checked displays. A preset hotkey only selects its
 * preset in the list; the selection handler copies the preset into the sliders, and their change
 * events apply it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using JGamma.Settings;
using JTool.Helpers;
using WindowsDisplayAPI;

namespace JGamma
{
    public partial class MainWindow : Window
    {
        private const string SET_FILE = "JGamma.jcfg";

        private readonly nint HWND;
        private readonly Setting SETTING;
        private readonly ObservableCollection<PresetSource> PRESET;
        /// <summary>
        /// Usable displays in enumeration order; each entry's Index equals its position in this
        /// list, which ApplySetting relies on.
        /// </summary>
        private readonly List<DisplaySource> SRC = [];
        /// <summary>
        /// Ramp matching the reset slider values: 50 / 100 = 0.5 brightness, 50 / 100 = 0.5
        /// contrast, gamma 1.
        /// </summary>
        private readonly DisplayGammaRamp DEF_GAMMA = new(0.5, 0.5, 1.0);
        private WindowState _lastState;

        #region Main

        public MainWindow()
        {
            InitializeComponent();

            HWND = new WindowInteropHelper(this).Handle;

            SETTING = Setting.Load(SET_FILE) ?? new Setting();
            PRESET = new ObservableCollection<PresetSource>(SETTING.Preset.Select(p => new PresetSource(p)));
            // A stored hotkey that fails to register shows a warning at startup, but the preset
            // keeps its hotkey setting and is saved with it again.
            InitializePresetHotkey();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshDisplayers();
            ApplySetting();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            SaveSetting();
            TerminatePresetHotkey();
        }

        private void ApplySetting()
        {
            display.ItemsSource = SRC;
            // Stored indices are ascending because SaveSetting keeps SRC order, so once one is out
            // of range all later ones are too; e.g. stored [0, 2] with two displays checks only
            // display 0.
            foreach (var i in SETTING.SelectedDisplayer)
            {
                if (i >= SRC.Count) break;
                SRC[i].IsSelected = true;
            }

            list.ItemsSource = PRESET;

            // Setting the sliders fires ValueChanged, which already applies the restored ramp to
            // the checked displays.
            brightness.Value = SETTING.Current.Brightness;
            contrast.Value = SETTING.Current.Contrast;
            gamma.Value = SETTING.Current.Gamma;
        }

        private void SaveSetting()
        {
            SETTING.SelectedDisplayer = SRC.Where(static s => s.IsSelected).Select(static s => s.Index).ToArray();
            SETTING.Preset = [.. PRESET.Select(static p => new GammaSetting(p))];

            SETTING.Current.Brightness = brightness.Value;
            SETTING.Current.Contrast = contrast.Value;
            SETTING.Current.Gamma = gamma.Value;

            Setting.Save(SET_FILE, SETTING);
        }

        private void InitializePresetHotkey()
        {
            foreach (var p in PRESET)
            {
                var setting = p.Setting.Hotkey;
                if (setting != null)
                {
                    var h = RegisterHotkey(setting);

                    // A failed registration leaves HotkeyHelper null, so the preset exists but its
                    // key does nothing this session.
                    if (h == null)
                        _ = MessageBox.Show("Cannot Register Hotkey for '" + p.Name + "'.", nameof(JGamma), MessageBoxButton.OK, MessageBoxImage.Warning);
                    else
                    {
                        p.HotkeyHelper = h;
                        h.Pressed += Hotkey_Pressed;
                    }
                }
            }
        }

        private void TerminatePresetHotkey()
        {
            foreach (var p in PRESET)
            {
                var h = p.HotkeyHelper;
                if (h != null)
                {
                    h.Pressed -= Hotkey_Pressed;

                    h.Unregister();
                    h.Dispose();
                    h = null;
                }
            }
        }

        #endregion

        #region Display

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (SRC.Count == 0 || display.SelectedIndex < 0) return;

            // Every display takes the opposite of the highlighted row's check state, e.g. a
            // checked highlighted row unchecks all.
            var b = !SRC[display.SelectedIndex].IsSelected;

            foreach (var s in SRC)
                s.IsSelected = b;
        }

        private void RefreshDisplayers()
        {
            SRC.Clear();

            // Index counts only valid, available displays, so saved indices refer to this filtered
            // order and can point to a different display if the attached set changes.
            var index = 0;
            foreach (var d in Display.GetDisplays())
            {
                if (d != null && d.IsValid && d.IsAvailable)
                    SRC.Add(new DisplaySource(index++, d));
            }

            // Reassigning ItemsSource makes the list pick up the rebuilt entries, since a plain
            // List raises no change events.
            display.ItemsSource = SRC;
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            brightness.Value = 50;
            contrast.Value = 50;
            gamma.Value = 1;

            // Applied explicitly because the sliders may already hold these values, in which case
            // no ValueChanged fires.
            SetGamma(DEF_GAMMA);
        }

        #endregion

        #region Slider

        private void Slider_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is not System.Windows.Controls.Slider s) return;

            // Tag holds the slider's default as a boxed double; any other Tag makes the cast
            // throw.
            s.Value = (double)s.Tag;
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetGamma(CalculateGammaRamp());
        }

        private void SetGamma(DisplayGammaRamp ramp)
        {
            // Slider events can arrive before all three slider fields are assigned.
            if (brightness == null || contrast == null || gamma == null) return;

            var ds = FindSelectedDisplays();
            if (ds.Length == 0) return;

            foreach (var d in ds)
            {
                // Each display is set on its own so one that rejects the ramp does not stop the
                // rest.
                try
                {
                    d.GammaRamp = ramp;
                }
                catch { }
            }
        }

        private Display[] FindSelectedDisplays()
        {
            var ds = SRC.Where(static s => s.IsSelected).Select(static s => s.Display).ToArray();
            // No checked display: fall back to the highlighted row, or to none if nothing is
            // highlighted.
            if (ds.Length == 0)
            {
                var d = display.SelectedItem as DisplaySource;
                if (d == null) return [];

                ds = [d.Display];
            }

            return ds;
        }

        private DisplayGammaRamp CalculateGammaRamp()
        {
            if (brightness == null || contrast == null || gamma == null) return DEF_GAMMA;

            // Brightness and contrast are divided by 100; e.g. brightness 75, contrast 50, gamma
            // 1.2 gives a ramp of (0.75, 0.5, 1.2).
            return new(
                brightness.Value / 100,
                contrast.Value / 100,
                gamma.Value);
        }

        #endregion

        #region Hotkey

        private void Hotkey_Pressed(object sender, System.ComponentModel.HandledEventArgs e)
        {
            if (sender is not GlobalHotkeyHelper h) return;

            // Matches by helper reference; selecting the preset triggers List_SelectionChanged,
            // which applies it.
            var p = PRESET.SingleOrDefault(p => p.HotkeyHelper == h);
            if (p == null) return;

            list.SelectedItem = p;
        }

        private void Key_KeyDown(object sender, KeyEventArgs e)
        {
            // Swallows key presses so the text box never types them; the key is captured on
            // release instead.
            e.Handled = true;
        }

        private void Key_KeyUp(object sender, KeyEventArgs e)
        {
            // Ignores modifier, Windows, IME-mode and Sleep keys, plus Key.System, so only a main
            // key is stored; modifiers come from the checkboxes.
            if (e.Key is Key.None or >= Key.KanaMode and <= Key.HanjaMode or Key.LWin or Key.RWin or
                    Key.Sleep or >= Key.LeftShift and <= Key.RightAlt or Key.System) return;

            // Tag holds the real Key used for registration; Text is only its display.
            key.Tag = e.Key;
            key.Text = e.Key.ToString();
        }

        /// <summary>
        /// Validates the form, registers the hotkey and subscribes Hotkey_Pressed; the caller owns
        /// the returned helper, and null means nothing was registered.
        /// </summary>
        private GlobalHotkeyHelper TestHotkeySetting()
        {
            if (!CheckHotkeySetting()) return null;

            if (key.Tag is not Key k) return null;

            var h = RegisterHotkey(BuildModifiers(), k);

            if (h == null)
            {
                MessageBox.Show("Cannot Register Hotkey, please choose another one.", nameof(JGamma), MessageBoxButton.OK, MessageBoxImage.Warning);
                return null;
            }

            h.Pressed += Hotkey_Pressed;

            return h;
        }

        private HotkeySetting BuildHotkeySetting()
        {
            // Callers run this only after TestHotkeySetting succeeded, which has already checked
            // that Tag holds a Key.
            if (key.Tag is not Key k) throw new InvalidOperationException();

            return new(ctrlKey.IsChecked ?? false,
                altKey.IsChecked ?? false,
#pragma warning disable CA1416 // 验证平台兼容性
                winKey.IsChecked ?? false,
#pragma warning restore CA1416 // 验证平台兼容性
                shiftKey.IsChecked ?? false,
                k);
        }

        private bool CheckHotkeySetting()
        {
            if (key.Tag is not Key)
            {
                MessageBox.Show("Please Input Hotkey!", nameof(JGamma), MessageBoxButton.OK, MessageBoxImage.Warning);
                key.Focus();
                return false;
            }

            if (BuildModifiers() == ModifierKeys.None)
            {
                MessageBox.Show("Please select at least one Modifier Key!", nameof(JGamma), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        private ModifierKeys BuildModifiers()
        {
            // Combines the ticked boxes as flags, e.g. Alt and Ctrl ticked gives Alt | Control.
            var m = ModifierKeys.None;

            if (altKey.IsChecked ?? false) m |= ModifierKeys.Alt;
            if (shiftKey.IsChecked ?? false) m |= ModifierKeys.Shift;
            if (ctrlKey.IsChecked ?? false) m |= ModifierKeys.Control;
            if (winKey.IsChecked ?? false) m |= ModifierKeys.Windows;

            return m;
        }

        private GlobalHotkeyHelper RegisterHotkey(HotkeySetting setting)
        {
            return RegisterHotkey(setting.ModifierKeys, setting.Key);
        }

        private GlobalHotkeyHelper RegisterHotkey(ModifierKeys mods, Key key)
        {
            var h = new GlobalHotkeyHelper(mods, key);

            if (!h.Register(HWND)) return null;

            return h;
        }

        /// <summary>
        /// Unhooks, unregisters and disposes the helper, then clears the stored hotkey too, so the
        /// next save writes the preset without one.
        /// </summary>
        private void RemoveHotkey(PresetSource p)
        {
            if (p.HotkeyHelper != null)
            {
                p.HotkeyHelper.Pressed -= Hotkey_Pressed;

                p.HotkeyHelper.Unregister();
                p.HotkeyHelper.Dispose();
                p.HotkeyHelper = null;
            }
            p.Setting.Hotkey = null;
        }

        #endregion

        #region Preset

        private void List_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ApplyPreset();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (list.SelectedItem is not PresetSource p) return;

            if (MessageBox.Show("Do you want to remove '" + p.Name + "'?", nameof(JGamma), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            // The hotkey is released before removal so it does not stay registered for a preset no
            // longer in the list.
            if (p.HotkeyHelper != null)
                RemoveHotkey(p);

            _ = PRESET.Remove(p);
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (SavePreset())
                list.Text = name.Text;
        }

        private bool SavePreset()
        {
            // Three-way result: false aborts, true means a new name, null means an existing preset
            // the user agreed to override.
            var b = CheckPresetNameIsValid();
            if (b == false) return false;

            GlobalHotkeyHelper h = null;

            if (b == true)
            {
                // The hotkey is registered before the preset is added, so a failed registration
                // adds nothing.
                if (hotkey.IsChecked == true)
                {
                    h = TestHotkeySetting();
                    if (h == null)
                        return false;
                }

                PRESET.Add(new(new(
                    name.Text,
                    brightness.Value,
                    contrast.Value,
                    gamma.Value,
                    h != null ? BuildHotkeySetting() : null), h));

                return true;
            }

            var p = PRESET.SingleOrDefault(x => x.Name == name.Text);
            if (p == null) return false;

            if (hotkey.IsChecked == true)
            {
                // The old registration is dropped first so the same combination can be registered
                // again; if the new one fails, false is returned with the old hotkey already
                // removed and the values not updated.
                if (p.HotkeyHelper != null)
                    RemoveHotkey(p);

                h = TestHotkeySetting();
                if (h == null) return false;

                p.Setting.Hotkey = BuildHotkeySetting();
                p.HotkeyHelper = h;
            }
            else if (p.HotkeyHelper != null)
            {
                RemoveHotkey(p);
            }

            UpdatePreset(p);

            return true;
        }

        private void UpdatePreset(PresetSource p)
        {
            p.Setting.Brightness = brightness.Value;
            p.Setting.Contrast = contrast.Value;
            p.Setting.Gamma = gamma.Value;
        }

        private bool? CheckPresetNameIsValid()
        {
            // Trims in place, so stored and compared names never carry surrounding spaces.
            name.Text = name.Text.Trim();
            if (name.Text.Length == 0)
            {
                MessageBox.Show("Please Enter Name!", nameof(JGamma), MessageBoxButton.OK, MessageBoxImage.Warning);
                name.Focus();
                return false;
            }

            // Exact, case-sensitive match, so 'Night' and 'night' are separate presets.
            if (PRESET.Any(p => p.Name == name.Text))
            {
                if (MessageBox.Show("Preset '" + name.Text + "' is already existed. Override it?", nameof(JGamma), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    name.Focus();
                    return false;
                }

                return null;
            }

            return true;
        }

        private bool ApplyPreset()
        {
            if (list.SelectedItem is not PresetSource p) return false;

            // Setting the sliders raises ValueChanged, which pushes the preset's ramp to the
            // selected displays.
            brightness.Value = p.Setting.Brightness;
            contrast.Value = p.Setting.Contrast;
            gamma.Value = p.Setting.Gamma;

            name.Text = p.Setting.Name;

            var h = p.Setting.Hotkey;
            if (h == null)
            {
                // No hotkey: clear all boxes and the captured key so a later save does not reuse
                // the previous preset's combination.
                hotkey.IsChecked = altKey.IsChecked = ctrlKey.IsChecked = shiftKey.IsChecked = winKey.IsChecked = false;
                key.Clear();
                key.Tag = null;
            }
            else
            {
                hotkey.IsChecked = true;
                altKey.IsChecked = h.Alt;
                ctrlKey.IsChecked = h.Ctrl;
                shiftKey.IsChecked = h.Shift;
                winKey.IsChecked = h.Win;
                key.Text = h.Key.ToString();
                key.Tag = h.Key;
            }

            return true;
        }

        #endregion

        #region Notify

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            Show();
            WindowState = _lastState;
            Activate();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == WindowStateProperty)
            {
                // Minimizing hides the window instead, remembering the prior state so Open_Click
                // restores it rather than leaving it minimized.
                if (e.NewValue is WindowState w && w == WindowState.Minimized)
                {
                    if (e.OldValue is WindowState s)
                        _lastState = s;

                    Hide();
                }
            }
        }
    }
}
