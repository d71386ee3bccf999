/*
 * Wraps one WindowsDisplayAPI display as a row in the main window's display list. Its position,
 * name and check state are dependency properties, so the bound list can show and update them.
 * Index, Name and Display are fixed by the constructor, and only IsSelected can be set from
 * outside. The window reads IsSelected back to choose which displays get the gamma ramp and which
 * indices are saved.
 */
using System;
using System.Windows;
using WindowsDisplayAPI;

namespace JGamma
{
    public class DisplaySource : DependencyObject
    {
        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register(nameof(Index), typeof(int), typeof(DisplaySource));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register(nameof(Name), typeof(string), typeof(DisplaySource));
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(DisplaySource));
        public static readonly DependencyProperty DisplayProperty = DependencyProperty.Register(nameof(Display), typeof(Display), typeof(DisplaySource));

        public int Index
        {
            get => (int)GetValue(IndexProperty);
            private set => SetValue(IndexProperty, value);
        }
        public string Name
        {
            get => (string)GetValue(NameProperty);
            private set => SetValue(NameProperty, value);
        }
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
        public Display Display
        {
            get => (Display)GetValue(DisplayProperty);
            private set => SetValue(DisplayProperty, value);
        }

        public DisplaySource(int index, Display display)
        {
            Index = index;
            Display = display;
            Name = display.DisplayName;
        }
    }
}
