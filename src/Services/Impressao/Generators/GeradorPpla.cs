/*
 * Builds PPLA command text with the same layout as the EPL output. The header holds width, height
 * and gap scaled from millimetres by 8, followed by one command per item in list order and then a
 * print command. Only three outputs exist: QR, a single 1D barcode form and text. FormatoBarcode
 * values other than QRCode, including EAN13, all take the same 1D branch, and its human-readable
 * field is fixed to N whatever MostrarTextoBarcode holds.
 */
using System.Text;
using Coletor_Galdelia.Interfaces.Impressao;
using Coletor_Galdelia.Models.Editor;
using System;

namespace Coletor_Galdelia.Services.Impressao.Generators
{
    public class GeradorPpla : IGeradorLinguagem
    {
        public string NomeLinguagem => "PPLA";

        public string GerarCodigo(ProjetoEtiquetaDTO projeto)
        {
            var sb = new StringBuilder();
            
            // PPLA Header
            int larguraPpla = (int)Math.Round((double)(projeto.LarguraMilimetros * 8.0)); // Assumindo 203 dpi / 8 pontos por mm
            // With the same scaling, a 30 mm height becomes 240 and a 2.5 mm gap becomes 20.
            int alturaPpla = (int)Math.Round((double)(projeto.AlturaMilimetros * 8.0));
            int gapPpla = (int)Math.Round((double)(projeto.GapMilimetros * 8.0));

            sb.AppendLine("N");
            sb.AppendLine($"q{larguraPpla}"); // Largura da etiqueta a imprimir
            sb.AppendLine($"Q{alturaPpla},{gapPpla}"); // Altura e Gap

            if (projeto.Itens != null)
            {
                foreach (var item in projeto.Itens)
                {
                    int x = (int)Math.Round(item.X);
                    int y = (int)Math.Round(item.Y);

                    if (item.Tipo == "Barcode")
                    {
                        if (item.FormatoBarcode == "QRCode")
                        {
                            sb.AppendLine($"b{x},{y},Q,m{item.LarguraModulo},\"{item.Valor}\"");
                        }
                        else
                        {
                            // PPLA: B X,Y,Rotacao,TipoBarcode,TamModulo,LarguraModulo,Altura,TextoHumano,"Dado"
                            sb.AppendLine($"B{x},{y},0,1,{item.LarguraModulo},{item.LarguraModulo * 2},{item.AlturaBarcode},N,\"{item.Valor}\"");
                        }
                    }
                    else
                    {
                        // TamanhoFonte 45 gives 3, and 15 to 29 give 1. Anything below 15,
                        // including zero or negative sizes, also ends at 1 through Math.Max.
                        int multiplicador = Math.Max(1, item.TamanhoFonte / 15);
                        // PPLA Text: A X,Y,Rotacao,FontID,ExpX,ExpY,Escala,"Dado"
                        sb.AppendLine($"A{x},{y},0,4,{multiplicador},{multiplicador},N,\"{item.Valor}\"");
                    }
                }
            }
            
            sb.AppendLine("P1"); // Imprime 1 cópia
            return sb.ToString();
        }
    }
}
