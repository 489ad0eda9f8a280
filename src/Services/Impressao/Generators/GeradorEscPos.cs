/*
 * Produces plain text lines instead of positioned printer commands. Items are sorted by Y so they
 * come out top to bottom, and each becomes one line holding its Valor. QR items are wrapped in a
 * [QR:...] marker, and a dashed separator plus blank lines close the output. X positions, sizes
 * and the label dimensions are not used.
 */
using System.Text;
using Coletor_Galdelia.Interfaces.Impressao;
using Coletor_Galdelia.Models.Editor;
using System.Linq;
using Coletor_Galdelia.Models.Editor.Zpl;
using Coletor_Galdelia.Services.Impressao.Generators;

namespace Coletor_Galdelia.Services.Impressao.Generators
{
    public class GeradorEscPos : IGeradorLinguagem
    {
        public string NomeLinguagem => "ESC/POS";

        public string GerarCodigo(ProjetoEtiquetaDTO projeto)
        {
            var sb = new StringBuilder();
            
            if (projeto.Itens != null)
            {
                // OrderBy is a stable sort, so items that share the same Y keep their original
                // list order.
                foreach (var item in projeto.Itens.OrderBy(i => i.Y))
                {
                    if (item.Tipo == "Barcode")
                    {
                        if (item.FormatoBarcode == "QRCode")
                        {
                             sb.AppendLine($"[QR:{item.Valor}]"); 
                        }
                        else
                        {
                             sb.AppendLine(item.Valor); // Barcode Fallback
                        }
                    }
                    else
                    {
                        sb.AppendLine(item.Valor);
                    }
                }
            }
            
            sb.AppendLine("------------------------");
            
             sb.AppendLine("\n\n");
            
            return sb.ToString();
        }
    }
}
