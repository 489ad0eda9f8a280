/*
 * Lets the user pick a label printer, a main-window display mode, a login mode and a scan-reading
 * mode, and stores each one as a key/value row in the local Configuracoes table. The constructor
 * starts an unawaited load that first fills the printer list from the installed printers and then
 * sets the bound properties from four separate queries. The save command upserts each value under
 * its key, applies the display mode to the main window at once and reports the result through
 * NotificationService. The three display flags and the three login flags behave as radio groups,
 * but their setters do not clear one another; only the load code and the view keep them
 * consistent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Coletor_Galdelia.Interfaces.Data;
using Coletor_Galdelia.Interfaces.UI;
using Coletor_Galdelia.Services.UI;

namespace Coletor_Galdelia.ViewModels
{
    public class ConfiguracoesViewModel : BaseViewModel
    {
        private readonly ILocalDatabaseService _localDb;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Filled from the installed printers' names on each load. A saved printer is restored only
        /// if its name appears here, so a printer that is no longer installed leaves
        /// ImpressoraConfigurada empty.
        /// </summary>
        public ObservableCollection<string> ListaImpressoras { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Empty means no printer chosen. Save skips the printer key in that case, so a value
        /// already stored is kept, not cleared.
        /// </summary>
        private string _impressoraConfigurada = "";
        public string ImpressoraConfigurada
        {
            get => _impressoraConfigurada;
            set { _impressoraConfigurada = value; OnPropertyChanged(nameof(ImpressoraConfigurada)); }
        }

        private bool _isModoJanela;
        public bool IsModoJanela
        {
            get => _isModoJanela;
            set { _isModoJanela = value; OnPropertyChanged(nameof(IsModoJanela)); }
        }

        /// <summary>
        /// Starts as true so Maximizada is selected when nothing is stored and while the load is
        /// still running.
        /// </summary>
        private bool _isModoMaximizada = true;
        public bool IsModoMaximizada
        {
            get => _isModoMaximizada;
            set { _isModoMaximizada = value; OnPropertyChanged(nameof(IsModoMaximizada)); }
        }

        private bool _isModoTelaCheia;
        public bool IsModoTelaCheia
        {
            get => _isModoTelaCheia;
            set { _isModoTelaCheia = value; OnPropertyChanged(nameof(IsModoTelaCheia)); }
        }

        /// <summary>
        /// Starts as true so Padrao is the selected login mode when no ModoLogin row exists.
        /// </summary>
        private bool _isLoginPadrao = true;
        public bool IsLoginPadrao
        {
            get => _isLoginPadrao;
            set { _isLoginPadrao = value; OnPropertyChanged(nameof(IsLoginPadrao)); }
        }

        private bool _isLoginLembrar;
        public bool IsLoginLembrar
        {
            get => _isLoginLembrar;
            set { _isLoginLembrar = value; OnPropertyChanged(nameof(IsLoginLembrar)); }
        }

        private bool _isLoginAutomatico;
        public bool IsLoginAutomatico
        {
            get => _isLoginAutomatico;
            set { _isLoginAutomatico = value; OnPropertyChanged(nameof(IsLoginAutomatico)); }
        }

        /// <summary>
        /// This one field backs both IsLeituraInstantanea and IsLeituraConfirmacao, so the two are
        /// always opposites. Each setter raises both notifications so the bindings for both options
        /// refresh together.
        /// </summary>
        private bool _isLeituraInstantanea = true;
        public bool IsLeituraInstantanea
        {
            get => _isLeituraInstantanea;
            set
            {
                _isLeituraInstantanea = value;
                OnPropertyChanged(nameof(IsLeituraInstantanea));
                OnPropertyChanged(nameof(IsLeituraConfirmacao));
            }
        }

        /// <summary>
        /// Has no field of its own: setting it to true stores false in _isLeituraInstantanea.
        /// </summary>
        public bool IsLeituraConfirmacao
        {
            get => !_isLeituraInstantanea;
            set
            {
                _isLeituraInstantanea = !value;
                OnPropertyChanged(nameof(IsLeituraConfirmacao));
                OnPropertyChanged(nameof(IsLeituraInstantanea));
            }
        }

        public ICommand AbrirConfiguracaoCommand { get; }
        public ICommand SalvarCommand { get; }

        public ConfiguracoesViewModel(ILocalDatabaseService localDb, IDialogService dialogService)
        {
            _localDb = localDb;
            _dialogService = dialogService;

            AbrirConfiguracaoCommand = new RelayCommand(() => _dialogService.MostrarEditorLayout());
            // The async lambda becomes a void delegate, so Execute returns at the first await.
            // Exceptions are caught inside SalvarConfiguracoesAsync and shown there.
            SalvarCommand = new RelayCommand(async () => await SalvarConfiguracoesAsync());

            // This call is not awaited, so the constructor returns before the settings are read;
            // the properties hold their field defaults until the load finishes, and a load error
            // is shown to the user.
            CarregarDadosAsync();
        }

        /// <summary>
        /// The printer list is filled synchronously before the first await, so it is ready when the
        /// constructor returns. The four setting reads follow, one query each; if any query throws,
        /// the remaining reads are skipped and a single error is shown.
        /// </summary>
        private async void CarregarDadosAsync()
        {
            // Clearing first keeps a repeated load from adding duplicate names.
            ListaImpressoras.Clear();
            foreach (var printer in PrinterSettings.InstalledPrinters)
                ListaImpressoras.Add(printer.ToString()!);

            try
            {
                // Carrega configurações do SQLite
                var dtImp = await _localDb.ObterDataTableAsync("SELECT Valor FROM Configuracoes WHERE Chave = 'ImpressoraPadrao'");
                // A missing key leaves the property at its field default.
                if (dtImp.Rows.Count > 0)
                {
                    string salva = dtImp.Rows[0]["Valor"].ToString()!;
                    // This is an exact, case-sensitive string match against the installed printer
                    // names.
                    if (ListaImpressoras.Contains(salva))
                        ImpressoraConfigurada = salva;
                }

                var dtMod = await _localDb.ObterDataTableAsync("SELECT Valor FROM Configuracoes WHERE Chave = 'ModoExibicao'");
                if (dtMod.Rows.Count > 0)
                {
                    string modo = dtMod.Rows[0]["Valor"].ToString()!;
                    // Each flag comes from its own comparison. A stored "TelaCheia" gives
                    // Janela=false, TelaCheia=true and Maximizada=false. An empty value turns on
                    // only Maximizada, and an unrecognised value turns all three off.
                    IsModoJanela = modo == "Janela";
                    IsModoTelaCheia = modo == "TelaCheia";
                    IsModoMaximizada = modo == "Maximizada" || string.IsNullOrEmpty(modo);
                }

                var dtLogin = await _localDb.ObterDataTableAsync("SELECT Valor FROM Configuracoes WHERE Chave = 'ModoLogin'");
                if (dtLogin.Rows.Count > 0)
                {
                    string loginMode = dtLogin.Rows[0]["Valor"].ToString()!;
                    // Works the same way as the display mode. "Automatico" sets only
                    // IsLoginAutomatico, an empty value selects Padrao, and any other text clears
                    // all three.
                    IsLoginLembrar = loginMode == "Lembrar";
                    IsLoginAutomatico = loginMode == "Automatico";
                    IsLoginPadrao = loginMode == "Padrao" || string.IsNullOrEmpty(loginMode);
                }

                var dtLeit = await _localDb.ObterDataTableAsync("SELECT Valor FROM Configuracoes WHERE Chave = 'LeituraInstantanea'");
                if (dtLeit.Rows.Count > 0)
                {
                    // Compared with "True", the text that bool.ToString produces when saving. Any
                    // other stored text, including lowercase "true", selects confirmation mode.
                    IsLeituraInstantanea = dtLeit.Rows[0]["Valor"].ToString() == "True";
                }
            }
            catch (Exception ex)
            {
                NotificationService.ShowError("Erro ao carregar configurações: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs four separate upserts in sequence, so a failure partway through keeps the keys
        /// already written and skips the rest. The display mode is applied to the window right
        /// after its key is stored and before the login mode is written.
        /// </summary>
        private async Task SalvarConfiguracoesAsync()
        {
            try
            {
                // Inserts the key or replaces its value. ON CONFLICT(Chave) reaches the update
                // branch only if Chave has a unique or primary-key constraint. @valor appears
                // twice but is bound from a single dictionary entry.
                string sqlUpsert = @"
                    INSERT INTO Configuracoes (Chave, Valor) 
                    VALUES (@chave, @valor) 
                    ON CONFLICT(Chave) DO UPDATE SET Valor = @valor;"; 

                // 1. Salva impressora
                if (!string.IsNullOrEmpty(ImpressoraConfigurada))
                {
                    await _localDb.ExecutarComandoAsync(sqlUpsert, new Dictionary<string, object?>
                    {
                        { "@chave", "ImpressoraPadrao" },
                        { "@valor", ImpressoraConfigurada }
                    });
                }

                // 2. Salva modo de exibição
                string modoSelecionado = IsModoJanela ? "Janela" : (IsModoTelaCheia ? "TelaCheia" : "Maximizada");
                // modoSelecionado checks Janela first, then TelaCheia, and otherwise uses
                // "Maximizada", so having no flag set saves "Maximizada". These strings are the
                // ones the load compares against.
                await _localDb.ExecutarComandoAsync(sqlUpsert, new Dictionary<string, object?>
                {
                    { "@chave", "ModoExibicao" },
                    { "@valor", modoSelecionado }
                });

                // Aplica imediatamente na Janela Principal
                AplicarModoExibicaoJanela(modoSelecionado);

                // 3. Salva modo de login
                string loginSelecionado = IsLoginLembrar ? "Lembrar" : (IsLoginAutomatico ? "Automatico" : "Padrao");
                // loginSelecionado is chosen the same way: Lembrar first, then Automatico, with
                // "Padrao" as the fallback.
                await _localDb.ExecutarComandoAsync(sqlUpsert, new Dictionary<string, object?>
                {
                    { "@chave", "ModoLogin" },
                    { "@valor", loginSelecionado }
                });

                // 4. Salva leitura instantânea
                await _localDb.ExecutarComandoAsync(sqlUpsert, new Dictionary<string, object?>
                {
                    { "@chave", "LeituraInstantanea" },
                    { "@valor", IsLeituraInstantanea.ToString() }
                });

                // Reached only if every command above completed without throwing.
                NotificationService.ShowSuccess("Configurações salvas e aplicadas com sucesso!");
            }
            catch (Exception ex)
            {
                NotificationService.ShowError("Erro ao salvar configurações: " + ex.Message);
            }
        }

        /// <summary>
        /// Sets state, style and resize mode together. TelaCheia differs from Maximizada only by
        /// removing the border and title bar and blocking resizing. Any string other than "Janela"
        /// or "TelaCheia" is treated as Maximizada.
        /// </summary>
        private void AplicarModoExibicaoJanela(string modo)
        {
            // There is no main window before one has been set, so nothing is applied in that case.
            if (Application.Current.MainWindow == null) return;

            var window = Application.Current.MainWindow;
            if (modo == "Janela")
            {
                window.WindowState = WindowState.Normal;
                window.WindowStyle = WindowStyle.SingleBorderWindow;
                window.ResizeMode = ResizeMode.CanResize;
            }
            else if (modo == "TelaCheia")
            {
                window.WindowState = WindowState.Maximized;
                window.WindowStyle = WindowStyle.None;
                window.ResizeMode = ResizeMode.NoResize;
            }
            else // Maximizada
            {
                window.WindowState = WindowState.Maximized;
                window.WindowStyle = WindowStyle.SingleBorderWindow;
                window.ResizeMode = ResizeMode.CanResize;
            }
        }
    }
}
