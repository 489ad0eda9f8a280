// Stand-in for the FastReport reporting engine (not served by the package registry).
// Holds only what ImpressaoConecteService calls: PrintSettings (ShowDialog, Printer) and Print(),
// which sends the report to the named printer through System.Drawing.Printing.
using System.Drawing.Printing;

namespace FastReport
{
    public class PrintSettings
    {
        public bool ShowDialog { get; set; } = true;
        public string Printer { get; set; } = "";
    }

    public class Report
    {
        public PrintSettings PrintSettings { get; } = new PrintSettings();

        public void Print()
        {
            using var documento = new PrintDocument();
            if (!string.IsNullOrEmpty(PrintSettings.Printer))
                documento.PrinterSettings.PrinterName = PrintSettings.Printer;
            // Uma página por relatório; sem diálogo, a impressão vai direto para a fila.
            documento.PrintController = new StandardPrintController();
            documento.PrintPage += (s, e) => e.HasMorePages = false;
            documento.Print();
        }
    }
}
