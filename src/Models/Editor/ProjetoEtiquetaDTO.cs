/*
 * Describes a label project: target printer language, defaulting to ZPL, label size and gap in
 * whole millimetres, column count, and the ZplElemento items placed on it.
 */
using System.Collections.ObjectModel;
using Coletor_Galdelia.Models.Editor.Zpl;

namespace Coletor_Galdelia.Models.Editor
{
    public class ProjetoEtiquetaDTO
    {
        // Define a linguagem de impressora usada para gerar o código
        public string LinguagemAlvo { get; set; } = "ZPL";
        
        public int LarguraMilimetros { get; set; }
        public int AlturaMilimetros { get; set; }
        
        public int NumeroColunas { get; set; }
        public int GapMilimetros { get; set; }
        
        /// <summary>
        /// No initializer, so Itens stays null until a caller assigns a collection.
        /// </summary>
        public ObservableCollection<ZplElemento> Itens { get; set; }
    }
}
