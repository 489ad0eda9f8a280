/*
 * Lets the app start only when its first argument is "timestamp;signature", where the signature is
 * the hex SHA-256 of the timestamp followed by a fixed key, and the timestamp is within 15 seconds
 * of the current UTC time. On any failure it shows an error, shuts down and cancels the start
 * navigation, so no services are built. On success it registers views, dialogs, data services and
 * modules, then publishes the container through the static ServiceProvider.
 */
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using Coletor_Galdelia.Extensions;
using Coletor_Galdelia.Interfaces.Data;
using Coletor_Galdelia.Interfaces.UI;
using Coletor_Galdelia.Services.Data;
using Coletor_Galdelia.Services.UI;
using Coletor_Galdelia.ViewModels;
using Coletor_Galdelia.Views;
using Microsoft.Extensions.DependencyInjection;

namespace Coletor_Galdelia
{
    public partial class App : Application
    {
        /// <summary>
        /// Assigned only at the very end of a successful OnStartup, so it stays null despite its
        /// non-nullable type when startup is refused.
        /// </summary>
        public static IServiceProvider ServiceProvider { get; private set; } = null!;

        private const string ChaveSecreta = "CHAVE_SECRETA_AQUI";

        protected override void OnStartup(StartupEventArgs e)
        {
            bool autorizado = false;

            if (e.Args.Length > 0)
            {
                // Needs exactly two parts: "1000;ab12" passes, while a missing or extra semicolon
                // gives a length other than 2 and is refused.
                string[] trava = e.Args[0].Split(';');

                if (trava.Length == 2)
                {
                    string timestampStr = trava[0];
                    string assinaturaRecebida = trava[1];

                    if (long.TryParse(timestampStr, out long timestamp))
                    {
                        long agora = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

                        // Math.Abs accepts timestamps in the past or the future: with agora at
                        // 1012, a timestamp of 1000 passes (12) but 996 fails (16).
                        if (Math.Abs(agora - timestamp) <= 15)
                        {
                            // The parsed number is hashed, not the raw text, so a received "0100"
                            // is checked as "100" followed by the key, with no separator.
                            string assinaturaCalculada = CalcularSHA256DeString($"{timestamp}{ChaveSecreta}");

                            // Case-insensitive, so an uppercase hex signature also matches the
                            // lowercase computed one.
                            if (assinaturaRecebida.Equals(assinaturaCalculada, StringComparison.OrdinalIgnoreCase))
                            {
                                autorizado = true;
                            }
                        }
                    }
                }
            }

            if (!autorizado)
            {
                MessageBox.Show("Este aplicativo não pode ser executado diretamente.\n\nPor favor, utilize o 'Coletor Launcher' oficial para iniciar o sistema.", "Segurança GaldeLia", MessageBoxButton.OK, MessageBoxImage.Error);
                // Correção CS8602: Uso do operador de null-forgiving para Application.Current
                Application.Current!.Shutdown();
                // The StartupUri setter refuses null, so the start navigation to MainWindow is
                // cancelled instead; WPF runs it after OnStartup even when Shutdown was called.
                Navigating += (_, args) => args.Cancel = true;
                return;
            }

            // Reached only when authorized, so the Startup event and its handlers never run on the
            // refused path.
            base.OnStartup(e);

            var services = new ServiceCollection();

            // Views
            services.AddTransient<EditorEtiquetaView>();
            services.AddTransient<InputDialogWindow>();
            services.AddTransient<SelecaoLayoutWindow>();

            // Serviços de Interface
            services.AddSingleton<IDialogService, WindowsDialogService>();

            // ViewModels
            services.AddTransient<ConfiguracoesViewModel>();

            // Serviços de Dados (Local e Remoto)
            services.AddSingleton<ILocalDatabaseService, SQLiteDatabaseService>();
            services.AddSingleton<IRemoteDatabaseService, RemoteDataRouterService>();

            // Módulos
            services.AddMainModule();
            services.AddOperacoesModule();
            services.AddEditorModule();

            ServiceProvider = services.BuildServiceProvider();
        }
        private static string CalcularSHA256DeString(string texto)
        {
            // Convert.ToHexString yields uppercase, which is lowered here, giving 64 lowercase hex
            // characters.
            byte[] bytes = SHA256.HashData(Encoding.UTF8.GetBytes(texto));
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }
    }
}
