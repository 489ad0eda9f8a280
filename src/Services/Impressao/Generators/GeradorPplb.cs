/*
 * Emits PPLB commands, starting with a SIZE/GAP/CLS header that writes the millimetre values as
 * they are, with no conversion to dots. One command follows per item, then a PRINT 1 line. Barcode
 * items become QRCODE or BARCODE commands, using the symbology name EAN13 or 128. Text items
 * become a single-line TEXT command or, when MaxLinhas exceeds 1, a BLOCK command sized from the
 * item's box. Item positions are rounded and not scaled.
 */
using System.Text;
using Coletor_Galdelia.Interfaces.Impressao;
using Coletor_Galdelia.Models.Editor;
using System;

namespace Coletor_Galdelia.Services.Impressao.Generators
{
    public class GeradorPplb : IGeradorLinguagem
    {
        public string NomeLinguagem => "PPLB";

        public string GerarCodigo(ProjetoEtiquetaDTO projeto)
        {
            var sb = new StringBuilder();
            
            // PPLB Header
            sb.AppendLine($"SIZE {projeto.LarguraMilimetros} mm,{projeto.AlturaMilimetros} mm");
            sb.AppendLine($"GAP {projeto.GapMilimetros} mm,0 mm");
            sb.AppendLine("CLS"); // Limpa a memória da impressora PPLB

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
                            sb.AppendLine($"QRCODE {x},{y},L,{item.LarguraModulo},A,0,\"{item.Valor}\"");
                        }
                        else if (item.FormatoBarcode == "EAN13")
                        {
                            // Here the flag is written as 1 or 0, not as the B/N letters used by
                            // the EPL generator.
                            int showText = item.MostrarTextoBarcode ? 1 : 0;
                            // BARCODE X,Y,Tipo,Altura,ShowText,Rotacao,Multiplier(?),LarguraFina,"Dado"
                            sb.AppendLine($"BARCODE {x},{y},\"EAN13\",{item.AlturaBarcode},{showText},0,{item.LarguraModulo},{item.LarguraModulo * 2},\"{item.Valor}\"");
                        }
                        else
                        {
                            int showText = item.MostrarTextoBarcode ? 1 : 0;
                            // Usa o Code 128
                            sb.AppendLine($"BARCODE {x},{y},\"128\",{item.AlturaBarcode},{showText},0,{item.LarguraModulo},{item.LarguraModulo * 2},\"{item.Valor}\"");
                        }
                    }
                    else
                    {
                        // Texto
                        int multiplicador = Math.Max(1, item.TamanhoFonte / 15);
                        
                        // A MaxLinhas of 0 or 1 both take the single-line TEXT path below.
                        if (item.MaxLinhas > 1)
                        {
                            int calc_Width = (int)Math.Round(item.LarguraBox);
                            // The block height is font size times line count: TamanhoFonte 24 with
                            // 3 lines reserves 72, and the width is LarguraBox rounded.
                            int calc_Height = item.TamanhoFonte * item.MaxLinhas;
                            // C maps to 2 and R to 3; anything else, including J, becomes left
                            // (0).
                            int align = item.Alinhamento == "C" ? 2 : (item.Alinhamento == "R" ? 3 : 0);
                            
                            // Font "0" and rotation 0 are fixed; the one multiplier scales both
                            // axes, and align goes between them and the data.
                            sb.AppendLine($"BLOCK {x},{y},{calc_Width},{calc_Height},\"0\",0,{multiplicador},{multiplicador},{align},\"{item.Valor}\"");
                        }
                        else
                        {
                            sb.AppendLine($"TEXT {x},{y},\"0\",0,{multiplicador},{multiplicador},\"{item.Valor}\"");
                        }
                    }
                }
            }
            
            // Each generated string asks for exactly one printed copy.
            sb.AppendLine("PRINT 1");
            return sb.ToString();
        }
    }
}
