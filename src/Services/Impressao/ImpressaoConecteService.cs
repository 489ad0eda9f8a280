/*
 * Sends output to printers behind an existence check. Each send first confirms that the name is
 * among the installed printers. It then runs the blocking work inside Task.Run and turns any
 * exception into a false result with a message, so it never throws. One path prints a FastReport
 * report through the spooler; the other hands a native command string to RawPrinterHelper.
 */
using System;
using System.Drawing.Printing;
using System.Threading.Tasks;
using Coletor_Galdelia.Helpers.Impressao; // Caminho do RawPrinterHelper
using Coletor_Galdelia.Interfaces.Impressao;
using FastReport;

namespace Coletor_Galdelia.Services.Impressao
{
    public class ImpressaoConecteService : IImpressaoConecteService
    {
        public bool VerificarSeImpressoraExiste(string nomeImpressora)
        {
            if (string.IsNullOrEmpty(nomeImpressora)) return false;
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                // The match ignores case, so "zebra" finds an installed "Zebra". A null or empty
                // name was already rejected before the loop.
                if (printer.Equals(nomeImpressora, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        public async Task<(bool Sucesso, string Mensagem)> EnviarFastReportParaSpoolerAsync(Report relatorio, string nomeImpressora)
        {
            if (!VerificarSeImpressoraExiste(nomeImpressora)) return (false, $"A impressora '{nomeImpressora}' não foi encontrada.");
            
            return await Task.Run(() =>
            {
                try
                {
                    // The print dialog is turned off so Print runs without user input on the
                    // worker thread. The caller's report object is left with this printer
                    // assigned.
                    relatorio.PrintSettings.ShowDialog = false;
                    relatorio.PrintSettings.Printer = nomeImpressora;
                    relatorio.Print(); 
                    return (true, "Documento enviado para a fila.");
                }
                catch (Exception ex) { return (false, $"Erro fatal no Spooler: {ex.Message}"); }
            });
        }

        public async Task<(bool Sucesso, string Mensagem)> EnviarComandoRawAsync(string nomeImpressora, string comandoNativo)
        {
            if (!VerificarSeImpressoraExiste(nomeImpressora)) return (false, $"A impressora '{nomeImpressora}' não existe.");
            
            return await Task.Run(() =>
            {
                try
                {
                    if (RawPrinterHelper.SendStringToPrinter(nomeImpressora, comandoNativo))
                        return (true, "Comando enviado.");
                    return (false, "Bloqueio na porta RAW.");
                }
                catch (Exception ex) { return (false, $"Falha RAW: {ex.Message}"); }
            });
        }
    }
}
