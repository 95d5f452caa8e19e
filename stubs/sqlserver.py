#!/usr/bin/env python3
"""Stand-in for SQL Server, for running and testing the site here; it is not SQL Server.

It speaks enough TDS 7.4 for Mono's System.Data.SqlClient (PRELOGIN without encryption, LOGIN7, SQL
batches, sp_executesql RPC calls, transaction requests, attention) and runs the statements on SQLite,
after rewriting the T-SQL that the site sends. The database is built anew at each start from
calleria.sql beside this file: its tables, seed rows and procedures ("create procedure name @a, @b as
<SQLite statements> go"). One SQLite connection per client connection.

    python3 stubs/sqlserver.py PORT DATABASE_FILE
"""
import datetime, decimal, os, re, socket, sqlite3, struct, sys, threading

HERE = os.path.dirname(os.path.abspath(__file__))
DBNAME = 'calleria'
PROCS = {}  # name -> (parameter names, body)
COLL = b'\x09\x04\xd0\x00\x34'


class Bit(int):
    pass


sqlite3.register_converter('bit', lambda b: Bit(b.strip().lower() in (b'1', b'true')))
sqlite3.register_converter('decimal', lambda b: decimal.Decimal(b.decode()))
sqlite3.register_converter('datetime', lambda b: datetime.datetime.fromisoformat(b.decode()))


def build(path):
    """Creates the database file from calleria.sql and reads its procedures."""
    if os.path.exists(path):
        os.remove(path)
    con = sqlite3.connect(path)
    con.execute('pragma journal_mode=wal')
    text = open(os.path.join(HERE, 'calleria.sql'), encoding='utf-8').read()
    for chunk in re.split(r'^\s*go\s*$', text, flags=re.M | re.I):
        m = re.match(r'\s*create\s+procedure\s+(\w+)\s*(.*?)\s+as\s+(.*)', chunk, re.S | re.I)
        if m:
            PROCS[m.group(1).lower()] = ([p.strip()[1:] for p in m.group(2).split(',') if p.strip()], m.group(3))
        elif chunk.strip():
            con.executescript(chunk)
    con.commit()
    con.close()


# ---- T-SQL to SQLite ----

def split_statements(sql):
    """Splits on ; outside quotes."""
    out, cur, quote = [], '', False
    for ch in sql:
        if ch == "'":
            quote = not quote
        if ch == ';' and not quote:
            out.append(cur)
            cur = ''
        else:
            cur += ch
    out.append(cur)
    return [s for s in out if s.strip()]


TOKEN = re.compile(r"\s*(N?'(?:[^']|'')*'|-?\d+(?:\.\d+)?|@\w+|null)\s*(?:,|$)", re.I)


def proc_args(text, params):
    args = []
    pos = 0
    while pos < len(text.rstrip()):
        m = TOKEN.match(text, pos)
        if not m:
            raise SqlError(102, "Incorrect syntax near '%s'." % text[pos:pos + 20])
        tok = m.group(1)
        if tok.startswith("'") or tok[:2].upper() == "N'":
            args.append(tok[tok.index("'") + 1:-1].replace("''", "'"))
        elif tok.startswith('@'):
            args.append(params.get(tok[1:].lower()))
        elif tok.lower() == 'null':
            args.append(None)
        else:
            args.append(float(tok) if '.' in tok else int(tok))
        pos = m.end()
    return args


def rewrite(sql):
    sql = re.sub(r'\bwith\s*\(\s*nolock\s*\)', '', sql, flags=re.I)
    sql = re.sub(r"\bN'", "'", sql)
    sql = re.sub(r'\[([^\]]+)\]', r'"\1"', sql)
    sql = re.sub(r"databasepropertyex\s*\([^)]*\)", "'ONLINE'", sql, flags=re.I)
    sql = re.sub(r'\bsys\.databases\b', "(select '%s' as name)" % DBNAME, sql, flags=re.I)
    sql = re.sub(r'\b\w+\.sys\.tables\b', "(select name from sqlite_master where type='table')", sql, flags=re.I)
    m = re.match(r'(\s*select\s+)top\s+(\d+)\s+(.*)', sql, re.S | re.I)
    if m:
        sql = m.group(1) + m.group(3) + ' limit ' + m.group(2)
    return sql


class SqlError(Exception):
    def __init__(self, number, message):
        Exception.__init__(self, message)
        self.number = number


