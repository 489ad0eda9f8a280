using System.Text;
using Coletor_Galdelia.Interfaces.Impressao;
using Coletor_Galdelia.Models.Editor;
using System;

namespace Coletor_Galdelia.Services.Impressao.Generators
{
    public class GeradorTspl : IGeradorLinguagem
    {
        public string NomeLinguagem => "TSPL";

        /// <summary>
        /// The header uses mm as stored. DIRECTION 1 and CLS come before the items so the buffer
        /// starts empty each time.
        /// </summary>
        public string GerarCodigo(ProjetoEtiquetaDTO projeto)
        {
            var sb = new StringBuilder();
            
            // TSPL Header
            sb.AppendLine($"SIZE {projeto.LarguraMilimetros} mm,{projeto.AlturaMilimetros} mm");
            sb.AppendLine($"GAP {projeto.GapMilimetros} mm,0 mm");
            sb.AppendLine("DIRECTION 1");
            sb.AppendLine("CLS"); // Limpa a memória da impressora TSPL

            if (projeto.Itens != null)
            {
                foreach (var item in projeto.Itens)
                {
                    // O cálculo de Dots foi (removido pois ja esta caixa de texto em milimetros), pois a WSP-7348 está no modo mm puro,
                    // mas o layout do usuario foi desenhado em Dots (8 dots/mm).
                    int x = (int)Math.Round(item.X);
                    // Rounded to the nearest whole number, not truncated.
                    int y = (int)Math.Round(item.Y);

                    if (item.Tipo == "Barcode")
                    {
                        if (item.FormatoBarcode == "QRCode")
                        {
                            sb.AppendLine($"QRCODE {x},{y},L,{item.LarguraModulo},A,0,\"{item.Valor}\"");
                        }
                        else if (item.FormatoBarcode == "EAN13")
                        {
                            // TSPL formato: BARCODE X,Y,"Tipo",Altura,ShowText,Rotacao,NarrowBar,WideBar,"Dado"
                            int showText = item.MostrarTextoBarcode ? 1 : 0;
                            // Bar widths are LarguraModulo and twice that, e.g. 2 and 4.
                            sb.AppendLine($"BARCODE {x},{y},\"EAN13\",{item.AlturaBarcode},{showText},0,{item.LarguraModulo},{item.LarguraModulo * 2},\"{item.Valor}\"");
                        }
                        else
                        {
                            // Usa o Code 128
                            int showText = item.MostrarTextoBarcode ? 1 : 0;
                            sb.AppendLine($"BARCODE {x},{y},\"128\",{item.AlturaBarcode},{showText},0,{item.LarguraModulo},{item.LarguraModulo * 2},\"{item.Valor}\"");
                        }
                    }
                    else
                    {
                        // Texto
                        int multiplicador = Math.Max(1, item.TamanhoFonte / 15); // Estimativa de fonte Windows para TSPL Font 0
                        
                        if (item.MaxLinhas > 1)
                        {
                            int calc_Width = (int)Math.Round(item.LarguraBox);
                            // For example size 24 with 2 lines gives a 48-tall block.
                            int calc_Height = item.TamanhoFonte * item.MaxLinhas; // 1 linha = Height da caixa
                            // Unlike PPLB, J is recognized here and maps to 4 (justified).
                            int align = 0; // Esquerda (L)
                            if (item.Alinhamento == "C") align = 2; // Centralizado
                            else if (item.Alinhamento == "R") align = 3; // Direita
                            else if (item.Alinhamento == "J") align = 4; // Justificado
                            
                            sb.AppendLine($"BLOCK {x},{y},{calc_Width},{calc_Height},\"0\",0,{multiplicador},{multiplicador},{align},\"{item.Valor}\"");
                        }
                        else
                        {
                            sb.AppendLine($"TEXT {x},{y},\"0\",0,{multiplicador},{multiplicador},\"{item.Valor}\"");
                        }
                    }
                }
            }
            
            sb.AppendLine("PRINT 1");
            return sb.ToString();
        }
    }
}
