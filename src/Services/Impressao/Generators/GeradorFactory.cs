using System;
using Coletor_Galdelia.Interfaces.Impressao;

namespace Coletor_Galdelia.Services.Impressao.Generators
{
    public static class GeradorFactory
    {
        /// <summary>
        /// Fábrica que retorna o motor correto de acordo com a marca da impressora.
        /// Se a string for desconhecida, o fallback padrão é ZPL (Zebra).
        /// </summary>
        public static IGeradorLinguagem ObterGerador(string linguagem)
        {
            // Matching ignores case. A null string throws here, and any unknown name falls back to
            // ZPL.
            return linguagem.ToUpper() switch
            {
                "ZPL" => new GeradorZpl(),
                "TSPL" => new GeradorTspl(),
                "EPL" => new GeradorEpl(),
                "PPLA" => new GeradorPpla(),
                "PPLB" => new GeradorPplb(), // Honeywell PC42/PC43
                "ESC/POS" => new GeradorEscPos(),
                "DPL" => new GeradorDpl(),
                _ => new GeradorZpl() // Fallback seguro (Zebra)
            };
        }
    }
}
