/*
 * Stand-in for Utilities.ExceptionHandler (the library is not served here), written from its
 * callers: shows an exception's message to the user in a themed message box.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Core;

namespace Utilities
{
    public static class ExceptionHandler
    {
        public static void HandleThemed(Exception ex, string title = "Error")
        {
            ThemedMessageBox.Show(title, ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
