// Stand-in for the company's central API, which cannot be had here. Serves only what the
// program's ApiService calls, from the local MariaDB of stubs/mariadb/newsyste.sql:
//   POST /app/softwares/coletor/v1/login    {rpo, cpf, senha} -> data.token, data.usuario
//   GET  /app/softwares/coletor/v1/produto  ?id= | ?ean= | ?sku= | ?q=&page=&per_page= | ?ids=1,2
//                                            (Bearer token) -> data
// Start: dotnet run --project stubs/ApiColetor --urls http://127.0.0.1:5080
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using MySqlConnector;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();

// Servidor MariaDB (o mesmo que o programa usa); senha igual à do MySqlDatabaseService
string servidor = app.Configuration["Servidor"] ?? "127.0.0.1";
string Conexao(string banco) => $"Server={servidor};Database={banco};Uid={banco};Pwd=<DB_PASSWORD>;";

// Tokens emitidos neste processo -> RPO da loja
var sessoes = new ConcurrentDictionary<string, string>();

app.MapPost("/app/softwares/coletor/v1/login", async (LoginRequisicao req) =>
{
    if (string.IsNullOrWhiteSpace(req.rpo) || string.IsNullOrWhiteSpace(req.cpf) || string.IsNullOrEmpty(req.senha))
        return Results.Json(new { erro = "Informe RPO, CPF e senha." }, statusCode: 400);

    await using var conn = new MySqlConnection(Conexao("newsyste_master"));
    await conn.OpenAsync();

    // Mesma verificação de licença do login legado
    using var cmdLicenca = new MySqlCommand(@"
        SELECT c.id_cliente
        FROM clientes c
        INNER JOIN aux_funcionalidades f ON f.cliente = c.id_cliente
        WHERE c.repositorio = @rpo
          AND c.sta_instalacao = '1'
          AND c.ativo != '2'
          AND f.funcao IN ('pdv', 'coletor') LIMIT 1", conn);
    cmdLicenca.Parameters.AddWithValue("@rpo", req.rpo);
    var idCliente = await cmdLicenca.ExecuteScalarAsync();
    if (idCliente == null)
        return Results.Json(new { erro = "RPO não cadastrado, inativo ou sem licença liberada." }, statusCode: 403);

    using var cmdUsuario = new MySqlCommand(@"
        SELECT id, nome, cpf, desconto_usu
        FROM usuarios
        WHERE cpf = @cpf AND senha = @senha AND cliente = @idCliente LIMIT 1", conn);
    cmdUsuario.Parameters.AddWithValue("@cpf", req.cpf);
    cmdUsuario.Parameters.AddWithValue("@senha", Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(req.senha))).ToLowerInvariant());
    cmdUsuario.Parameters.AddWithValue("@idCliente", idCliente);
    await using var reader = await cmdUsuario.ExecuteReaderAsync();
    if (!await reader.ReadAsync())
        return Results.Json(new { erro = "CPF ou Senha incorretos." }, statusCode: 401);

    string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
    sessoes[token] = req.rpo;

    return Results.Json(new
    {
        data = new
        {
            token,
            usuario = new
            {
                id = reader.GetInt32(0),
                nome = reader.GetString(1),
                login = reader.GetString(2),
                desconto_usu = reader.GetDecimal(3)
            }
        }
    });
});

app.MapGet("/app/softwares/coletor/v1/produto", async (HttpRequest request) =>
{
    string autorizacao = request.Headers.Authorization.ToString();
    string token = autorizacao.StartsWith("Bearer ") ? autorizacao["Bearer ".Length..] : "";
    if (!sessoes.TryGetValue(token, out var rpo))
        return Results.Json(new { erro = "Sessão inválida ou expirada." }, statusCode: 401);

    // Só as chaves que o ApiService usa; o nome da coluna vem desta lista, nunca da requisição
    string? coluna = new[] { "id", "ean", "sku", "q", "ids" }.FirstOrDefault(c => request.Query.ContainsKey(c));
    if (coluna == null)
        return Results.Json(new { erro = "Informe id, ean, sku, q ou ids." }, statusCode: 400);

    await using var conn = new MySqlConnection(Conexao($"newsyste_{rpo}"));
    await conn.OpenAsync();
    using var cmd = new MySqlCommand("", conn);
    if (coluna == "q")
    {
        // Termo dentro da descrição, do ean ou do sku; uma página de per_page linhas, por id
        int pagina = int.TryParse(request.Query["page"], out var p) && p > 0 ? p : 1;
        int porPagina = int.TryParse(request.Query["per_page"], out var n) && n > 0 ? n : 20;
        cmd.CommandText = "SELECT * FROM produtos WHERE descricao LIKE @termo OR ean LIKE @termo OR sku LIKE @termo ORDER BY id LIMIT @limite OFFSET @inicio";
        cmd.Parameters.AddWithValue("@termo", $"%{request.Query["q"]}%");
        cmd.Parameters.AddWithValue("@limite", porPagina);
        cmd.Parameters.AddWithValue("@inicio", (pagina - 1) * porPagina);
    }
    else if (coluna == "ids")
    {
        // Um parâmetro por id da lista separada por vírgulas
        var ids = request.Query["ids"].ToString().Split(',').Select(i => int.TryParse(i, out var id) ? id : 0).ToList();
        cmd.CommandText = $"SELECT * FROM produtos WHERE id IN ({string.Join(",", ids.Select((_, i) => "@id" + i))}) ORDER BY id";
        for (int i = 0; i < ids.Count; i++) cmd.Parameters.AddWithValue("@id" + i, ids[i]);
    }
    else
    {
        cmd.CommandText = $"SELECT * FROM produtos WHERE {coluna} = @valor";
        cmd.Parameters.AddWithValue("@valor", request.Query[coluna].ToString());
    }

    var linhas = new List<Dictionary<string, object?>>();
    await using var reader = await cmd.ExecuteReaderAsync();
    while (await reader.ReadAsync())
    {
        var linha = new Dictionary<string, object?>();
        for (int i = 0; i < reader.FieldCount; i++)
            linha[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
        linhas.Add(linha);
    }

    if (linhas.Count == 0)
        return Results.Json(new { erro = "Produto não encontrado." }, statusCode: 404);
    return Results.Json(new { data = linhas });
});

app.Run();

record LoginRequisicao(string? rpo, string? cpf, string? senha);
