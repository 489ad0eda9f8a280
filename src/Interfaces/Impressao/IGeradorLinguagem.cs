using Coletor_Galdelia.Models.Editor;

namespace Coletor_Galdelia.Interfaces.Impressao
{
    /// <summary>
    /// Gera o código nativo da impressora (ZPL, TSPL, EPL...) a partir do projeto da etiqueta.
    /// </summary>
    public interface IGeradorLinguagem
    {
        string NomeLinguagem { get; }
        string GerarCodigo(ProjetoEtiquetaDTO projeto);
    }
}
