/*
 * Shows a window modally, owned by the main window, and keeps the overlay named MainViewOverlay
 * visible until ShowDialog returns.
 */
using System.Windows;
using Coletor_Galdelia.Views;

namespace Coletor_Galdelia.Helpers.UI
{
    public static class DialogHelper
    {
        public static bool? ShowDialogWithBackdrop(Window dialog)
        {
            var mw = Application.Current.MainWindow as MainWindow;
            if (mw != null)
            {
                if (mw.FindName("MainViewOverlay") is UIElement overlay)
                    overlay.Visibility = Visibility.Visible;
                dialog.Owner = mw;
            }

            var result = dialog.ShowDialog();

            // If the main window is not a MainWindow, the dialog opens without owner or overlay.
            if (mw != null)
                if (mw.FindName("MainViewOverlay") is UIElement overlay2)
                    overlay2.Visibility = Visibility.Collapsed;

            return result;
        }
    }
}
