-- Stand-in for the company's MySQL server: creates, on a local MariaDB, what the program's
-- queries read (the master database and one store database, RPO "loja1") with a few rows.
-- Load as root: mariadb < stubs/mariadb/newsyste.sql

DROP DATABASE IF EXISTS newsyste_master;
DROP DATABASE IF EXISTS newsyste_loja1;
CREATE DATABASE newsyste_master CHARACTER SET utf8mb4;
CREATE DATABASE newsyste_loja1 CHARACTER SET utf8mb4;

USE newsyste_master;

CREATE TABLE clientes (
    id_cliente INT PRIMARY KEY,
    repositorio VARCHAR(50) NOT NULL,
    sta_instalacao CHAR(1) NOT NULL,
    ativo CHAR(1) NOT NULL
);

CREATE TABLE aux_funcionalidades (
    id INT AUTO_INCREMENT PRIMARY KEY,
    cliente INT NOT NULL,
    funcao VARCHAR(30) NOT NULL
);

CREATE TABLE usuarios (
    id INT PRIMARY KEY,
    cliente INT NOT NULL,
    nome VARCHAR(100) NOT NULL,
    cpf VARCHAR(14) NOT NULL,
    senha CHAR(32) NOT NULL,
    desconto_usu DECIMAL(5,2) NOT NULL DEFAULT 0
);

INSERT INTO clientes VALUES (1, 'loja1', '1', '1'), (2, 'loja2', '1', '2');
INSERT INTO aux_funcionalidades (cliente, funcao) VALUES (1, 'coletor'), (2, 'coletor');
-- Senhas em MD5 hex, como o programa envia: 'senha123' e 'outra456'
INSERT INTO usuarios VALUES
    (10, 1, 'Operador Um', '11122233344', MD5('senha123'), 5.00),
    (11, 1, 'Operador Dois', '55566677788', MD5('outra456'), 0.00);

USE newsyste_loja1;

CREATE TABLE produtos (
    id INT PRIMARY KEY,
    ean VARCHAR(14) NOT NULL,
    sku VARCHAR(30) NOT NULL,
    referencia_nota VARCHAR(30),
    descricao VARCHAR(120) NOT NULL,
    preco DECIMAL(10,2) NOT NULL
);

INSERT INTO produtos VALUES
    (1, '7891234567890', 'CAM-001', 'NF100', 'CAMISETA BASICA BRANCA', 39.90),
    (2, '7891234567891', 'CAL-002', 'NF100', 'CALCA JEANS AZUL', 129.90),
    (3, '7891234567892', 'MEI-003', 'NF101', 'MEIA ESPORTIVA', 12.50);

CREATE USER IF NOT EXISTS 'newsyste_master'@'%' IDENTIFIED BY '<DB_PASSWORD>';
CREATE USER IF NOT EXISTS 'newsyste_loja1'@'%' IDENTIFIED BY '<DB_PASSWORD>';
GRANT ALL PRIVILEGES ON newsyste_master.* TO 'newsyste_master'@'%';
GRANT ALL PRIVILEGES ON newsyste_loja1.* TO 'newsyste_loja1'@'%';
FLUSH PRIVILEGES;
