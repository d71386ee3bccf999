/*
 * Pairs a stored gamma preset with the live hotkey helper registered for it, which the main window
 * sets, swaps and disposes. Name is a dependency property copied once from the setting in the
 * constructor, so later changes to Setting.Name do not show.
 */
using System.Windows;
using JGamma.Settings;
using JTool.Helpers;

namespace JGamma
{
    public class PresetSource : DependencyObject
    {
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register(nameof(Name), typeof(string), typeof(PresetSource));

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public GammaSetting Setting { get; set; }
        public GlobalHotkeyHelper HotkeyHelper { get; set; }

        public PresetSource(GammaSetting setting, GlobalHotkeyHelper hotkey = null)
        {
            Setting = setting;
            Name = Setting.Name;
            HotkeyHelper = hotkey;
        }
    }
}
