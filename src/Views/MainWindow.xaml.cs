/*
 * Runs the application's startup sequence when the main window is built. The local database is
 * initialized first, a backup is taken, and the RPO value from config.ini is written into the
 * Configuracoes table. The version text is then shown in the title and header, and the DataContext
 * comes from the application's service provider last. The database steps come before the config
 * step because that step writes to the database.
 */
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using Coletor_Galdelia.Helpers.Data;
using Coletor_Galdelia.ViewModels;
using Coletor_Galdelia.Interfaces.Data;
using Microsoft.Extensions.DependencyInjection;

namespace Coletor_Galdelia.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // Inicializa os setores do banco de dados
            Helpers.Data.DatabaseConfig.InicializarBancoDeDados();

            // Cópia de segurança do banco local a cada abertura
            new Services.Data.BackupService().ExecuteBackup();

            // Verifica e processa o arquivo config.ini
            VerificarEProcessarConfigIni();

            // Carrega e exibe a versão do sistema salva no arquivo local_version.txt
            CarregarVersaoSistema();

            // Resolved from the container rather than created here, so the view model gets its
            // registered dependencies.
            this.DataContext = App.ServiceProvider.GetService<MainViewModel>();
        }

        /// <summary>
        /// Any read error is swallowed, leaving the default title and header text.
        /// </summary>
        private void CarregarVersaoSistema()
        {
            try
            {
                string caminhoVersao = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "local_version.txt");

                if (System.IO.File.Exists(caminhoVersao))
                {
                    // Trim drops surrounding whitespace and trailing newlines, so a file holding
                    // "1.4.2\n" shows "v1.4.2" in the title.
                    string versao = System.IO.File.ReadAllText(caminhoVersao).Trim();

                    // Atualiza o título da janela
                    this.Title = $"Coletor Galdelia | v{versao}";

                    // Atualiza o texto no cabeçalho visual
                    if (VersaoText != null)
                    {
                        VersaoText.Text = $"{versao}";
                    }
                }
                else
                {
                    // Without the version file the window is labelled as a development run.
                    this.Title = "Coletor Galdelia | vModo-Dev";
                    if (VersaoText != null)
                    {
                        VersaoText.Text = $"Modo-Dev";
                    }
                }
            }
            catch (Exception)
            {
                // Ignora falhas de leitura de arquivo
            }
        }

        /// <summary>
        /// Stores the RPO value from config.ini under the key 'RPO'; a missing file only warns and
        /// the startup continues.
        /// </summary>
        private void VerificarEProcessarConfigIni()
        {
            string caminhoIni = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini");

            if (!System.IO.File.Exists(caminhoIni))
            {
                System.Windows.MessageBox.Show("Arquivo 'config.ini' não foi encontrado na pasta raiz do sistema.\nO código da loja (RPO) não pôde ser carregado automaticamente.", "Atenção", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Lê as linhas do arquivo buscando o código RPO
            string valorRpo = "";
            // Only the first line starting with "RPO=" after trimming is used, and the prefix is
            // case-sensitive, so "  RPO= 123 " gives "123" while "rpo=123" is ignored.
            var linhas = System.IO.File.ReadAllLines(caminhoIni);
            foreach (var linha in linhas)
            {
                string linhaLimpa = linha.Trim();
                if (linhaLimpa.StartsWith("RPO="))
                {
                    // Substring(4) skips the "RPO=" prefix of the trimmed line.
                    valorRpo = linhaLimpa.Substring(4).Trim();
                    break;
                }
            }

            // An empty or absent value leaves the stored configuration unchanged.
            if (!string.IsNullOrEmpty(valorRpo))
            {
                // Inserts the key, or updates the existing row when Chave already exists, so each
                // run overwrites the previous RPO.
                string query = @"INSERT INTO Configuracoes (Chave, Valor) VALUES ('RPO', @valor) 
                                     ON CONFLICT(Chave) DO UPDATE SET Valor = @valor;";

                using (var conn = new SQLiteConnection(DatabaseConfig.ConnectionString))
                {
                    conn.Open();
                    using (var cmd = new SQLiteCommand(query, conn))
                    {
                        // The value is passed as a parameter, not concatenated into the SQL text.
                        cmd.Parameters.AddWithValue("@valor", valorRpo);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