class Session:
    def __init__(self, path):
        self.con = sqlite3.connect(path, timeout=30, isolation_level=None, detect_types=sqlite3.PARSE_DECLTYPES,
                                   check_same_thread=False)

    def run(self, sql, params):
        """Runs a batch; returns a list of (columns, rows) for result sets and ints for row counts."""
        out = []
        if re.match(r'\s*(alter|backup|restore)\s+database\b', sql, re.I):
            for line in sql.splitlines():
                self.admin(line.strip())
            return [0]
        for stmt in split_statements(sql):
            m = re.match(r'\s*(?:exec(?:ute)?\s+)?(\w+)\b(.*)', stmt, re.S | re.I)
            if m and m.group(1).lower() in PROCS:
                names, body = PROCS[m.group(1).lower()]
                args = proc_args(m.group(2), params)
                values = dict(zip(names, args + [None] * (len(names) - len(args))))
                for inner in split_statements(body):
                    out.append(self.execute(inner, values))
            elif m and m.group(1).lower() in ('exec', 'execute') and not m.group(2).strip():
                raise SqlError(102, "Incorrect syntax near '%s'." % m.group(1))
            elif m and m.group(1).lower() in ('exec', 'execute'):
                raise SqlError(2812, "Could not find stored procedure '%s'." % stmt.split()[1])
            else:
                out.append(self.execute(rewrite(stmt), params))
        return out

    def execute(self, stmt, params):
        try:
            cur = self.con.execute(stmt, params)
        except sqlite3.Error as e:
            raise SqlError(50000, str(e))
        if cur.description is None:
            return max(cur.rowcount, 0)
        return [d[0] for d in cur.description], cur.fetchall()

    def admin(self, line):
        m = re.match(r"(backup|restore)\s+database\s+\S+\s+(?:to|from)\s+disk\s*=\s*N?'((?:[^']|'')*)'", line, re.I)
        if not m:
            return  # ALTER DATABASE ... SET SINGLE_USER / MULTI_USER
        target = m.group(2).replace("''", "'").replace('\\', '/')
        if m.group(1).lower() == 'backup':
            os.makedirs(os.path.dirname(target), exist_ok=True)
            dest = sqlite3.connect(target)
            self.con.backup(dest)
            dest.close()
        else:
            if not os.path.exists(target):
                raise SqlError(3201, "Cannot open backup device '%s'." % target)
            src = sqlite3.connect(target)
            src.backup(self.con)
            src.close()


# ---- TDS ----

def bvarchar(s):
    return bytes([len(s)]) + s.encode('utf-16le')


def usvarchar(s):
    return struct.pack('<H', len(s)) + s.encode('utf-16le')


def envchange(t, new, old):
    body = bytes([t]) + new + old
    return b'\xe3' + struct.pack('<H', len(body)) + body


def done(status=0, count=0, tok=0xfd):
    return bytes([tok]) + struct.pack('<HHQ', status, 0, count)


def column_kind(values):
    kinds = {type(v) for v in values if v is not None}
    if not kinds:
        return 'str'
    if kinds == {Bit}:
        return 'bit'
    if kinds <= {int, Bit}:
        return 'int' if all(-2 ** 31 <= v < 2 ** 31 for v in values if v is not None) else 'bigint'
    if kinds <= {int, Bit, float}:
        return 'float'
    if kinds <= {int, Bit, decimal.Decimal}:
        return 'decimal'
    if kinds == {datetime.datetime}:
        return 'datetime'
    return 'str'


def result_set(cols, rows):
    kinds = [column_kind([r[i] for r in rows]) for i in range(len(cols))]
    longs = [k == 'str' and any(v is not None and len(str(v)) > 4000 for v in (r[i] for r in rows)) for i, k in enumerate(kinds)]
    scales = [max([-decimal.Decimal(v).as_tuple().exponent for v in (r[i] for r in rows) if v is not None] + [0])
              if k == 'decimal' else 0 for i, k in enumerate(kinds)]
    out = b'\x81' + struct.pack('<H', len(cols))
    for name, kind, long_, scale in zip(cols, kinds, longs, scales):
        out += struct.pack('<IH', 0, 9)
        out += {'bit': b'\x68\x01', 'int': b'\x26\x04', 'bigint': b'\x26\x08', 'float': b'\x6d\x08', 'datetime': b'\x6f\x08',
                'decimal': b'\x6a\x11\x26' + bytes([scale]),
                'str': b'\xe7' + struct.pack('<H', 0xffff if long_ else 8000) + COLL}[kind]
        out += bvarchar(name or '')
    for r in rows:
        out += b'\xd1'
        for v, kind, long_, scale in zip(r, kinds, longs, scales):
            out += value(v, kind, long_, scale)
    return out


