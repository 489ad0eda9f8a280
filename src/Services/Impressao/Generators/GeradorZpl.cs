/*
 * Generates a complete ZPL label between ^XA and ^XZ. It selects ^CI28, then sets the print width
 * and label length from the millimetre sizes times 8. Each item gets a field origin followed by
 * either a barcode field or a text field inside an ^FB block. Unlike the EPL, PPLA and PPLB
 * generators, positions and sizes are truncated by a cast instead of rounded.
 */
using Coletor_Galdelia.Interfaces.Impressao;
using Coletor_Galdelia.Models.Editor;
using System;
using System.Text;

namespace Coletor_Galdelia.Services.Impressao.Generators
{
    public class GeradorZpl : IGeradorLinguagem
    {
        public string NomeLinguagem => "ZPL";
        
        public string GerarCodigo(ProjetoEtiquetaDTO projeto)
        {
            var sb = new StringBuilder();
            
            // ZPL requer encoding UTF-8 para Acento. ^CI28 configura isso na printer
            sb.AppendLine($"^XA\n^CI28");
            // The cast truncates: 50.9 mm gives 407.2, which is written as 407.
            sb.AppendLine($"^PW{(int)(projeto.LarguraMilimetros * 8)}"); // 8 dots/mm para impressoras padrões de 203dpi
            sb.AppendLine($"^LL{(int)(projeto.AlturaMilimetros * 8)}");

            if (projeto.Itens != null)
            {
                foreach (var item in projeto.Itens)
                {
                    // Ponto de posição base do ZPL
                    int posX = (int)item.X;
                    int posY = (int)item.Y;

                    // Every item, barcode or text, opens with its own ^FO, so the field that
                    // follows is placed at that origin.
                    sb.AppendLine($"^FO{posX},{posY}");

                    if (item.Tipo == "Barcode")
                    {
                        // ^BY is written before each barcode command, QR included, so its module
                        // width and height apply to the field that follows.
                        sb.AppendLine($"^BY{item.LarguraModulo},2,{item.AlturaBarcode}");
                        
                        if (item.FormatoBarcode == "QRCode")
                        {
                            // ^BQ = QR Code
                            sb.AppendLine($"^BQN,2,{item.LarguraModulo}^FDQA,{item.Valor}^FS");
                        }
                        else if (item.FormatoBarcode == "EAN13")
                        {
                            string mostrarTxt = item.MostrarTextoBarcode ? "Y" : "N"; // EAN13 aceita Yes/No per face normallmente
                            sb.AppendLine($"^BEN,{item.AlturaBarcode},{mostrarTxt},N^FD{item.Valor}^FS");
                        }
                        else
                        {
                            string mostrarTxt = item.MostrarTextoBarcode ? "Y" : "N";
                            sb.AppendLine($"^BCN,{item.AlturaBarcode},{mostrarTxt},N,N^FD{item.Valor}^FS");
                        }
                    }
                    else
                    {
                        // ^FB = bloco de texto com largura, linhas e alinhamento
                        int larguraBloco = (int)Math.Round(item.LarguraBox);
                        // A MaxLinhas of 0 or less is raised to 1, and an empty or null
                        // Alinhamento becomes L, so ^FB always receives a line count and a
                        // justification letter.
                        int linhas = Math.Max(1, item.MaxLinhas);
                        string alinhamento = string.IsNullOrEmpty(item.Alinhamento) ? "L" : item.Alinhamento;
                        sb.AppendLine($"^A0N,{item.TamanhoFonte},{item.TamanhoFonte}^FB{larguraBloco},{linhas},0,{alinhamento},0^FD{item.Valor}^FS");
                    }
                }
            }

            sb.AppendLine("^XZ");
            return sb.ToString();
        }
    }
}
