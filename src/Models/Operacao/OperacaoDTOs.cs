/*
 * Two bindable DTOs for an operation and its actions: editable setters raise PropertyChanged so
 * WPF bindings refresh, while Id and OperacaoId are plain auto-properties that raise nothing.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Coletor_Galdelia.Models.Operacao
{
    public class AcaoOperacaoDTO : INotifyPropertyChanged
    {
        public int Id { get; set; }
        public int OperacaoId { get; set; }
        
        /// <summary>
        /// Ordem starts at 1; nothing here renumbers actions or checks for duplicate values across
        /// a list.
        /// </summary>
        private int _ordem = 1;
        public int Ordem { get => _ordem; set { _ordem = value; OnPropertyChanged(); } }
        
        private string _tipo = "EXECUTE";
        public string Tipo { get => _tipo; set { _tipo = value; OnPropertyChanged(); } }
        
        private string _nome = "Nova Ação";
        public string Nome { get => _nome; set { _nome = value; OnPropertyChanged(); } }
        
        /// <summary>
        /// These placeholder defaults give a new action a visible type, name and query before the
        /// user edits it.
        /// </summary>
        private string _querySql = "SELECT ...";
        public string QuerySql { get => _querySql; set { _querySql = value; OnPropertyChanged(); } }

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// The compiler supplies the calling property's name, so setters call OnPropertyChanged()
        /// with no argument.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public class OperacaoDTO : INotifyPropertyChanged
    {
        public int Id { get; set; }
        
        private string _nome = "Nova Operação";
        public string Nome { get => _nome; set { _nome = value; OnPropertyChanged(); } }
        
        private int? _layoutId;
        public int? LayoutId { get => _layoutId; set { _layoutId = value; OnPropertyChanged(); } }
        
        /// <summary>
        /// Created empty so Add works on a new operation; replacing the whole collection through
        /// the setter raises no PropertyChanged.
        /// </summary>
        public ObservableCollection<AcaoOperacaoDTO> Acoes { get; set; } = new();

        public event PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
