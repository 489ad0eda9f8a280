namespace Coletor_Galdelia.Services.UI
{
    // Estilo das janelas de mensagem (MessageBoxWindow)
    public enum TipoMensagem
    {
        Informacao,
        Sucesso,
        Aviso,
        Erro
    }

    // Estilo das janelas de confirmação (ConfirmacaoWindow)
    public enum TipoConfirmacao
    {
        Pergunta,
        Aviso,
        Perigo
    }
}
