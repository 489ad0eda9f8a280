/*
 * Shows modal alert and confirmation windows on the UI thread while dimming the window behind
 * them. ExecutarComBackdrop moves the call to the dispatcher and finds an owner window. It reveals
 * that window's MainViewOverlay Border if one exists, runs the dialog action, then restores the
 * overlay and focus. Inside the action, ObterOwnerSeguro chooses a loaded, visible window to own
 * the dialog. The Show and Ask shortcuts only fix the title and icon type before delegating.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Coletor_Galdelia.Views;

namespace Coletor_Galdelia.Services.UI
{
    public static class NotificationService
    {
        private static void ExecutarComBackdrop(Window? owner, Action action)
        {
            // Invoke is synchronous, so a call from a worker thread blocks until the dialog
            // closes; this is what lets AskQuestion return its result.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(() => ExecutarComBackdrop(owner, action));
                return;
            }

            if (owner == null)
            {
                // With no owner passed in, the active window is preferred, falling back to
                // MainWindow, which may also be null.
                owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive)
                        ?? Application.Current.MainWindow;
            }

            Border? backdrop = null;
            bool wasVisible = false;

            if (owner != null && owner.Content is FrameworkElement)
            {
                backdrop = owner.FindName("MainViewOverlay") as Border;
            }

            if (backdrop != null)
            {
                // wasVisible records an overlay that is already showing, for example from an
                // enclosing dialog. In that case this call neither changes its opacity nor hides
                // it on exit.
                wasVisible = backdrop.Visibility == Visibility.Visible;
                if (!wasVisible)
                {
                    backdrop.Visibility = Visibility.Visible;
                    backdrop.Opacity = 0.4;
                }
            }

            try
            {
                action();
            }
            finally
            {
                // Running in finally, the overlay is collapsed again even when the dialog action
                // throws.
                if (backdrop != null && !wasVisible)
                {
                    backdrop.Visibility = Visibility.Collapsed;
                }
                owner?.Focus();
            }
        }
        private static Window? ObterOwnerSeguro(Window? ownerAtual)
        {
            Window? owner = ownerAtual;

            // A passed owner that is not loaded or not visible is discarded, and a replacement is
            // searched for below.
            if (owner != null && (!owner.IsLoaded || !owner.IsVisible))
            {
                owner = null;
            }

            if (owner == null)
            {
                owner = Application.Current.Windows.OfType<Window>()
                    .FirstOrDefault(x => x.IsActive && x.IsLoaded && x.IsVisible)
                    ?? Application.Current.MainWindow;
            }

            // MainWindow is not filtered by the query above, so it is checked again. A null result
            // means the dialog opens without an owner.
            if (owner != null && (!owner.IsLoaded || !owner.IsVisible))
            {
                owner = null;
            }

            return owner;
        }

        public static void ShowAlert(string message, string title = "Aviso", TipoMensagem tipo = TipoMensagem.Informacao, Window? owner = null)
        {
            ExecutarComBackdrop(owner, () =>
            {
                var ownerReal = ObterOwnerSeguro(owner);
                var janela = new MessageBoxWindow(message, title, tipo);

                if (ownerReal != null)
                {
                    // If assigning the owner still throws, the dialog is shown unowned instead of
                    // failing.
                    try { janela.Owner = ownerReal; } catch { janela.Owner = null; }
                }

                janela.ShowDialog();
            });
        }

        public static bool AskQuestion(string message, TipoConfirmacao tipo = TipoConfirmacao.Pergunta, Window? owner = null)
        {
            bool resultado = false;
            ExecutarComBackdrop(owner, () =>
            {
                var ownerReal = ObterOwnerSeguro(owner);
                var janela = new ConfirmacaoWindow(message, tipo);

                if (ownerReal != null)
                {
                    try { janela.Owner = ownerReal; } catch { janela.Owner = null; }
                }

                janela.ShowDialog();
                // The result is kept in a captured local because the action may run on the
                // dispatcher thread, not in this method's frame.
                resultado = janela.Confirmado;
            });
            return resultado;
        }

        public static void ShowInfo(string message, Window? owner = null) => ShowAlert(message, "Informação", TipoMensagem.Informacao, owner);
        public static void ShowSuccess(string message, Window? owner = null) => ShowAlert(message, "Sucesso", TipoMensagem.Sucesso, owner);
        public static void ShowWarning(string message, Window? owner = null) => ShowAlert(message, "Aviso", TipoMensagem.Aviso, owner);
        public static void ShowError(string message, Window? owner = null) => ShowAlert(message, "Erro Crítico", TipoMensagem.Erro, owner);

        public static bool AskDanger(string message, Window? owner = null) => AskQuestion(message, TipoConfirmacao.Perigo, owner);
        public static bool AskYesNo(string message, Window? owner = null) => AskQuestion(message, TipoConfirmacao.Pergunta, owner);
    }
}
