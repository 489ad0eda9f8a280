/*
 * Turns a label project into EPL text. The header holds the label width, height and gap, converted
 * from millimetres by a factor of 8. Next comes one command line per item, in list order, and the
 * output ends with a print-one-copy line. Item coordinates are rounded but not scaled, so they
 * must already be in printer dots. Barcode items branch on FormatoBarcode into a QR, an EAN13 or a
 * default 1D command, and every other Tipo is printed as text.
 */
using System.Text;
using Coletor_Galdelia.Interfaces.Impressao;
using Coletor_Galdelia.Models.Editor;
using System;

namespace Coletor_Galdelia.Services.Impressao.Generators
{
    public class GeradorEpl : IGeradorLinguagem
    {
        public string NomeLinguagem => "EPL";

        public string GerarCodigo(ProjetoEtiquetaDTO projeto)
        {
            var sb = new StringBuilder();
            
            // Rounding after scaling matters: 50.45 mm gives 403.6, written as 404, where a plain
            // int cast would give 403.
            int larguraEpl = (int)Math.Round((double)(projeto.LarguraMilimetros * 8.0));
            int alturaEpl = (int)Math.Round((double)(projeto.AlturaMilimetros * 8.0));
            int gapEpl = (int)Math.Round((double)(projeto.GapMilimetros * 8.0));

            sb.AppendLine("N"); // Inicializa a memória de layout
            sb.AppendLine($"q{larguraEpl}"); // Define a largura da etiqueta
            sb.AppendLine($"Q{alturaEpl},{gapEpl}"); // Define o altura e o gap

            if (projeto.Itens != null)
            {
                foreach (var item in projeto.Itens)
                {
                    int x = (int)Math.Round(item.X);
                    int y = (int)Math.Round(item.Y);

                    // Tipo is compared case-sensitively, so a value such as "barcode" falls
                    // through to the text branch.
                    if (item.Tipo == "Barcode")
                    {
                        if (item.FormatoBarcode == "QRCode")
                        {
                            // Comando EPL para QR Code: bX,Y,Q,mTamanho,"Texto"
                            sb.AppendLine($"b{x},{y},Q,m{item.LarguraModulo},\"{item.Valor}\"");
                        }
                        else if (item.FormatoBarcode == "EAN13")
                        {
                            // MostrarTextoBarcode picks B when true and N when false, in the field
                            // just before the data.
                            string showText = item.MostrarTextoBarcode ? "B" : "N";
                            // The field after LarguraModulo is always twice its value: a module
                            // width of 3 writes 3,6.
                            sb.AppendLine($"B{x},{y},0,E30,{item.LarguraModulo},{item.LarguraModulo * 2},{item.AlturaBarcode},{showText},\"{item.Valor}\"");
                        }
                        else
                        {
                            string showText = item.MostrarTextoBarcode ? "B" : "N";
                            sb.AppendLine($"B{x},{y},0,1,{item.LarguraModulo},{item.LarguraModulo * 2},{item.AlturaBarcode},{showText},\"{item.Valor}\"");
                        }
                    }
                    else
                    {
                        // Comando EPL para Texto 1D: ATextoColunaLinha,Rotacao,FonteID,ExpansãoX,ExpansãoY,Estilo,"Dado"
                        int multiplicador = Math.Max(1, item.TamanhoFonte / 15);
                        // Integer division steps the expansion in bands of 15: TamanhoFonte 14
                        // gives 0, raised to 1 by Math.Max, while 30 gives 2 and 44 is still 2.
                        // The same multiplier goes to both axes.
                        sb.AppendLine($"A{x},{y},0,4,{multiplicador},{multiplicador},N,\"{item.Valor}\"");
                    }
                }
            }
            
            sb.AppendLine("P1"); // Comando para imprimir 1 unidade
            return sb.ToString();
        }
    }
}
