using System.Text;
using Coletor_Galdelia.Interfaces.Impressao;
using Coletor_Galdelia.Models.Editor;
using System;

namespace Coletor_Galdelia.Services.Impressao.Generators
{
    /// <summary>
    /// Produces one DPL label. Coordinates are the designer values rounded to whole units; no
    /// mm-to-dot scaling is applied.
    /// </summary>
    public class GeradorDpl : IGeradorLinguagem
    {
        public string NomeLinguagem => "DPL";

        public string GerarCodigo(ProjetoEtiquetaDTO projeto)
        {
            var sb = new StringBuilder();
            sb.AppendLine("N"); // Inicializa a memória de layout
            if (projeto.Itens != null)
            {
                foreach (var item in projeto.Itens)
                {
                    int x = (int)Math.Round(item.X);
                    int y = (int)Math.Round(item.Y);

                    if (item.Tipo == "Barcode")
                    {
                        // Any Barcode format other than QRCode is emitted as the same B command,
                        // so EAN13 is not told apart here.
                        if (item.FormatoBarcode == "QRCode")
                        {
                            // DPL usa o comando 'Q' para QR Code (X, Y, Orientação, Tamanho do Módulo, Margem, Zoom, Texto)
                            sb.AppendLine($"Q{x},{y},L,{item.LarguraModulo},A,0,\"{item.Valor}\"");
                        }
                        else
                        {
                            // DPL usa 'B' para Barcode 1D (X, Y, Rotação, Tipo128, Largura Fina, Largura Larga, Altura, Legenda, Dado)
                            sb.AppendLine($"B{x},{y},0,1,{item.LarguraModulo},{item.LarguraModulo * 2},{item.AlturaBarcode},N,\"{item.Valor}\"");
                        }
                    }
                    else
                    {
                        // DPL usa a diretiva 'A' para Texto (X, Y, Rotação, FontID, Expansão X, Expansão Y, Estilo, Dado)
                        int multiplicador = Math.Max(1, Math.Min(item.TamanhoFonte / 10, 5));
                        sb.AppendLine($"A{x},{y},0,{multiplicador},1,1,N,\"{item.Valor}\"");
                    }
                }
            }
            // One copy per call; multiple copies need repeated jobs.
            sb.AppendLine("P1"); // Comando para imprimir 1 unidade
            return sb.ToString();
        }
    }
}
