using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Coletor_Galdelia.Helpers.Impressao
{
    /// <summary>
    /// Sends text straight to a Windows printer as one RAW document through the spooler (winspool).
    /// </summary>
    public static class RawPrinterHelper
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DOCINFO
        {
            public string pDocName = "Etiqueta Coletor";
            public string? pOutputFile;
            public string pDataType = "RAW";
        }

        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string nomeImpressora, out IntPtr hPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In] DOCINFO di);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, byte[] pBytes, int dwCount, out int dwWritten);

        /// <summary>
        /// The text goes as UTF-8 (the ZPL sets ^CI28); true only when every byte was written.
        /// </summary>
        public static bool SendStringToPrinter(string nomeImpressora, string texto)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(texto);
            int escritos = 0;

            if (!OpenPrinter(nomeImpressora, out IntPtr hPrinter, IntPtr.Zero)) return false;
            try
            {
                if (!StartDocPrinter(hPrinter, 1, new DOCINFO())) return false;
                try
                {
                    if (StartPagePrinter(hPrinter))
                    {
                        WritePrinter(hPrinter, bytes, bytes.Length, out escritos);
                        EndPagePrinter(hPrinter);
                    }
                }
                finally
                {
                    EndDocPrinter(hPrinter);
                }
            }
            finally
            {
                ClosePrinter(hPrinter);
            }
            return escritos == bytes.Length;
        }
    }
}
