# Stand-in for SQL Server, which can't be had here: a small front on loopback that passes
# PostgreSQL's wire protocol through to PostgreSQL and turns the T-SQL call
# "execute X args" (in simple Query and Parse messages) into "select * from X(args)".
# Usage: sqlfront.py LISTEN_PORT POSTGRES_PORT
import asyncio, re, struct, sys

EXECUTE = re.compile(rb'^\s*execute\s+([\w.]+)\s*(.*?)\s*;?\s*$', re.I | re.S)


def rewrite(sql):
    return EXECUTE.sub(rb'select * from \1(\2)', sql)


async def copy(reader, writer):
    while data := await reader.read(65536):
        writer.write(data)
        await writer.drain()
    writer.close()


async def client_to_server(reader, writer):
    code = 80877103
    while code in (80877103, 80877104):  # SSL and GSS requests come before the startup message
        head = await reader.readexactly(8)
        code = struct.unpack('!I', head[4:])[0]
        writer.write(head + await reader.readexactly(struct.unpack('!I', head[:4])[0] - 8))
    while True:
        head = await reader.readexactly(5)
        body = await reader.readexactly(struct.unpack('!I', head[1:])[0] - 4)
        if head[:1] == b'Q':
            body = rewrite(body[:-1]) + b'\0'
        elif head[:1] == b'P':
            name, sql, rest = body.split(b'\0', 2)
            body = name + b'\0' + rewrite(sql) + b'\0' + rest
        writer.write(head[:1] + struct.pack('!I', len(body) + 4) + body)
        await writer.drain()


async def serve(client_reader, client_writer):
    server_reader, server_writer = await asyncio.open_connection('127.0.0.1', int(sys.argv[2]))
    try:
        await asyncio.gather(client_to_server(client_reader, server_writer), copy(server_reader, client_writer))
    except (asyncio.IncompleteReadError, ConnectionError):
        pass
    finally:
        server_writer.close()
        client_writer.close()


async def main():
    server = await asyncio.start_server(serve, '127.0.0.1', int(sys.argv[1]))
    await server.serve_forever()

asyncio.run(main())
