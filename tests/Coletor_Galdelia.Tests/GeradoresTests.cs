using System.Collections.ObjectModel;
using Coletor_Galdelia.Models.Editor;
using Coletor_Galdelia.Models.Editor.Zpl;
using Coletor_Galdelia.Services.Impressao.Generators;
using Xunit;

namespace Coletor_Galdelia.Tests
{
    public class GeradoresTests
    {
        // Etiqueta 50 × 30 mm, gap 2 mm: um texto de uma linha e um de duas (este mais acima)
        private static ProjetoEtiquetaDTO Projeto() => new ProjetoEtiquetaDTO
        {
            LarguraMilimetros = 50,
            AlturaMilimetros = 30,
            GapMilimetros = 2,
            Itens = new ObservableCollection<ZplElemento>
            {
                new ZplElemento { Tipo = "Texto", X = 16, Y = 24, Valor = "{DESCRICAO}", TamanhoFonte = 30, LarguraBox = 300 },
                new ZplElemento { Tipo = "Texto", X = 16, Y = 8, Valor = "Linha longa", TamanhoFonte = 30, LarguraBox = 200, MaxLinhas = 2, Alinhamento = "C" }
            }
        };

        [Theory]
        [InlineData("ZPL", "^XA", "^PW400", "^LL240", "^FO16,24", "^A0N,30,30^FB300,1,0,L,0^FD{DESCRICAO}^FS", "^FO16,8", "^FB200,2,0,C,0^FDLinha longa^FS", "^XZ")]
        [InlineData("TSPL", "SIZE 50 mm,30 mm", "GAP 2 mm,0 mm", "DIRECTION 1", "TEXT 16,24,\"0\",0,2,2,\"{DESCRICAO}\"", "BLOCK 16,8,200,60,\"0\",0,2,2,2,\"Linha longa\"", "PRINT 1")]
        [InlineData("PPLB", "SIZE 50 mm,30 mm", "GAP 2 mm,0 mm", "CLS", "TEXT 16,24,\"0\",0,2,2,\"{DESCRICAO}\"", "BLOCK 16,8,200,60,\"0\",0,2,2,2,\"Linha longa\"", "PRINT 1")]
        [InlineData("epl", "q400", "Q240,16", "A16,24,0,4,2,2,N,\"{DESCRICAO}\"", "A16,8,0,4,2,2,N,\"Linha longa\"", "P1")]
        [InlineData("PPLA", "q400", "Q240,16", "A16,24,0,4,2,2,N,\"{DESCRICAO}\"", "A16,8,0,4,2,2,N,\"Linha longa\"", "P1")]
        [InlineData("DPL", "A16,24,0,3,1,1,N,\"{DESCRICAO}\"", "A16,8,0,3,1,1,N,\"Linha longa\"", "P1")]
        [InlineData("ESC/POS", "Linha longa\n{DESCRICAO}\n------------------------")]
        [InlineData("DESCONHECIDA", "^PW400", "^LL240", "^FB300,1,0,L,0^FD{DESCRICAO}^FS")]
        public void GeraCabecalhoETextosDaLinguagem(string linguagem, params string[] esperados)
        {
            string codigo = GeradorFactory.ObterGerador(linguagem).GerarCodigo(Projeto()).Replace(Environment.NewLine, "\n");

            foreach (var trecho in esperados)
                Assert.Contains(trecho, codigo);
        }
    }
}
