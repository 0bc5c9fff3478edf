// Stand-in for DevExpress WPF controls (DevExpress.Xpf.Core, DevExpress.Xpf.Editors):
// ThemedMessageBox as a plain modal WPF window, and ComboBoxEdit and CheckEdit as a WPF combo box
// and check box that raise EditValueChanged.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Mvvm;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "DevExpress.Mvvm.POCO")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "DevExpress.Mvvm.UI")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]

namespace DevExpress.Xpf.Core
{
    public enum WindowTitleAlignment
    {
    }

    public static class ThemedMessageBox
    {
        /// <summary>
        /// Shows the text with one button per command; a button runs its command and closes the
        /// window. Returns the command of the button that was pressed, or null.
        /// </summary>
        public static UICommand Show(string text, IEnumerable<UICommand> buttons, UICommand defaultButton = null, string caption = null,
            MessageBoxImage image = MessageBoxImage.None, bool showActivated = true, MessageBoxOptions options = MessageBoxOptions.None,
            WindowStartupLocation windowStartupLocation = WindowStartupLocation.CenterScreen, WindowTitleAlignment titleAlignment = default(WindowTitleAlignment),
            Window owner = null)
        {
            // The image, options and title alignment are ignored, while DevExpress shows the image
            // as an icon in the box.
            UICommand pressed = null;
            var buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            var window = new Window
            {
                Title = caption,
                Owner = owner,
                ShowActivated = showActivated,
                WindowStartupLocation = windowStartupLocation,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                Content = new StackPanel { Margin = new Thickness(12), Children = { new TextBlock { Text = text, Margin = new Thickness(0, 0, 0, 12) }, buttonPanel } }
            };

            foreach (var command in buttons)
            {
                var button = new Button { Content = command.Caption, IsDefault = command.IsDefault || command == defaultButton, IsCancel = command.IsCancel, MinWidth = 75, Margin = new Thickness(6, 0, 0, 0) };
                button.Click += (sender, e) =>
                {
                    pressed = command;
                    // The CancelEventArgs handed to the command is not read afterwards, so setting
                    // Cancel does not keep the box open, as it would in DevExpress.
                    command.Command?.Execute(new CancelEventArgs());
                    // A cancel button closes the dialog by itself.
                    if (!command.IsCancel)
                    {
                        window.Close();
                    }
                };
                buttonPanel.Children.Add(button);
            }

            window.ShowDialog();
            return pressed;
        }
    }
}

namespace DevExpress.Xpf.Editors
{
    public class EditValueChangedEventArgs : EventArgs
    {
    }

    public class ComboBoxEdit : ComboBox
    {
        public event EventHandler<EditValueChangedEventArgs> EditValueChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs());
        }
    }

    public class CheckEdit : CheckBox
    {
        public event EventHandler<EditValueChangedEventArgs> EditValueChanged;

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs());
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs());
        }
    }
}
