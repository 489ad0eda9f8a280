/*
 * Drives the login screen and keeps a local cache that allows offline and automatic login. At
 * construction it reads RPO, login mode, last CPF and the DPAPI-protected password from the local
 * Configuracoes table, and may start a login by itself. A login tries the API first. When the
 * API's message shows it did not answer, it falls back to a direct query on the remote database.
 * On success it writes RPO, user id, CPF, the MD5 hash and the protected password back to the
 * local table. An exception anywhere in that path switches to an offline check against those
 * cached values. Either kind of success is reported only through AoLogarComSucesso.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Coletor_Galdelia.Interfaces.Data;
using Coletor_Galdelia.Services.Data;
using Coletor_Galdelia.Services.UI;

namespace Coletor_Galdelia.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private readonly IRemoteDatabaseService _remoteDb;
        private readonly ILocalDatabaseService _localDb;
        
        private string _rpo = "";
        private string _usuarioCpf = "";
        private string _senha = "";
        private bool _isProcessando;

        /// <summary>
        /// The owner assigns this after construction. It is read only when a login completes, and a
        /// null value is skipped.
        /// </summary>
        public System.Action AoLogarComSucesso { get; set; }

        /// <summary>
        /// Whatever is typed here is overwritten from the local RPO row before every login attempt,
        /// whenever that row exists.
        /// </summary>
        public string Rpo
        {
            get => _rpo;
            set { _rpo = value; OnPropertyChanged(nameof(Rpo)); }
        }

        public string UsuarioCpf
        {
            get => _usuarioCpf;
            set { _usuarioCpf = value; OnPropertyChanged(nameof(UsuarioCpf)); }
        }

        public string Senha
        {
            get => _senha;
            set { _senha = value; OnPropertyChanged(nameof(Senha)); }
        }

        public bool IsProcessando
        {
            get => _isProcessando;
            set { _isProcessando = value; OnPropertyChanged(nameof(IsProcessando)); }
        }

        public ICommand LoginCommand { get; }

        public LoginViewModel(IRemoteDatabaseService remoteDb, ILocalDatabaseService localDb)
        {
            _remoteDb = remoteDb;
            _localDb = localDb;

            // Disabled while a login is running; WPF re-evaluates the predicate on CommandManager
            // requery events.
            LoginCommand = new RelayCommand(async () => await ExecutarLoginAsync(), () => !IsProcessando);
            
            // Fire-and-forget: the constructor returns before any of the local reads complete.
            InicializarConfiguracoesAsync();
        }

        private async void InicializarConfiguracoesAsync()
        {
            try
            {
                // 1) RPO vem da configuração local (definida na primeira instalação)
                var dtRpo = await _localDb.ObterDataTableAsync("SELECT Valor FROM Configuracoes WHERE Chave = 'RPO'");
                // With no RPO row, Rpo stays empty and ExecutarLoginAsync later stops with the RPO
                // error.
                if (dtRpo.Rows.Count > 0)
                    Rpo = dtRpo.Rows[0]["Valor"].ToString() ?? "";

                // 2) Preenche o campo com o último CPF usado
                string modoLogin = "Padrao";
                var dtModo = await _localDb.ObterDataTableAsync("SELECT Valor FROM Configuracoes WHERE Chave = 'ModoLogin'");
                // Modes handled are "Lembrar" (prefill the CPF) and "Automatico" (prefill and log
                // in); any other value, or no row, counts as "Padrao".
                if (dtModo.Rows.Count > 0)
                    modoLogin = dtModo.Rows[0]["Valor"].ToString() ?? "Padrao";

                if (modoLogin == "Lembrar" || modoLogin == "Automatico")
                {
                    var dtCpf = await _localDb.ObterDataTableAsync("SELECT Valor FROM Configuracoes WHERE Chave = 'Offline_CPF'");
                    if (dtCpf.Rows.Count > 0)
                        UsuarioCpf = dtCpf.Rows[0]["Valor"].ToString() ?? "";
                }

                // 3) Login automático com as credenciais salvas
                if (modoLogin == "Automatico")
                {
                    // The stored value is Base64 of DPAPI output tied to the current Windows user.
                    // If another user reads it, Unprotect throws, the outer catch swallows the
                    // error, and auto-login does not happen.
                    var dtSenha = await _localDb.ObterDataTableAsync("SELECT Valor FROM Configuracoes WHERE Chave = 'Offline_SenhaPlain'");
                    if (dtSenha.Rows.Count > 0)
                        Senha = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(dtSenha.Rows[0]["Valor"].ToString() ?? ""), null, DataProtectionScope.CurrentUser));

                    // Auto-login runs only when both CPF and password were recovered; otherwise
                    // the fields are just prefilled.
                    if (!string.IsNullOrEmpty(UsuarioCpf) && !string.IsNullOrEmpty(Senha))
                        await ExecutarLoginAsync();
                }
            }
            catch { /* Primeira execução sem banco pronto: ignora */ }
        }

        // Método auxiliar para criar o Hash MD5
        private string GerarHashMd5(string input)
        {
            // Produces lowercase hex, two characters per byte, so the 16-byte MD5 digest always
            // gives a 32-character string. Both the remote legacy check and the offline cache
            // compare against this format.
            using (MD5 md5 = MD5.Create())
            {
                byte[] inputBytes = Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);
                
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    sb.Append(hashBytes[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        private async Task ExecutarLoginAsync()
        {
            // These checks sit outside the try, so a failure here propagates to the caller instead
            // of triggering offline login.
            var dtRpo = await _localDb.ObterDataTableAsync("SELECT Valor FROM Configuracoes WHERE Chave = 'RPO'");
            if (dtRpo.Rows.Count > 0)
                Rpo = dtRpo.Rows[0]["Valor"].ToString() ?? "";

            if (string.IsNullOrWhiteSpace(Rpo))
            {
                NotificationService.ShowError("Erro: RPO não configurado no banco local.");
                return;
            }

            // Validation happens before IsProcessando is set, so an early return leaves the
            // command enabled.
            if (string.IsNullOrWhiteSpace(UsuarioCpf) || string.IsNullOrWhiteSpace(Senha))
            {
                NotificationService.ShowWarning("Preencha o Usuário (CPF) e a Senha.");
                return;
            }

            IsProcessando = true;
            try
            {
                // Tenta LOGIN ONLINE pela API direta (recomendado)
                var (sucesso, mensagem) = await ApiService.LoginAsync(Rpo, UsuarioCpf, Senha);

                int idUsuario;

                if (sucesso)
                {
                    // If the API reports success but exposes no user object, the id falls back to
                    // 0.
                    idUsuario = ApiService.Usuario?.Id ?? 0;
                }
                else if (ApiIndisponivel(mensagem))
                {
                    // API indisponível: tenta o login legado direto no banco (compatibilidade)
                    idUsuario = await LoginLegadoAsync();
                    // Reached only when ApiIndisponivel judged the failure to be an outage; a
                    // result of 0 means LoginLegadoAsync already showed its own message.
                    if (idUsuario <= 0)
                    {
                        IsProcessando = false;
                        return; // LoginLegadoAsync já exibiu o erro
                    }
                }
                else
                {
                    // Any other API message is treated as a refusal of the credentials: it is
                    // shown as is and no fallback is tried.
                    NotificationService.ShowError(mensagem);
                    IsProcessando = false;
                    return;
                }

                // Salva os dados para o login offline e para o login automático
                await SalvarConfiguracaoLocal("RPO", Rpo);
                // All writes come after a confirmed login. If one throws, the catch below runs the
                // offline check even though the online login succeeded.
                await SalvarConfiguracaoLocal("UsuarioLogadoId", idUsuario.ToString());
                await SalvarConfiguracaoLocal("Offline_CPF", UsuarioCpf);
                // The MD5 hash is what TentarLoginOfflineAsync compares against; the protected
                // copy below is only for automatic login.
                await SalvarConfiguracaoLocal("Offline_Senha", GerarHashMd5(Senha));
                // Senha do login automático cifrada para o usuário do Windows (DPAPI), nunca em texto puro
                await SalvarConfiguracaoLocal("Offline_SenhaPlain", Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(Senha), null, DataProtectionScope.CurrentUser)));

                NotificationService.ShowSuccess("Login ONLINE realizado com sucesso!");
                AoLogarComSucesso?.Invoke();
            }
            catch (Exception)
            {
                // Queda de conexão: tenta o login offline com o cache local
                await TentarLoginOfflineAsync();
            }
            finally
            {
                // Also runs after the offline fallback and after the early returns inside the try.
                IsProcessando = false;
            }
        }

        /// <summary>
        /// Verifica se o motivo da falha do login foi a API não ter respondido
        /// (serviço fora do ar, sem rede, porta errada), não uma recusa de credenciais.
        /// </summary>
        private static bool ApiIndisponivel(string? mensagem)
        {
            // A missing message counts as unavailability, so it leads to the legacy login rather
            // than a credential error.
            if (string.IsNullOrEmpty(mensagem)) return true;
            // For example, "Tempo esgotado ao conectar" lowercases to contain "tempo esgotado" and
            // returns true, while "Senha inválida" matches nothing and returns false.
            var msg = mensagem.ToLowerInvariant();
            return msg.Contains("sem conexão") ||
                   msg.Contains("tempo esgotado") ||
                   msg.Contains("não respondeu") ||
                   msg.Contains("erro inesperado") ||
                   msg.Contains("resposta inesperada");
        }

        /// <summary>
        /// Fallback: login direto no banco remoto. Usado quando a API
        /// não pode ser alcançada. Retorna o id do usuário (0 se falhar).
        /// </summary>
        private async Task<int> LoginLegadoAsync()
        {
            // Resolves the client for this RPO: installed ('1'), not marked '2' in ativo, and
            // holding a 'pdv' or 'coletor' feature. LIMIT 1 keeps only one row when several
            // features match.
            string sqlLicenca = @"
                SELECT c.id_cliente
                FROM newsyste_master.clientes c
                INNER JOIN newsyste_master.aux_funcionalidades f ON f.cliente = c.id_cliente
                WHERE c.repositorio = @rpo
                  AND c.sta_instalacao = '1'
                  AND c.ativo != '2'
                  AND f.funcao IN ('pdv', 'coletor') LIMIT 1";

            // A null table is handled the same as no rows.
            var dtLicenca = await _remoteDb.ObterDataTableAsync(sqlLicenca, new Dictionary<string, object> { { "@rpo", Rpo } });
            if (dtLicenca == null || dtLicenca.Rows.Count == 0)
            {
                NotificationService.ShowError("RPO não cadastrado, inativo ou sem licença liberada.");
                return 0;
            }

            int idCliente = Convert.ToInt32(dtLicenca.Rows[0]["id_cliente"]);

            string sqlUsuario = @"
                SELECT id, desconto_usu
                FROM newsyste_master.usuarios
                WHERE cpf = @cpf AND senha = @senha AND cliente = @idCliente LIMIT 1";

            // The password is sent as the same MD5 hex, so the remote column must hold that format
            // for a match.
            var dtUsuario = await _remoteDb.ObterDataTableAsync(sqlUsuario, new Dictionary<string, object>
            {
                { "@cpf", UsuarioCpf },
                { "@senha", GerarHashMd5(Senha) },
                { "@idCliente", idCliente }
            });

            if (dtUsuario == null || dtUsuario.Rows.Count == 0)
            {
                NotificationService.ShowError("CPF ou Senha incorretos.");
                return 0;
            }

            // Any value above 0 tells the caller the login succeeded.
            return Convert.ToInt32(dtUsuario.Rows[0]["id"]);
        }

        private async Task TentarLoginOfflineAsync()
        {
            try
            {
                // Reads the values that the last successful online login saved.
                var dtCpf = await _localDb.ObterDataTableAsync("SELECT Valor FROM Configuracoes WHERE Chave = 'Offline_CPF'");
                var dtSenha = await _localDb.ObterDataTableAsync("SELECT Valor FROM Configuracoes WHERE Chave = 'Offline_Senha'");
                var dtRpo = await _localDb.ObterDataTableAsync("SELECT Valor FROM Configuracoes WHERE Chave = 'RPO'");

                string cpfSalvo = dtCpf.Rows.Count > 0 ? dtCpf.Rows[0]["Valor"].ToString() ?? "" : "";
                string senhaSalva = dtSenha.Rows.Count > 0 ? dtSenha.Rows[0]["Valor"].ToString() ?? "" : "";
                string rpoSalvo = dtRpo.Rows.Count > 0 ? dtRpo.Rows[0]["Valor"].ToString() ?? "" : "";

                // The RPO is not part of this check, so an empty cached RPO only fails later, at
                // the comparison.
                if (string.IsNullOrEmpty(cpfSalvo) || string.IsNullOrEmpty(senhaSalva))
                {
                    NotificationService.ShowError("Sem internet e sem dados salvos para login offline. Conecte-se pelo menos uma vez.");
                    return;
                }

                string senhaDigitada = GerarHashMd5(Senha);
                // The comparison is ordinal and case-sensitive. Rpo was just reloaded from the
                // same local table, so in practice the check rests on CPF and password hash.
                if (UsuarioCpf == cpfSalvo && senhaDigitada == senhaSalva && Rpo == rpoSalvo)
                {
                    NotificationService.ShowSuccess("Login OFFLINE realizado com sucesso usando cache local!");
                    AoLogarComSucesso?.Invoke();
                    return;
                }

                NotificationService.ShowError("Sem conexão com o servidor e credenciais inválidas para modo offline.");
            }
            catch
            {
                // Covers local read failures as well as exceptions thrown from the success
                // callback.
                NotificationService.ShowError("Falha crítica ao tentar login offline.");
            }
        }

        private async Task SalvarConfiguracaoLocal(string chave, string valor)
        {
            // An upsert: a new key is inserted and an existing key has its Valor replaced. ON
            // CONFLICT(Chave) needs a unique constraint on Chave.
            string sql = @"INSERT INTO Configuracoes (Chave, Valor) VALUES (@chave, @valor) 
                                 ON CONFLICT(Chave) DO UPDATE SET Valor = @valor;";
            await _localDb.ExecutarComandoAsync(sql, new Dictionary<string, object> {
                { "@chave", chave }, { "@valor", valor }
            });
        }
    }
}
