/*
 * Carries a product's nullable code and price alongside a non-nullable name.
 */
namespace Coletor_Galdelia.Models.DTOs
{
    public class ProdutoEtiquetaDto
    {
        public string? Codigo { get; set; }
        public string Nome { get; set; }
        public decimal? Preco { get; set; }
    }
}
