/*
 * Scan screen. At construction it loads the scanner setting and the list of operations, then
 * selects the first one. Each scan runs the selected operation's actions in Ordem order against
 * the remote database, passing the trimmed code as @codigoBipado. When a QUERY produced rows and
 * the operation has a layout, the last result is printed using the layout path from the local
 * Layouts table and the printer stored in Configuracoes. Status shows progress and notifications
 * report the outcome.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Coletor_Galdelia.Models.Operacao;
using Coletor_Galdelia.Interfaces.Data;
using Coletor_Galdelia.Interfaces.Impressao;
using Coletor_Galdelia.Services.UI; 
using System.Linq;

namespace Coletor_Galdelia.ViewModels
{
    public class OperacoesViewModel : BaseViewModel
    {
        private readonly IImpressaoEtiquetaService _etiquetaService;
        private readonly ILocalDatabaseService _localDb;
        private readonly IRemoteDatabaseService _remoteDb;
        private readonly IOperacaoService _operacaoService;

        private OperacaoDTO? _operacaoSelecionada;
        public OperacaoDTO? OperacaoSelecionada
        {
            get => _operacaoSelecionada;
            set { _operacaoSelecionada = value; OnPropertyChanged(nameof(OperacaoSelecionada)); }
        }

        private string _codigoBarrasBipado = string.Empty;
        public string CodigoBarrasBipado
        {
            get => _codigoBarrasBipado;
            set { _codigoBarrasBipado = value; OnPropertyChanged(nameof(CodigoBarrasBipado)); }
        }

        private string _status = "Aguardando escolha da Operação...";
        public string Status
        {
            get => _status;
            set { _status = value; OnPropertyChanged(nameof(Status)); }
        }

        public ObservableCollection<OperacaoDTO> ListaOperacoes { get; } = new ObservableCollection<OperacaoDTO>();
        
        public ICommand ImprimirEtiquetaCommand { get; }

        /// <summary>
        /// Defaults to true and is overwritten only when a config row exists. Only the exact text
        /// "True" gives true, so a stored "true" or "1" gives false.
        /// </summary>
        public bool IsLeituraInstantanea { get; private set; } = true;

        public OperacoesViewModel(
            IImpressaoEtiquetaService etiquetaService, 
            ILocalDatabaseService localDb,
            IRemoteDatabaseService remoteDb,
            IOperacaoService operacaoService) 
        {
            _etiquetaService = etiquetaService;
            _localDb = localDb;
            _remoteDb = remoteDb;
            _operacaoService = operacaoService;

            ImprimirEtiquetaCommand = new RelayCommand(ExecutarBipagem);

            // Both loaders are async void and run without being awaited, so the constructor
            // returns before either one finishes.
            CarregarConfiguracaoLeitorAsync();
            CarregarOperacoesAsync();
        }

        private async void CarregarConfiguracaoLeitorAsync()
        {
            try 
            {
                DataTable dt = await _localDb.ObterDataTableAsync("SELECT Valor FROM Configuracoes WHERE Chave = 'LeituraInstantanea'");
                if (dt.Rows.Count > 0)
                {
                    IsLeituraInstantanea = dt.Rows[0]["Valor"].ToString() == "True";
                }
            }
            catch { }
        }

        private async void CarregarOperacoesAsync()
        {
            try
            {
                var operacoes = await _operacaoService.ObterTodasOperacoesAsync();
                foreach (var operacao in operacoes)
                {
                    ListaOperacoes.Add(operacao);
                }

                // With no operations, nothing is selected and Status keeps its initial text.
                if (ListaOperacoes.Count > 0) 
                {
                    OperacaoSelecionada = ListaOperacoes[0];
                    Status = "Pronto. Aguardando Bipagem...";
                }
            }
            catch (Exception ex)
            {
                Status = $"Erro ao carregar as operações: {ex.Message}";
            }
        }

        private async void ExecutarBipagem()
        {
            try
            {
                // Trimming means a scan of only spaces is ignored, like an empty box.
                var codigoLido = CodigoBarrasBipado?.Trim();
                if (string.IsNullOrEmpty(codigoLido)) return;

                // An operation with a null or empty action list is rejected before anything is
                // run.
                if (OperacaoSelecionada == null || OperacaoSelecionada.Acoes == null || !OperacaoSelecionada.Acoes.Any())
                {
                    NotificationService.ShowWarning("Selecione uma operação com ações configuradas!");
                    return;
                }

                Status = "Iniciando Processamento...";
                DataTable? dadosParaImprimir = null;

                // One dictionary is shared by every action, so each SQL can refer to
                // @codigoBipado.
                var parametros = new System.Collections.Generic.Dictionary<string, object> { { "@codigoBipado", codigoLido } };

                // MOTOR DA OPERAÇÃO
                foreach (var acao in OperacaoSelecionada.Acoes.OrderBy(a => a.Ordem))
                {
                    Status = $"Executando: {acao.Nome}...";

                    // Each QUERY replaces dadosParaImprimir, so only the last query's rows reach
                    // the printer. Types other than QUERY and EXECUTE only update Status.
                    if (acao.Tipo.Equals("QUERY", StringComparison.OrdinalIgnoreCase))
                    {
                        dadosParaImprimir = await _remoteDb.ObterDataTableAsync(acao.QuerySql, parametros);
                        
                        // An empty result stops every remaining action. EXECUTE steps already run
                        // are not undone here.
                        if (dadosParaImprimir == null || dadosParaImprimir.Rows.Count == 0)
                        {
                            NotificationService.ShowWarning($"Nenhum dado encontrado no passo: {acao.Nome}");
                            Status = "Aguardando leitura...";
                            CodigoBarrasBipado = string.Empty;
                            return;
                        }
                    }
                    else if (acao.Tipo.Equals("EXECUTE", StringComparison.OrdinalIgnoreCase))
                    {
                        await _remoteDb.ExecutarComandoAsync(acao.QuerySql, parametros);
                    }
                }

                // IMPRESSÃO
                if (dadosParaImprimir != null && dadosParaImprimir.Rows.Count > 0 && OperacaoSelecionada.LayoutId.HasValue)
                {
                    string sqlLayout = "SELECT Caminho FROM Layouts WHERE Id = @id";
                    var dtLayout = await _localDb.ObterDataTableAsync(sqlLayout, new System.Collections.Generic.Dictionary<string, object> { { "@id", OperacaoSelecionada.LayoutId.Value } });
                    
                    // This exception goes to the outer catch, which sets the critical status and
                    // leaves the scanned text in the box.
                    if (dtLayout.Rows.Count == 0) throw new Exception("Nenhum layout físico vinculado a esta operação.");
                    
                    string caminhoLayout = dtLayout.Rows[0]["Caminho"]?.ToString() ?? "";

                    Status = "Gerando Impressão...";

                    string nomeImpressoraDinamica = "";
                    try
                    {
                        var dtPrinter = await _localDb.ObterDataTableAsync("SELECT Valor FROM Configuracoes WHERE Chave = 'ImpressoraPadrao'");
                        if (dtPrinter.Rows.Count > 0) nomeImpressoraDinamica = dtPrinter.Rows[0]["Valor"].ToString() ?? "";
                    }
                    catch (Exception ex) { throw new Exception($"Falha ao ler a impressora configurada: {ex.Message}", ex); }

                    if (string.IsNullOrEmpty(nomeImpressoraDinamica))
                    {
                        NotificationService.ShowError("Nenhuma impressora configurada! Vá em Configurações e selecione uma.");
                        Status = "Aguardando leitura...";
                        CodigoBarrasBipado = string.Empty;
                        return;
                    }

                    // The service reports failure through the returned tuple rather than by
                    // throwing, so its message is shown directly.
                    var (sucessoImpressao, msgErro) = await _etiquetaService.MontarEImprimirEtiquetaAsync(caminhoLayout, dadosParaImprimir, "", nomeImpressoraDinamica);

                    if (sucessoImpressao)
                    {
                        Status = "SUCESSO! Produto processado.";
                        NotificationService.ShowSuccess($"Código {codigoLido} processado com sucesso!");
                    }
                    else
                    {
                        Status = "Erro na impressão.";
                        NotificationService.ShowError(msgErro);
                    }
                }
                else
                {
                    Status = "Operação concluída com sucesso!";
                    NotificationService.ShowSuccess($"Ação executada para {codigoLido}.");
                }

                // LIMPA A CAIXA PARA O PRÓXIMO BIP
                CodigoBarrasBipado = string.Empty;
            }
            catch (Exception ex)
            {
                Status = "Erro crítico na execução.";
                NotificationService.ShowError($"Erro: {ex.Message}");
            }
        }
    }
}
