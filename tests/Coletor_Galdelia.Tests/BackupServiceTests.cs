using Coletor_Galdelia.Helpers.Data;
using Coletor_Galdelia.Services.Data;
using Xunit;

namespace Coletor_Galdelia.Tests
{
    public class BackupServiceTests
    {
        [Fact]
        public void BackupCopiaOBancoEMantemOsSeteMaisNovos()
        {
            BancoLocal.Novo();
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Backups");
            if (Directory.Exists(pasta)) Directory.Delete(pasta, true);
            Directory.CreateDirectory(pasta);
            for (int i = 1; i <= 8; i++)
            {
                string antigo = Path.Combine(pasta, $"coletor_backup_2020-01-0{i}_00-00-00.db");
                File.WriteAllText(antigo, "antigo");
                File.SetLastWriteTime(antigo, new DateTime(2020, 1, i));
            }

            new BackupService().ExecuteBackup();

            var restantes = Directory.GetFiles(pasta, "coletor_backup_*.db").Select(Path.GetFileName).ToList();
            Assert.Equal(7, restantes.Count);
            Assert.DoesNotContain("coletor_backup_2020-01-01_00-00-00.db", restantes);
            Assert.DoesNotContain("coletor_backup_2020-01-02_00-00-00.db", restantes);
            string novo = Assert.Single(restantes, n => !n!.StartsWith("coletor_backup_2020"))!;
            Assert.Equal(File.ReadAllBytes(DatabaseConfig.DatabasePath), File.ReadAllBytes(Path.Combine(pasta, novo)));
        }
    }
}
