using Coletor_Galdelia.Services.Data;
using Coletor_Galdelia.ViewModels;
using Xunit;

namespace Coletor_Galdelia.Tests
{
    public class LoginViewModelTests
    {
        [Fact]
        public async Task ModoLembrarMostraRpoECpfSalvos()
        {
            var db = BancoLocal.Novo();
            await db.Configurar("RPO", "loja1");
            await db.Configurar("ModoLogin", "Lembrar");
            await db.Configurar("Offline_CPF", "11122233344");

            var login = new LoginViewModel(new RemoteDataRouterService(), db);

            await BancoLocal.Esperar(() => login.Rpo == "loja1" && login.UsuarioCpf == "11122233344");
        }
    }
}