def value(v, kind, long_, scale):
    if kind == 'str':
        if v is None:
            return b'\xff' * 8 if long_ else b'\xff\xff'
        b = str(v).encode('utf-16le')
        if long_:
            return struct.pack('<QI', len(b), len(b)) + b + b'\x00\x00\x00\x00'
        return struct.pack('<H', len(b)) + b
    if v is None:
        return b'\x00'
    if kind == 'bit':
        return b'\x01' + bytes([1 if v else 0])
    if kind == 'int':
        return b'\x04' + struct.pack('<i', v)
    if kind == 'bigint':
        return b'\x08' + struct.pack('<q', v)
    if kind == 'float':
        return b'\x08' + struct.pack('<d', v)
    if kind == 'datetime':
        delta = v - datetime.datetime(1900, 1, 1)
        ticks = round((delta.seconds + delta.microseconds / 1e6) * 300)
        return b'\x08' + struct.pack('<iI', delta.days, ticks)
    n = int(decimal.Decimal(v).scaleb(scale).to_integral_value())
    return b'\x11' + bytes([0 if n < 0 else 1]) + abs(n).to_bytes(16, 'little')


def error(e):
    body = struct.pack('<iBB', e.number, 1, 16) + usvarchar(str(e)) + bvarchar('calleria-standin') + bvarchar('') + struct.pack('<i', 1)
    return b'\xaa' + struct.pack('<H', len(body)) + body + done(0x02)


def answer(results):
    out = b''
    for i, r in enumerate(results):
        more = 0x01 if i < len(results) - 1 else 0
        if isinstance(r, int):
            out += done(0x10 | more, r)
        else:
            out += result_set(*r) + done(0x10 | more, len(r[1]))
    return out or done()


def read_type(data, pos):
    """Reads a parameter's TYPE_INFO and value; returns (value, new position)."""
    t = data[pos]
    pos += 1
    if t in (0x26, 0x68, 0x6d, 0x6f, 0x2a):  # INTN, BITN, FLTN, DATETIMN, DATETIME2N
        pos += 1  # max length, or the scale of DATETIME2N
        n = data[pos]
        raw = data[pos + 1:pos + 1 + n]
        pos += 1 + n
        if n == 0:
            return None, pos
        if t == 0x26:
            return int.from_bytes(raw, 'little', signed=True), pos
        if t == 0x68:
            return raw[0], pos
        if t == 0x6d:
            return struct.unpack('<d' if n == 8 else '<f', raw)[0], pos
        if t == 0x6f:
            days, ticks = struct.unpack('<iI', raw)
            return (datetime.datetime(1900, 1, 1) + datetime.timedelta(days=days, seconds=ticks / 300)).isoformat(' '), pos
        return raw, pos
    if t in (0x6a, 0x6c):  # DECIMALN, NUMERICN
        scale = data[pos + 2]
        pos += 3
        n = data[pos]
        raw = data[pos + 1:pos + 1 + n]
        pos += 1 + n
        if n == 0:
            return None, pos
        v = int.from_bytes(raw[1:], 'little') / (10 ** scale)
        return (v if raw[0] else -v), pos
    if t in (0xe7, 0xa7, 0xef, 0xaf, 0xa5, 0xad):  # (N)VARCHAR, (N)CHAR, VARBINARY, BINARY
        maxlen = struct.unpack('<H', data[pos:pos + 2])[0]
        pos += 2
        if t not in (0xa5, 0xad):
            pos += 5
        text = t in (0xe7, 0xef)
        if maxlen == 0xffff:  # PLP
            total = struct.unpack('<Q', data[pos:pos + 8])[0]
            pos += 8
            if total == 0xffffffffffffffff:
                return None, pos
            raw = b''
            while True:
                n = struct.unpack('<I', data[pos:pos + 4])[0]
                pos += 4
                if n == 0:
                    break
                raw += data[pos:pos + n]
                pos += n
        else:
            n = struct.unpack('<H', data[pos:pos + 2])[0]
            pos += 2
            if n == 0xffff:
                return None, pos
            raw = data[pos:pos + n]
            pos += n
        return (raw.decode('utf-16le') if text else raw.decode('latin-1') if t in (0xa7, 0xaf) else raw), pos
    raise SqlError(50000, 'Parameter type 0x%02x is not supported by the stand-in.' % t)


