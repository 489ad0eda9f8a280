/*
 * Drives the screen for registering operations and their ordered SQL actions. It switches between
 * a list of operations and an editor for the selected one, and inside the editor between no action
 * and one selected action. The commands add, delete and reorder actions in memory and renumber
 * their Ordem after each change. Nothing reaches the database until SalvarConfiguracao passes its
 * checks and calls the operation service. After a successful save, the operation and layout lists
 * are reloaded from the services before the editor closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Coletor_Galdelia.Interfaces.Data;
using Coletor_Galdelia.Interfaces.Editor;
using Coletor_Galdelia.Models.Editor;
using Coletor_Galdelia.Models.Operacao;
using Coletor_Galdelia.Services.UI; // Importado para o NotificationService

namespace Coletor_Galdelia.ViewModels
{
    public class CadastroViewModel : BaseViewModel
    {
        private readonly IOperacaoService _operacaoService;
        private readonly IArquivoEditorService _arquivoService;

        /// <summary>
        /// Both collections are cleared and refilled in place by the load methods, so bindings keep
        /// the same instances.
        /// </summary>
        public ObservableCollection<OperacaoDTO> ListaOperacoes { get; } = new();
        public ObservableCollection<LayoutDTO> LayoutsDisponiveis { get; } = new();

        private OperacaoDTO? _operacaoSelecionada;
        public OperacaoDTO? OperacaoSelecionada
        {
            get => _operacaoSelecionada;
            // The two visibility flags derive from this field, so the setter also notifies them;
            // setting null shows the list and any operation shows the editor.
            set { _operacaoSelecionada = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsEditorVisivel)); OnPropertyChanged(nameof(IsListaVisivel)); }
        }
        public bool IsEditorVisivel => _operacaoSelecionada != null;
        public bool IsListaVisivel => _operacaoSelecionada == null;

        private AcaoOperacaoDTO? _acaoSelecionada;
        public AcaoOperacaoDTO? AcaoSelecionada
        {
            get => _acaoSelecionada;
            // Also notifies IsAcaoEditorVisivel and IsAcaoVazia, which are computed from this
            // field and would otherwise stay stale in the view.
            set { _acaoSelecionada = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsAcaoEditorVisivel)); OnPropertyChanged(nameof(IsAcaoVazia)); }
        }

        private bool _isModoDesenvolvedor;
        public bool IsModoDesenvolvedor
        {
            get => _isModoDesenvolvedor;
            // The two visibility properties mirror and negate this flag, so they are notified on
            // every change; a successful save resets it to false.
            set { _isModoDesenvolvedor = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsModoDesenvolvedorVisivel)); OnPropertyChanged(nameof(IsModoBloqueadoVisivel)); }
        }
        public bool IsModoDesenvolvedorVisivel => _isModoDesenvolvedor;
        public bool IsModoBloqueadoVisivel => !_isModoDesenvolvedor;

        public bool IsAcaoEditorVisivel => _acaoSelecionada != null;
        public bool IsAcaoVazia => _acaoSelecionada == null;

        /// <summary>
        /// Choices offered for an action's Tipo; new actions start as "EXECUTE".
        /// </summary>
        public ObservableCollection<string> TiposDeAcao { get; } = new ObservableCollection<string> { "EXECUTE", "QUERY" };

        public ICommand NovaOperacaoCommand { get; }
        public ICommand AbrirOperacaoCommand { get; }
        public ICommand ExcluirAcaoCommand { get; }
        public ICommand VoltarCommand { get; }
        public ICommand AdicionarAcaoCommand { get; }
        public ICommand MoverAcaoCimaCommand { get; }
        public ICommand MoverAcaoBaixoCommand { get; }
        public ICommand SalvarCommand { get; }
        public ICommand ExcluirOperacaoCommand { get; }

        /// <summary>
        /// Every command is created before CarregarDados starts filling the lists from the
        /// services.
        /// </summary>
        public CadastroViewModel(IOperacaoService operacaoService, IArquivoEditorService arquivoService)
        {
            _operacaoService = operacaoService;
            _arquivoService = arquivoService;

            // The new operation is only added to the in-memory list and opened in the editor; it
            // is persisted only when saved.
            NovaOperacaoCommand = new RelayCommand(() =>
            {
                var novaOp = new OperacaoDTO { Nome = "Nova Operação" };
                ListaOperacoes.Add(novaOp);
                OperacaoSelecionada = novaOp;
            });

            AbrirOperacaoCommand = new RelayCommand<OperacaoDTO>((op) => OperacaoSelecionada = op);

            // Leaving the editor drops both selections and reloads from the services, which
            // discards unsaved in-memory edits from the list.
            VoltarCommand = new RelayCommand(() => { OperacaoSelecionada = null; AcaoSelecionada = null; CarregarDados(); });

            AdicionarAcaoCommand = new RelayCommand(() =>
            {
                if (OperacaoSelecionada != null)
                {
                    // Ordem continues the 1-based numbering: with three actions the new one gets
                    // 4.
                    var novaAcao = new AcaoOperacaoDTO { Nome = "Nova Ação SQL", Tipo = "EXECUTE", Ordem = OperacaoSelecionada.Acoes.Count + 1, QuerySql = "" };
                    OperacaoSelecionada.Acoes.Add(novaAcao);
                    AcaoSelecionada = novaAcao;
                }
            });

            ExcluirAcaoCommand = new RelayCommand<AcaoOperacaoDTO>((acao) =>
            {
                if (OperacaoSelecionada != null && acao != null)
                {
                    // Deletion is only applied after the user confirms the danger prompt;
                    // answering no leaves the action list untouched.
                    if (NotificationService.AskDanger($"Atenção: Tem certeza que deseja excluir a ação '{acao.Nome}'?\n\nIsso pode quebrar a sequência de execução e a lógica desta operação no banco de dados."))
                    {
                        OperacaoSelecionada.Acoes.Remove(acao);
                        // Renumbering closes the gap: removing the second of four actions turns
                        // orders 1,3,4 into 1,2,3.
                        AtualizarOrdemAcoes();
                        // Clears the editor only when the deleted action was the one open in it.
                        if (AcaoSelecionada == acao) AcaoSelecionada = null;
                    }
                }
            });

            MoverAcaoCimaCommand = new RelayCommand<AcaoOperacaoDTO>((acao) =>
            {
                if (OperacaoSelecionada != null && acao != null)
                {
                    int index = OperacaoSelecionada.Acoes.IndexOf(acao);
                    // Index 0 is already first and -1 means the action is not in the list, so both
                    // are ignored.
                    if (index > 0)
                    {
                        OperacaoSelecionada.Acoes.Move(index, index - 1);
                        AtualizarOrdemAcoes();
                    }
                }
            });

            MoverAcaoBaixoCommand = new RelayCommand<AcaoOperacaoDTO>((acao) =>
            {
                if (OperacaoSelecionada != null && acao != null)
                {
                    int index = OperacaoSelecionada.Acoes.IndexOf(acao);
                    // The last item cannot move down and an item not found (-1) is ignored; with
                    // four actions only indexes 0 to 2 move.
                    if (index >= 0 && index < OperacaoSelecionada.Acoes.Count - 1)
                    {
                        OperacaoSelecionada.Acoes.Move(index, index + 1);
                        AtualizarOrdemAcoes();
                    }
                }
            });

            // The database delete is awaited before the item leaves the list, so the list only
            // changes once the service call has returned.
            ExcluirOperacaoCommand = new RelayCommand<OperacaoDTO>(async (op) =>
            {
                if (NotificationService.AskDanger($"Tem certeza que deseja excluir a operação '{op.Nome}' e todas as suas ações?"))
                {
                    await _operacaoService.ExcluirOperacaoAsync(op.Id);
                    ListaOperacoes.Remove(op);
                    NotificationService.ShowSuccess("Operação excluída!");
                }
            });

            SalvarCommand = new RelayCommand(SalvarConfiguracao);
            CarregarDados();
        }

        /// <summary>
        /// Rewrites Ordem from the current list position, so Ordem always matches display order
        /// after any add, delete or move.
        /// </summary>
        private void AtualizarOrdemAcoes()
        {
            if (OperacaoSelecionada == null) return;
            for (int i = 0; i < OperacaoSelecionada.Acoes.Count; i++)
            {
                OperacaoSelecionada.Acoes[i].Ordem = i + 1;
            }
        }

        /// <summary>
        /// Fills layouts first, then operations, replacing the previous contents of each
        /// collection.
        /// </summary>
        private async void CarregarDados()
        {
            // =====================================================================
            // CARREGA OS LAYOUTS DO SQLITE
            // =====================================================================
            var layoutsDb = await _arquivoService.ObterLayoutsSalvosAsync();
            LayoutsDisponiveis.Clear();
            foreach (var layout in layoutsDb)
            {
                LayoutsDisponiveis.Add(layout);
            }

            var operacoesDoBanco = await _operacaoService.ObterTodasOperacoesAsync();
            ListaOperacoes.Clear();
            foreach (var op in operacoesDoBanco)
            {
                ListaOperacoes.Add(op);
            }
        }

        private async void SalvarConfiguracao()
        {
            // Saving only applies to an operation open in the editor.
            if (OperacaoSelecionada == null) return;

            // =====================================================================
            // 1. TRAVA DE NOME EM BRANCO
            // =====================================================================
            if (string.IsNullOrWhiteSpace(OperacaoSelecionada.Nome))
            {
                NotificationService.ShowWarning("O nome da operação não pode estar em branco.");
                return;
            }

            // 2. TRAVA DE NOME DUPLICADO
            bool existeDuplicata = ListaOperacoes.Any(op =>
                op.Id != OperacaoSelecionada.Id &&
                op.Nome.Equals(OperacaoSelecionada.Nome, StringComparison.OrdinalIgnoreCase));

            // The match ignores case and skips the operation's own Id, so renaming to "entrada" is
            // refused when another operation is named "Entrada".
            if (existeDuplicata)
            {
                NotificationService.ShowWarning($"Já existe uma operação cadastrada com o nome '{OperacaoSelecionada.Nome}'. Escolha um nome diferente.");
                return;
            }

            // 3. TRAVA DE SEGURANÇA: Verificação de comandos perigosos (DROP, DELETE, ALTER)
            foreach (var acao in OperacaoSelecionada.Acoes)
            {
                // Blank queries skip the keyword check.
                if (!string.IsNullOrWhiteSpace(acao.QuerySql))
                {
                    string queryUpper = acao.QuerySql.ToUpper();

                    // The query is uppercased first, so "drop table x" matches; the word
                    // boundaries keep names like DELETED_AT from matching. The first blocked
                    // action stops the whole save.
                    if (Regex.IsMatch(queryUpper, @"\b(DROP|DELETE|ALTER|TRUNCATE)\b"))
                    {
                        NotificationService.ShowError($"Ação bloqueada! A query '{acao.Nome}' contém comandos não permitidos (DROP, DELETE, ALTER ou TRUNCATE).");
                        return;
                    }
                }
            }

            try
            {
                // A false result and a thrown exception get separate messages; neither resets the
                // editor, so the user can correct and retry.
                bool sucesso = await _operacaoService.SalvarOperacaoCompletaAsync(OperacaoSelecionada);

                if (sucesso)
                {
                    NotificationService.ShowSuccess("Operação e Ações salvas com sucesso!");
                    // The reload is awaited so the lists are refilled before the selections and
                    // developer mode are cleared and the list view returns.
                    await CarregarDadosAsync();
                    OperacaoSelecionada = null;
                    AcaoSelecionada = null;
                    IsModoDesenvolvedor = false;
                }
                else
                {
                    NotificationService.ShowError("Não foi possível salvar as ações desta operação. Verifique se os dados estão corretos.");
                }
            }
            catch (Exception ex)
            {
                NotificationService.ShowError($"Erro crítico ao salvar: {ex.Message}");
            }
        }

        /// <summary>
        /// Same loading steps as CarregarDados but returns a Task, so the save path can wait for
        /// the reload to finish.
        /// </summary>
        private async Task CarregarDadosAsync()
        {
            // =====================================================================
            // CARREGA OS LAYOUTS DO SQLITE
            // =====================================================================
            var layoutsDb = await _arquivoService.ObterLayoutsSalvosAsync();
            LayoutsDisponiveis.Clear();
            foreach (var layout in layoutsDb)
            {
                LayoutsDisponiveis.Add(layout);
            }

            var operacoesDoBanco = await _operacaoService.ObterTodasOperacoesAsync();
            ListaOperacoes.Clear();
            foreach (var op in operacoesDoBanco)
            {
                ListaOperacoes.Add(op);
            }
        }
    }
}
