/*
 * Pairs an integer id with two strings that start out empty instead of null.
 */
namespace Coletor_Galdelia.Models.Editor
{
    public class LayoutDTO
    {
        public int Id { get; set; }
        public string Acao { get; set; } = string.Empty;
        public string Caminho { get; set; } = string.Empty;
    }
}