def rpc(data):
    pos = struct.unpack('<I', data[:4])[0]
    namelen = struct.unpack('<H', data[pos:pos + 2])[0]
    if namelen == 0xffff:
        procid = struct.unpack('<H', data[pos + 2:pos + 4])[0]
        pos += 4
        if procid != 10:
            raise SqlError(50000, 'Only sp_executesql is supported by the stand-in.')
    else:
        name = data[pos + 2:pos + 2 + namelen * 2].decode('utf-16le')
        pos += 2 + namelen * 2
        if name.lower() != 'sp_executesql':
            raise SqlError(50000, 'Only sp_executesql is supported by the stand-in.')
    pos += 2  # option flags
    values = []
    while pos < len(data):
        n = data[pos]
        name = data[pos + 1:pos + 1 + n * 2].decode('utf-16le')
        pos += 1 + n * 2 + 1  # name, status flags
        v, pos = read_type(data, pos)
        values.append((name, v))
    sql = values[0][1]
    return sql, {name[1:].lower(): v for name, v in values[2:]}


def send(s, payload):
    size = 4088
    chunks = [payload[i:i + size] for i in range(0, len(payload), size)] or [b'']
    for i, c in enumerate(chunks):
        s.sendall(struct.pack('>BBHHBB', 4, 1 if i == len(chunks) - 1 else 0, len(c) + 8, 0, 1, 0) + c)


def read_msg(s):
    data = b''
    while True:
        h = b''
        while len(h) < 8:
            c = s.recv(8 - len(h))
            if not c:
                return None, None
            h += c
        t, st, ln = struct.unpack('>BBH', h[:4])
        body = b''
        while len(body) < ln - 8:
            c = s.recv(ln - 8 - len(body))
            if not c:
                return None, None
            body += c
        data += body
        if st & 1:
            return t, data


def handle(s, path):
    session = Session(path)
    tx = 0
    try:
        while True:
            typ, data = read_msg(s)
            if typ is None:
                return
            if typ == 0x12:  # PRELOGIN
                opts = [(0, b'\x0f\x00\x10\x00\x00\x00'), (1, b'\x02'), (2, b'\x00'), (3, b''), (4, b'\x00')]
                off = 5 * len(opts) + 1
                hdr = body = b''
                for t, v in opts:
                    hdr += struct.pack('>BHH', t, off + len(body), len(v))
                    body += v
                send(s, hdr + b'\xff' + body)
            elif typ == 0x10:  # LOGIN7
                ack = b'\x01' + struct.pack('>I', 0x74000004) + bvarchar('Microsoft SQL Server') + bytes([15, 0, 0x10, 0])
                send(s, envchange(1, bvarchar(DBNAME), bvarchar('master'))
                     + b'\xe3' + struct.pack('<H', 8) + b'\x07\x05' + COLL + b'\x00'
                     + b'\xad' + struct.pack('<H', len(ack)) + ack
                     + envchange(4, bvarchar('4096'), bvarchar('4096')) + done())
            elif typ in (0x01, 0x03):  # SQL batch, RPC
                try:
                    if typ == 0x01:
                        sql, params = data[struct.unpack('<I', data[:4])[0]:].decode('utf-16le'), {}
                    else:
                        sql, params = rpc(data)
                    send(s, answer(session.run(sql, params)))
                except SqlError as e:
                    send(s, error(e))
            elif typ == 0x0e:  # transaction manager request
                request = struct.unpack('<H', data[struct.unpack('<I', data[:4])[0]:][:2])[0]
                try:
                    if request == 5:
                        session.con.execute('begin')
                        tx += 1
                        send(s, envchange(8, b'\x08' + struct.pack('<Q', tx), b'\x00') + done())
                    elif request in (7, 8):
                        if session.con.in_transaction:
                            session.con.execute('commit' if request == 7 else 'rollback')
                        send(s, envchange(9 if request == 7 else 10, b'\x00', b'\x08' + struct.pack('<Q', tx)) + done())
                    else:
                        send(s, done())
                except sqlite3.Error as e:
                    send(s, error(SqlError(50000, str(e))))
            elif typ == 0x06:  # attention
                send(s, done(0x20))
            else:
                send(s, done())
    except (ConnectionError, OSError):
        pass
    finally:
        session.con.close()
        s.close()


def main():
    port, path = int(sys.argv[1]), sys.argv[2]
    build(path)
    srv = socket.socket()
    srv.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    srv.bind(('127.0.0.1', port))
    srv.listen(50)
    print('SQL Server stand-in on 127.0.0.1,%d' % port, flush=True)
    while True:
        c, _ = srv.accept()
        threading.Thread(target=handle, args=(c, path), daemon=True).start()


if __name__ == '__main__':
    main()
