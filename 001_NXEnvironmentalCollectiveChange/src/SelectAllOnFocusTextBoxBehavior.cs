/*
 * Adds an attached boolean property that makes a TextBox select all its text when it gains focus
 * from the keyboard or code. Setting the property subscribes the focus and left-button handlers,
 * and clearing it unsubscribes them. While the left button is held, the focus handler is detached
 * and is only reattached on release. As a result, focus gained by clicking leaves the caret where
 * the user clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NXEnvironmentalCollectiveChange
{
    /// <summary>
    /// テキストボックスの全選択（フォーカスした時に）
    /// </summary>
    static class SelectAllOnFocusTextBoxBehavior
    {
        public static readonly DependencyProperty SelectAllOnFocusProperty =
            DependencyProperty.RegisterAttached(
                "SelectAllOnFocus", typeof(bool), typeof(SelectAllOnFocusTextBoxBehavior), new UIPropertyMetadata(false, SelectAllOnFocusChanged));

        public static bool GetSelectAllOnFocus(DependencyObject obj) => (bool)obj.GetValue(SelectAllOnFocusProperty);

        public static void SetSelectAllOnFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(SelectAllOnFocusProperty, value);
        }

        /// <summary>
        /// WPF calls this only when the value actually changes, so setting true twice never
        /// subscribes the handlers twice; targets that are not TextBoxes are ignored.
        /// </summary>
        public static void SelectAllOnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is TextBox textBox)) return;
            if (GetSelectAllOnFocus(textBox))
            {
                textBox.GotFocus += GotFocus;
                textBox.PreviewMouseLeftButtonDown += MouseDown;
                textBox.PreviewMouseLeftButtonUp += MouseUp;
            }
            else
            {
                textBox.GotFocus -= GotFocus;
                textBox.PreviewMouseLeftButtonDown -= MouseDown;
                textBox.PreviewMouseLeftButtonUp -= MouseUp;
            }
        }

        /// <summary>
        /// Runs before the click moves focus, so the GotFocus that the click triggers finds no
        /// handler.
        /// </summary>
        private static void MouseDown(object sender, MouseEventArgs e)
        {
            if (!(sender is TextBox textBox)) return;
            textBox.GotFocus -= GotFocus;
        }
        private static void MouseUp(object sender, MouseEventArgs e)
        {
            if (!(sender is TextBox textBox)) return;
            textBox.GotFocus += GotFocus;
        }

        private static void GotFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is TextBox textBox)) return;
            textBox.SelectAll();
        }
    }
}
