using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Xunit;

namespace Coletor_Galdelia.Tests
{
    // Substituto do spooler do Windows (stubs/winspool), compilado pelo .ci/run na pasta dos testes:
    // as impressoras instaladas são as subpastas de WINSPOOL_DIR, e cada documento, um arquivo nela.
    internal static class Spooler
    {
        public static readonly string Pasta = Path.Combine(AppContext.BaseDirectory, "spooler");

        // O Environment do .NET não chega ao getenv da biblioteca nativa
        [DllImport("libc", EntryPoint = "setenv")]
        private static extern int DefinirVariavel(string nome, string valor, int sobrescrever);

        [ModuleInitializer]
        internal static void Iniciar()
        {
            DefinirVariavel("WINSPOOL_DIR", Pasta, 1);
            // O System.Drawing.Common só procura o winspool.drv na pasta do runtime
            NativeLibrary.SetDllImportResolver(typeof(PrinterSettings).Assembly, (nome, assembly, caminho) =>
                nome == "winspool.drv" ? NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libwinspool.drv.so")) : IntPtr.Zero);
        }

        // Deixa instaladas só estas impressoras, sem documentos
        public static void Instalar(params string[] impressoras)
        {
            if (Directory.Exists(Pasta)) Directory.Delete(Pasta, true);
            foreach (var impressora in impressoras) Directory.CreateDirectory(Path.Combine(Pasta, impressora));
        }

        public static byte[] DocumentoUnico(string impressora) =>
            File.ReadAllBytes(Assert.Single(Directory.GetFiles(Path.Combine(Pasta, impressora))));
    }
}
