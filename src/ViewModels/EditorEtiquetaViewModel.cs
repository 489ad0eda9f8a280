/*
 * Edits a label layout made of ZplElemento items placed on a canvas measured in printer dots.
 * Label size, gap, column count and margins are held in the chosen unit (mm or cm) and converted
 * to dots through MultiplicadorDots. Commands add, copy, paste, nudge and remove elements,
 * replicate them across columns through the actions service, and save or open projects through the
 * file service, which stores sizes in whole millimetres. The constructor starts unawaited loads of
 * the local operation list and of the server's product columns; linking an operation replaces
 * those columns with the ones from that operation's stored query. LinhasDivisorias holds the
 * column divider positions and is rebuilt whenever width, gap, column count or side margins
 * change.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Input;
using Coletor_Galdelia.Interfaces.Data;
using Coletor_Galdelia.Interfaces.Editor;
using Coletor_Galdelia.Interfaces.UI;
using Coletor_Galdelia.Models.Editor;
using Coletor_Galdelia.Models.Editor.Zpl;
using Coletor_Galdelia.Models.Operacao;
using Coletor_Galdelia.Services.UI;

namespace Coletor_Galdelia.ViewModels
{
    public class EditorEtiquetaViewModel : BaseViewModel
    {
        private readonly IArquivoEditorService _arquivoService;
        private readonly IAcoesEditorService _acoesService;
        private readonly IDialogService _dialogService; // Referência guardada!
        private readonly ILocalDatabaseService _localDb; // Conexão inserida no construtor

        // Referência inserida no construtor para uso na execução assíncrona de colunas
        private readonly IRemoteDatabaseService _remoteDb;

        /// <summary>
        /// Element positions are in canvas dots. AbrirProjeto clears and refills this collection
        /// instead of replacing it, so the view stays bound to the same instance.
        /// </summary>
        public ObservableCollection<ZplElemento> Elementos { get; set; }
        /// <summary>
        /// Holds the X positions, in dots, where each label column ends and its gap begins.
        /// </summary>
        public ObservableCollection<double> LinhasDivisorias { get; set; } = new ObservableCollection<double>();
        
        public string LinguagemSelecionada
        {
            get => _linguagemSelecionada;
            set
            {
                _linguagemSelecionada = value;
                OnPropertyChanged(nameof(LinguagemSelecionada));
            }
        }
       

        private ZplElemento? _elementoSelecionado;
        public ZplElemento? ElementoSelecionado
        {
            get => _elementoSelecionado;
            set { _elementoSelecionado = value; OnPropertyChanged(nameof(ElementoSelecionado)); }
        }

        /// <summary>
        /// A detached copy made by Copiar and read by Colar; it is never added to Elementos itself.
        /// ColarElementoCommand can execute only while this is set.
        /// </summary>
        private ZplElemento? _elementoCopiado;

        private string? _nomeProjetoAtual;
        public string? NomeProjetoAtual
        {
            get => _nomeProjetoAtual;
            set { _nomeProjetoAtual = value; OnPropertyChanged(nameof(NomeProjetoAtual)); }
        }

        // --- NOVAS PROPRIEDADES E VARIÁVEIS ---
        public ObservableCollection<string> ColunasDisponiveis { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<OperacaoDTO> ListaOperacoesDisponiveis { get; set; } = new ObservableCollection<OperacaoDTO>();
        private OperacaoDTO? _operacaoVinculada;
        /// <summary>
        /// Setting a non-null operation starts an unawaited column load. Setting null leaves the
        /// current columns in place.
        /// </summary>
        public OperacaoDTO? OperacaoVinculada
        {
            get => _operacaoVinculada;
            set
            {
                _operacaoVinculada = value;
                OnPropertyChanged(nameof(OperacaoVinculada));
                if (_operacaoVinculada != null)
                {
                    CarregarColunasDaOperacao(_operacaoVinculada.Id);
                }
            }
        }

        /// <summary>
        /// The measures below are in the unit named by _unidadeSelecionada. The defaults are
        /// millimetres: a 104 × 30 label, a 2 gap, 2 columns and 2 on every margin.
        /// </summary>
        private string _unidadeSelecionada = "mm";
        private double _larguraMedida = 104.0;
        private double _alturaMedida = 30.0;
        private double _gapMedida = 2.0;
        private int _numeroColunas = 2;
        private double _margemEsquerda = 2.0;
        private double _margemDireita = 2.0;
        private double _margemTopo = 2.0;
        private double _margemBase = 2.0;

        public ObservableCollection<string> Unidades { get; } = new ObservableCollection<string> { "mm", "cm" };
        public ObservableCollection<string> FormatosBarcode { get; } = new ObservableCollection<string> { "Code128", "EAN13", "QRCode" };
        public ObservableCollection<string> LinguagensSuportadas { get; } = new ObservableCollection<string> { "ZPL", "TSPL", "EPL", "PPLA", "PPLB", "ESC/POS", "DPL" };
        private string _linguagemSelecionada = "ZPL";

        // --- PROPRIEDADES DE UI LINDA: TOOLBOX E SELEÇÃO ---

        public string UnidadeSelecionada
        {
            get => _unidadeSelecionada;
            set
            {
                // Converts every stored measure in place: the factor is 0.1 when switching to "cm"
                // and 10 for any other value, with results rounded to two decimals. For example,
                // 104 mm becomes 10.4 cm and converts back to 104. The fields are written directly
                // so the per-property setters do not notify or rebuild dividers halfway through
                // the conversion.
                if (_unidadeSelecionada != value)
                {
                    double fator = value == "cm" ? 0.1 : 10.0; // Proporção cm/mm
                    
                    _larguraMedida = Math.Round(_larguraMedida * fator, 2);
                    _alturaMedida = Math.Round(_alturaMedida * fator, 2);
                    _gapMedida = Math.Round(_gapMedida * fator, 2);
                    _margemEsquerda = Math.Round(_margemEsquerda * fator, 2);
                    _margemDireita = Math.Round(_margemDireita * fator, 2);
                    _margemTopo = Math.Round(_margemTopo * fator, 2);
                    _margemBase = Math.Round(_margemBase * fator, 2);

                    _unidadeSelecionada = value;
                    // MultiplicadorDots changes with the unit, so the computed canvas properties
                    // must refresh as well as the converted measures.
                    OnPropertyChanged(string.Empty); // Força refresh de tudo para exibir os novos números
                    AtualizarDivisorias();
                }
            }
        }

        public double LarguraMedida
        {
            get => _larguraMedida;
            // LarguraCanvas is computed from the width, so it is notified here. Dividers depend on
            // the width and are rebuilt, but the height does not affect them.
            set { _larguraMedida = value; OnPropertyChanged(nameof(LarguraMedida)); OnPropertyChanged(nameof(LarguraCanvas)); AtualizarDivisorias(); }
        }

        public double AlturaMedida
        {
            get => _alturaMedida;
            set { _alturaMedida = value; OnPropertyChanged(nameof(AlturaMedida)); OnPropertyChanged(nameof(AlturaCanvas)); }
        }

        public double GapMedida
        {
            get => _gapMedida;
            set { _gapMedida = value; OnPropertyChanged(nameof(GapMedida)); OnPropertyChanged(nameof(LarguraGapCanvas)); AtualizarDivisorias(); }
        }

        public int NumeroColunas
        {
            get => _numeroColunas;
            // There is no lower bound here; any value of 1 or less simply produces no dividers.
            set { _numeroColunas = value; OnPropertyChanged(nameof(NumeroColunas)); AtualizarDivisorias(); }
        }

        // Margens para o Canvas (Linhas guia em vermelho tracejado)
        public double MargemEsquerda { get => _margemEsquerda; set { _margemEsquerda = value; OnPropertyChanged(nameof(MargemEsquerda)); OnPropertyChanged(nameof(MargemCanvasThickness)); AtualizarDivisorias(); } }
        /// <summary>
        /// Side margins move the dividers, so they rebuild them. Top and bottom margins only change
        /// MargemCanvasThickness.
        /// </summary>
        public double MargemDireita { get => _margemDireita; set { _margemDireita = value; OnPropertyChanged(nameof(MargemDireita)); OnPropertyChanged(nameof(MargemCanvasThickness)); AtualizarDivisorias(); } }
        public double MargemTopo { get => _margemTopo; set { _margemTopo = value; OnPropertyChanged(nameof(MargemTopo)); OnPropertyChanged(nameof(MargemCanvasThickness)); } }
        public double MargemBase { get => _margemBase; set { _margemBase = value; OnPropertyChanged(nameof(MargemBase)); OnPropertyChanged(nameof(MargemCanvasThickness)); } }

        // --- PROPRIEDADES DE CÁLCULO DE TELA ---

        public double MultiplicadorDots => UnidadeSelecionada == "cm" ? 80.0 : 8.0;
        /// <summary>
        /// The multiplier is 8 dots per mm or 80 per cm, so canvas sizes do not change when
        /// switching units: 104 mm × 8 = 832 and 10.4 cm × 80 = 832.
        /// </summary>
        public double LarguraGapCanvas => GapMedida * MultiplicadorDots;
        public double LarguraCanvas => LarguraMedida * MultiplicadorDots;
        public double AlturaCanvas => AlturaMedida * MultiplicadorDots;

        /// <summary>
        /// Margins are converted to dots and passed in Thickness order: left, top, right, bottom.
        /// </summary>
        public Thickness MargemCanvasThickness => new Thickness(
            MargemEsquerda * MultiplicadorDots, 
            MargemTopo * MultiplicadorDots, 
            MargemDireita * MultiplicadorDots, 
            MargemBase * MultiplicadorDots
        );

        // --- COMANDOS ---
        public ICommand AdicionarTextoCommand { get; }
        public ICommand AdicionarPresetCommand { get; }
        public ICommand RemoverTextoCommand { get; } // Mantendo o original
        /// <summary>
        /// Returns the same instance as RemoverTextoCommand, so its CanExecute also depends on
        /// ElementoSelecionado.
        /// </summary>
        public ICommand DeletarElementoCommand => RemoverTextoCommand; // Alias para o Code-Behind
        public ICommand ReplicarColunasCommand { get; }
        public ICommand AdicionarBarcodeCommand { get; }
        public ICommand AdicionarQRCodeCommand { get; }

        public ICommand SelecionarElementoCommand { get; }
        public ICommand ProdutoTesteCommand { get; }
        public ICommand MoverElementoCommand { get; }
        public ICommand CopiarElementoCommand { get; }
        public ICommand ColarElementoCommand { get; }

        public ICommand SalvarProjetoCommand { get; } // Salva o atual
        public ICommand SalvarComoCommand { get; }    // Salva um novo nome
        public ICommand AbrirProjetoCommand { get; }  // Abre os layouts salvos

        public EditorEtiquetaViewModel(
            ILocalDatabaseService localDb, 
            IRemoteDatabaseService remoteDb, 
            IArquivoEditorService arquivoService, 
            IAcoesEditorService acoesService, 
            IDialogService dialogService)
        {
            _arquivoService = arquivoService;
            _acoesService = acoesService;
            _dialogService = dialogService;
            _localDb = localDb;
            _remoteDb = remoteDb;

            Elementos = new ObservableCollection<ZplElemento>();

            // A partir daqui carrega a lista automaticamente
            CarregarOperacoesNoEditor();

            // The CanExecute lambdas read the current selection, copy buffer and element count
            // each time they are evaluated.
            RemoverTextoCommand = new RelayCommand(() => RemoverElementoSelecionado(), () => ElementoSelecionado != null);

            AdicionarTextoCommand = new RelayCommand(() => AdicionarPreset("TEXTO_LIVRE"));
            AdicionarPresetCommand = new RelayCommand<string>(p => AdicionarPreset(p));
            // GapMedida is passed in the current unit together with MultiplicadorDots, while the
            // canvas width is passed already in dots.
            ReplicarColunasCommand = new RelayCommand(() => _acoesService.ReplicarColunas(Elementos, NumeroColunas, LarguraCanvas, GapMedida, MargemEsquerda, MargemDireita, MultiplicadorDots), () => Elementos.Any());
            ProdutoTesteCommand = new RelayCommand(() => InjetarProdutoTeste(), () => Elementos.Any());

            SelecionarElementoCommand = new RelayCommand<ZplElemento>(el => ElementoSelecionado = el);
            CopiarElementoCommand = new RelayCommand(() => Copiar(), () => ElementoSelecionado != null);
            ColarElementoCommand = new RelayCommand(() => Colar(), () => _elementoCopiado != null);
            SalvarProjetoCommand = new RelayCommand(() => SalvarProjeto());
            SalvarComoCommand = new RelayCommand(() => SalvarComo());
            AbrirProjetoCommand = new RelayCommand(() => AbrirProjeto());
            AdicionarBarcodeCommand = new RelayCommand(() => AdicionarElementoManual("Barcode", "Code128"));
            AdicionarQRCodeCommand = new RelayCommand(() => AdicionarElementoManual("Barcode", "QRCode"));
            MoverElementoCommand = new RelayCommand<string>(dir => MoverElementoSelecionado(dir));

            // With the defaults this produces one divider, at 408 dots; the calculation is traced
            // at AtualizarDivisorias.
            AtualizarDivisorias();
            // Unawaited; whenever it completes, its result replaces ColunasDisponiveis.
            CarregarColunasDoServidor();
        }

        /// <summary>
        /// Splits the area between the side margins evenly into columns separated by gaps. With the
        /// defaults: width 832, margins 16 each, so the usable area is 800. One gap of 16 leaves
        /// (800 − 16) / 2 = 392 per label. For i = 1, posX = 16 + 392 + 0 = 408, the right edge of
        /// the first label.
        /// </summary>
        private void AtualizarDivisorias()
        {
            LinhasDivisorias.Clear();
            // A count of one or less, including zero or a negative number, leaves the list empty
            // and avoids dividing by zero below.
            if (NumeroColunas <= 1) return;

            double areaUtil = LarguraCanvas - (MargemEsquerda * MultiplicadorDots) - (MargemDireita * MultiplicadorDots);
            double larguraGaps = LarguraGapCanvas * (NumeroColunas - 1);
            double larguraEtiqueta = (areaUtil - larguraGaps) / NumeroColunas;
            
            for (int i = 1; i < NumeroColunas; i++)
            {
                double posX = (MargemEsquerda * MultiplicadorDots) + (larguraEtiqueta * i) + (LarguraGapCanvas * (i - 1));
                LinhasDivisorias.Add(posX);
            }
        }

        /// <summary>
        /// Places the new element 10 dots inside the top-left margin. Any value other than the
        /// TEXTO_LIVRE marker must be non-null, because ToUpper is called on it.
        /// </summary>
        private void AdicionarPreset(string? nomeColuna)
        {
            var elemento = new ZplElemento
            {
                X = (MargemEsquerda * MultiplicadorDots) + 10,
                Y = (MargemTopo * MultiplicadorDots) + 10,
                Tipo = "Texto",
                TamanhoFonte = 30,
                LarguraBox = 300
            };

            // Se for o padrão "Texto Livre", não coloca chaves e deixa o usuário digitar
            if (nomeColuna == "TEXTO_LIVRE")
            {
                elemento.Valor = "Novo Texto";
            }
            else
            {
                // The triple braces in the interpolated string produce literal braces, so
                // "DESCRICAO" becomes "{DESCRICAO}", the form that InjetarProdutoTeste searches
                // for.
                elemento.Valor = $"{{{nomeColuna}}}"; 

                // Lógica inteligente: Se a coluna for relacionada a código de barras, já muda o componente
                if (nomeColuna!.ToUpper().Contains("CODIGO") || nomeColuna.ToUpper().Contains("EAN"))
                {
                    // The match uses the uppercased name, so columns such as "codigo_barras" or
                    // "Ean" also become a Code128 barcode with size 60.
                    elemento.Tipo = "Barcode";
                    elemento.TamanhoFonte = 60;
                    elemento.FormatoBarcode = "Code128";
                }
            }

            Elementos.Add(elemento);
            ElementoSelecionado = elemento;
        }

        /// <summary>
        /// Places the element at a fixed 20,20 dots, regardless of the margins. A QRCode gets the
        /// sample value "DADO_QR" and size 60; any other format gets "123456" and size 50.
        /// </summary>
        private void AdicionarElementoManual(string tipo, string formato)
        {
            var el = new ZplElemento
            {
                Tipo = tipo,
                FormatoBarcode = formato,
                Valor = formato == "QRCode" ? "DADO_QR" : "123456",
                X = 20, Y = 20,
                TamanhoFonte = formato == "QRCode" ? 60 : 50
            };
            Elementos.Add(el);
            ElementoSelecionado = el;
        }

        private void Copiar()
        {
            if (ElementoSelecionado != null)
            {
                // Usa a biblioteca nativa do .NET para criar uma cópia que não afeta a original
                var jsonString = JsonSerializer.Serialize(ElementoSelecionado);
                // Only the public properties that System.Text.Json serializes are carried into the
                // copy.
                _elementoCopiado = JsonSerializer.Deserialize<ZplElemento>(jsonString);
            }
        }

        private void Colar()
        {
            if (_elementoCopiado != null)
            {
                // The element is serialized again on each paste, so every paste is a separate
                // instance. Repeated pastes all land 20 dots from the copied position, not from
                // one another.
                var jsonString = JsonSerializer.Serialize(_elementoCopiado);
                var novo = JsonSerializer.Deserialize<ZplElemento>(jsonString);

                if (novo != null)
                {
                    novo.X += 20; // Desloca 20 pontos para direita
                    novo.Y += 20; // Desloca 20 pontos para baixo
                    Elementos.Add(novo);
                    ElementoSelecionado = novo;
                }
            }
        }

        private void RemoverElementoSelecionado()
        {
            if (ElementoSelecionado != null)
            {
                // Clearing the selection after removal disables the remove and copy commands until
                // something else is selected.
                Elementos.Remove(ElementoSelecionado);
                ElementoSelecionado = null;
            }
        }

        private void MoverElementoSelecionado(string? direcao)
        {
            if (ElementoSelecionado == null || string.IsNullOrEmpty(direcao)) return;
            
            // Directions are matched by substring. A "Shift" prefix gives a 10-dot step, otherwise
            // the step is 1; for example, "ShiftLeft" lowers X by 10.
            double passo = direcao.StartsWith("Shift") ? 10.0 : 1.0;

            // Up, Down, Left and Right are checked in that order and the first match wins; a
            // string that matches none of them moves nothing.
            if (direcao.Contains("Up")) ElementoSelecionado.Y -= passo;
            else if (direcao.Contains("Down")) ElementoSelecionado.Y += passo;
            else if (direcao.Contains("Left")) ElementoSelecionado.X -= passo;
            else if (direcao.Contains("Right")) ElementoSelecionado.X += passo;
        }

        /// <summary>
        /// An empty layout is refused. A layout that already has a name is overwritten under that
        /// name; otherwise the user is asked for one.
        /// </summary>
        private void SalvarProjeto()
        {
            if (!Elementos.Any()) 
            { 
                NotificationService.ShowWarning("O layout está vazio!"); 
                return; 
            }

            if (!string.IsNullOrEmpty(NomeProjetoAtual))
            {
                ExecutarSalvamento(NomeProjetoAtual);
            }
            else
            {
                SalvarComo(); // Se for um arquivo novo, chama o comando "Salvar Como"
            }
        }

        private void SalvarComo()
        {
            // A cancelled or blank name leaves NomeProjetoAtual and the stored layouts unchanged.
            string? nome = _dialogService.PedirNomeLayout();
            if (!string.IsNullOrWhiteSpace(nome))
            {
                NomeProjetoAtual = nome;
                ExecutarSalvamento(nome);
            }
        }

        /// <summary>
        /// async void, started and not awaited by its callers. The multiplier turns cm back into
        /// mm, for example 10.4 cm × 10 = 104. Values are rounded to whole millimetres before the
        /// int cast, and Math.Round rounds halves to the even number, so 2.5 becomes 2.
        /// </summary>
        private async void ExecutarSalvamento(string nomeLayout)
        {
            // Converte de volta para mm antes de salvar no banco
            double valorMultiplicador = UnidadeSelecionada == "cm" ? 10.0 : 1.0;

            var dadosProjeto = new ProjetoEtiquetaDTO
            {
                LinguagemAlvo = LinguagemSelecionada,
                LarguraMilimetros = (int)Math.Round(LarguraMedida * valorMultiplicador),
                AlturaMilimetros = (int)Math.Round(AlturaMedida * valorMultiplicador),
                NumeroColunas = NumeroColunas,
                GapMilimetros = (int)Math.Round(GapMedida * valorMultiplicador),
                Itens = Elementos
            };

            int layoutId = await _arquivoService.SalvarProjetoCompletoAsync(dadosProjeto, nomeLayout);

            // Any id above zero counts as success. Only then is a linked operation updated in the
            // local database so that its LayoutId points to the saved layout.
            if (layoutId > 0)
            {
                NotificationService.ShowSuccess($"Layout '{nomeLayout}' salvo com sucesso ({LinguagemSelecionada})!");

                if (OperacaoVinculada != null)
                {
                    string sqlUpdateOp = "UPDATE Operacoes SET LayoutId = @layoutId WHERE Id = @opId";
                    var parametros = new System.Collections.Generic.Dictionary<string, object?>
                    {
                        { "@layoutId", layoutId },
                        { "@opId", OperacaoVinculada.Id }
                    };
                    await _localDb.ExecutarComandoAsync(sqlUpdateOp, parametros);
                }
            }
            else
            {
                NotificationService.ShowError("Erro ao salvar o layout.");
            }
        }

        /// <summary>
        /// The list is cleared only after the query returns, so a failed query leaves the previous
        /// operations in place.
        /// </summary>
        private async void CarregarOperacoesNoEditor()
        {
            try
            {
                var dt = await _localDb.ObterDataTableAsync("SELECT Id, Nome FROM Operacoes");
                ListaOperacoesDisponiveis.Clear();
                foreach (System.Data.DataRow row in dt.Rows)
                {
                    ListaOperacoesDisponiveis.Add(new OperacaoDTO
                    {
                        Id = Convert.ToInt32(row["Id"]),
                        Nome = row["Nome"].ToString() ?? ""
                    });
                }
            }
            catch (Exception ex) { NotificationService.ShowError("Erro ao carregar as operações: " + ex.Message); }
        }

        /// <summary>
        /// Reads the first QUERY action stored for the operation and asks the remote service for
        /// the columns that query returns. If there is no such action, the columns stay as they
        /// were; if anything throws, the list is cleared.
        /// </summary>
        private async void CarregarColunasDaOperacao(int operacaoId)
        {
            try
            {
                string sqlAcao = "SELECT QuerySql FROM AcoesOperacao WHERE OperacaoId = @id AND Tipo = 'QUERY' LIMIT 1";
                var dtAcao = await _localDb.ObterDataTableAsync(sqlAcao, new System.Collections.Generic.Dictionary<string, object?> { { "@id", operacaoId } });

                if (dtAcao.Rows.Count > 0)
                {
                    // The literal '0' replaces every occurrence of @codigoBipado so the query can
                    // run without a scanned code. The replacement is plain text, so
                    // "@codigoBipadoX" would become "'0'X".
                    string queryBase = dtAcao.Rows[0]["QuerySql"].ToString()?.Replace("@codigoBipado", "'0'") ?? "";
                    var colunas = await _remoteDb.ObterColunasDaConsultaAsync(queryBase);
                    
                    ColunasDisponiveis.Clear();
                    foreach (var col in colunas) 
                        ColunasDisponiveis.Add(col);
                }
            }
            catch (Exception ex)
            {
                ColunasDisponiveis.Clear();
                NotificationService.ShowError("Erro ao carregar as colunas da operação: " + ex.Message);
            }
        }

        /// <summary>
        /// Loads the columns of the server's produtos table as the initial set. Errors are
        /// swallowed, so the list stays empty if the query fails.
        /// </summary>
        private async void CarregarColunasDoServidor()
        {
            try
            {
                // Colunas da tabela de produtos do servidor, até que uma operação seja vinculada
                var colunas = await _remoteDb.ObterColunasDaConsultaAsync("SELECT * FROM produtos");

                ColunasDisponiveis.Clear();
                foreach (var col in colunas)
                    ColunasDisponiveis.Add(col);
            }
            catch { /* Ignora erro silenciosamente se o servidor estiver fora */ }
        }
        /// <summary>
        /// async void and not awaited. The unit is forced to mm before the stored millimetre values
        /// are assigned through their setters, which rebuild the dividers along the way.
        /// NomeProjetoAtual takes the value of selecionado.Acao, so a later plain save overwrites
        /// that layout.
        /// </summary>
        private async void AbrirProjeto()
        {
            var layouts = await _arquivoService.ObterLayoutsSalvosAsync();
            if (!layouts.Any()) 
            { 
                NotificationService.ShowWarning("Não há layouts salvos."); 
                return; 
            }

            var selecionado = _dialogService.SelecionarLayout(layouts);
            if (selecionado != null)
            {
                var projeto = await _arquivoService.AbrirProjetoAsync(selecionado.Caminho);
                if (projeto != null)
                {
                    NomeProjetoAtual = selecionado.Acao; // O nome do layout (ex: "Etiqueta Preço")
                    
                    // Reset para mm padronizar a leitura
                    UnidadeSelecionada = "mm";
                    LarguraMedida = projeto.LarguraMilimetros;
                    AlturaMedida = projeto.AlturaMilimetros;
                    NumeroColunas = projeto.NumeroColunas;
                    GapMedida = projeto.GapMilimetros;
                    
                    LinguagemSelecionada = projeto.LinguagemAlvo;
                    
                    // Clearing and refilling keeps the view bound to the same collection instance.
                    Elementos.Clear();
                    if (projeto.Itens != null)
                    {
                        foreach (var el in projeto.Itens) 
                            Elementos.Add(el);
                    }
                    AtualizarDivisorias();
                }
            }
        }

        /// <summary>
        /// Replaces the placeholders in place and permanently: afterwards {DESCRICAO} and {CODIGO}
        /// are gone from the elements, and a save stores the test text. Only these two exact,
        /// case-sensitive placeholders are handled.
        /// </summary>
        private void InjetarProdutoTeste()
        {
            foreach (var el in Elementos)
            {
                if (!string.IsNullOrEmpty(el.Valor))
                {
                    if (el.Valor.Contains("{DESCRICAO}")) el.Valor = el.Valor.Replace("{DESCRICAO}", "PRODUTO TESTE MASTER");
                    if (el.Valor.Contains("{CODIGO}")) el.Valor = el.Valor.Replace("{CODIGO}", "7891234567890");
                }
            }
        }
    }
}
