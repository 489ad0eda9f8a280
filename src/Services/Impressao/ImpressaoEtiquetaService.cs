/*
 * Prints one label per data row by filling a text template with column values. The template path
 * is the layout path with .json replaced by .txt, resolved against the application's base
 * directory. For each row, every {ColumnName} placeholder is replaced case-insensitively with the
 * cell's text. The filled copies are appended line by line, and the whole batch goes to
 * RawPrinterHelper in a single send.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Coletor_Galdelia.Helpers.Impressao;
using Coletor_Galdelia.Interfaces.Impressao;

namespace Coletor_Galdelia.Services.Impressao
{
    public class ImpressaoEtiquetaService : IImpressaoEtiquetaService
    {
        public async Task<(bool Sucesso, string Mensagem)> MontarEImprimirEtiquetaAsync(string caminhoLayout, DataTable dados, string nomeDataSet, string nomeImpressora)
        {
            // A path that contains no .json is used unchanged as the template path.
            string caminhoZpl = caminhoLayout.Replace(".json", ".txt");
            string caminhoAbsoluto = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, caminhoZpl);

            if (!File.Exists(caminhoAbsoluto)) return (false, "Layout ZPL não encontrado no diretório: " + caminhoAbsoluto);
            if (dados == null || dados.Rows.Count == 0) return (false, "Nenhum produto foi retornado pelo servidor MySQL.");

            try
            {
                string zplBase = await File.ReadAllTextAsync(caminhoAbsoluto);
                StringBuilder zplFinal = new StringBuilder();

                foreach (DataRow row in dados.Rows)
                {
                    string etiquetaAtual = zplBase;
                    foreach (DataColumn col in dados.Columns)
                    {
                        string tagName = "{" + col.ColumnName + "}";
                        string valorTexto = row[col]?.ToString() ?? "";
                        // Line breaks inside a value become \& so a multi-line cell stays on one
                        // template line: "A\r\nB" becomes "A\&B".
                        valorTexto = valorTexto.Replace("\r\n", "\\&").Replace("\n", "\\&");

                        // Regex.Escape makes the braces literal. Dollar signs are doubled so a
                        // value like $5 is written as is and not read as a group reference.
                        etiquetaAtual = Regex.Replace(
                            etiquetaAtual, 
                            Regex.Escape(tagName), 
                            valorTexto.Replace("$", "$$"), 
                            RegexOptions.IgnoreCase
                        );
                    }
                    zplFinal.AppendLine(etiquetaAtual);
                }

                if (RawPrinterHelper.SendStringToPrinter(nomeImpressora, zplFinal.ToString()))
                {
                    return (true, $"Foram impressas {dados.Rows.Count} etiquetas com sucesso!");
                }
                else
                {
                    return (false, "Falha na porta RAW. Verifique se a impressora está ligada ou o nome está correto.");
                }
            }
            catch (Exception ex) { return (false, "Erro ao gerar etiqueta: " + ex.Message); }
        }
    }
}
