// Stand-in for the game's servers, not a rebuilt server: plain, in memory, on 127.0.0.1 only.
//
// 1. Game server (multiplayer), socket.io on port 3000: the code's localDevUrl
//    http://localhost:3000/socket.io/ (ServerController, VillageMultiCtrl, ServerEventListner).
// 2. HTTP API on port 8080, standing in for every host the code names:
//    api.game.example (POST /v1/users, PUT /v1/users/<id>: level records),
//    api.magitech.example (GET /v1/level/N: ranking) and
//    api.magitech.example:3333 (GET /v1/simulations/N: customer data).
//    Those .example hosts resolve nowhere, so a run points the program at this server with the
//    standard proxy setting, with no change to the code:
//        http_proxy=http://127.0.0.1:8080
//    A proxy gets requests with an absolute URI (`GET http://api.magitech.example/v1/level/1
//    HTTP/1.1`); this server routes on the URL's path whatever the host, and answers plain requests
//    (`GET /v1/level/1`) the same way. The socket.io client goes to port 3000 directly, not
//    through the proxy (stubs/BestHTTP/SocketIO.cs).
//
// Start: npm install && npm start (in this folder).
const http = require('node:http');
const { Server } = require('socket.io');

const HOST = '127.0.0.1';
const GAME_PORT = 3000;
const API_PORT = 8080;

// The client sends JSON text (JSONObject.ToString()) or objects: parse text, pass the rest on.
function parse(p) {
  if (typeof p !== 'string') return p;
  try { return JSON.parse(p); } catch { return p; }
}

const rate = () => (8 + Math.floor(Math.random() * 9)) / 10; // 0.8 to 1.6 in steps of 0.1

// ---- 1. Game server -------------------------------------------------------------------------
const MAGIC_TYPES = ['fire', 'classic', 'ice']; // VillageGameModel.OrganizeSegmentAttr
const RELAYS = { SaleSpellCasting: 'OnSaleSpellUpdate', InventoryUpdate: 'OnInventoryUpdate',
  RoundReady: 'OnRoundReady', EndTurn: 'OnEndTurn', Abort: 'OnAbort' };

const io = new Server(http.createServer().listen(GAME_PORT, HOST));
const waiting = []; // { socket, info } of clients that asked "findRoom"
const rooms = new Map(); // socket.id -> { a, b } (the two sockets of a match)

// For each segment name the client sent, `people` villagers with a magic type and a quality drawn
// as the game draws it offline: integer in [qualityRange[0], qualityRange[1]), max exclusive.
function drawVillagers(villagers) {
  const info = {};
  for (const [name, seg] of Object.entries(villagers || {})) {
    const [min, max] = seg.qualityRange || [1, 1];
    info[name] = [];
    for (let i = 0; i < (seg.people || 0); i++) {
      info[name].push({
        productPref: MAGIC_TYPES[Math.floor(Math.random() * MAGIC_TYPES.length)],
        quality: max > min ? min + Math.floor(Math.random() * (max - min)) : min,
      });
    }
  }
  return info;
}

const player = (info) => ({ _id: info.id, name: info.name, hero: info.hero });
const segmentsKey = (info) => Object.keys(info.villagers || {}).join('|');
const otherSide = (room, socket) => (room.a === socket ? room.b : room.a);

function closeRoom(socket) {
  const room = rooms.get(socket.id);
  if (!room) return;
  rooms.delete(room.a.id);
  rooms.delete(room.b.id);
}

function leaveQueue(socket) {
  const i = waiting.findIndex((w) => w.socket === socket);
  if (i >= 0) waiting.splice(i, 1);
}

io.on('connection', (socket) => {
  socket.emit('OnConnect', { id: socket.id, players: io.engine.clientsCount });

  socket.on('findRoom', (payload) => {
    const info = parse(payload) || {};
    closeRoom(socket);
    leaveQueue(socket);
    // Only players of the same village (same segment names) are paired.
    const i = waiting.findIndex((w) => segmentsKey(w.info) === segmentsKey(info));
    if (i < 0) { waiting.push({ socket, info }); return; }
    const other = waiting.splice(i, 1)[0];
    const room = { a: other.socket, b: socket };
    rooms.set(other.socket.id, room);
    rooms.set(socket.id, room);
    const data = { player1: player(other.info), player2: player(info),
      villagerInfo: drawVillagers(other.info.villagers) };
    other.socket.emit('prepareGame', data);
    socket.emit('prepareGame', data);
  });

  for (const [event, relayed] of Object.entries(RELAYS)) {
    socket.on(event, (...args) => {
      const room = rooms.get(socket.id);
      if (!room) return;
      const to = otherSide(room, socket);
      if (args.length) to.emit(relayed, parse(args[0]));
      else to.emit(relayed);
      if (event === 'Abort') closeRoom(socket); // the match is over: later events go nowhere
    });
  }

  socket.on('GameEnd', () => closeRoom(socket));

  // A player gone without "Abort" ends the other's match too.
  socket.on('disconnect', () => {
    leaveQueue(socket);
    const room = rooms.get(socket.id);
    if (!room) return;
    otherSide(room, socket).emit('OnAbort');
    closeRoom(socket);
  });
});

// ---- 2. HTTP API ----------------------------------------------------------------------------
// Level records as the game sends them (VillageDataHandler.sendVillageDataToServer):
// {"id": device id, "coins", "username", "level", "star"}; one per device and level.
const records = new Map();

// The keys of AttributeManager.filterDic; each simulation holds <key>:Function/Design/Durability,
// rated 0.8 to 1.6 as in the game's local customer table (GetHedonicPrice prices a product at
// 5 * quality * mean design).
const VARIATIONS = ['Human', 'Orc', 'Elf', 'Dwarf', 'Goblin', 'Low', 'Medium', 'High', 'Male', 'Female',
  'Young adult', 'Mature adult', 'Elderly'];

function simulation() {
  const s = {};
  for (const v of VARIATIONS) {
    s[v + ':Function'] = rate();
    s[v + ':Design'] = rate();
    s[v + ':Durability'] = rate();
  }
  return s;
}

function send(res, status, body) {
  res.writeHead(status, { 'Content-Type': 'application/json' });
  res.end(JSON.stringify(body));
}

function storeRecord(id, rec) {
  rec.id = id;
  records.set(id + '/' + rec.level, rec);
  return rec;
}

http.createServer((req, res) => {
  const url = new URL(req.url, 'http://stand-in');
  // Absolute URI (proxy-style request) or plain path: only the path counts.
  const path = url.pathname.replace(/\/+$/, '');
  let body = '';
  req.on('data', (c) => { body += c; });
  req.on('end', () => {
    let m;
    if (req.method === 'GET' && (m = path.match(/^\/v1\/level\/(\d+)$/))) {
      const levels = [...records.values()].filter((r) => Number(r.level) === Number(m[1]))
        .sort((x, y) => y.coins - x.coins).slice(0, 10)
        .map((r) => ({ username: r.username, coins: r.coins }));
      return send(res, 200, { levels });
    }
    if (req.method === 'GET' && (m = path.match(/^\/v1\/simulations\/(\d+)$/))) {
      return send(res, 200, { simulations: Array.from({ length: Number(m[1]) }, simulation) });
    }
    const post = req.method === 'POST' && path === '/v1/users';
    const put = req.method === 'PUT' && (m = path.match(/^\/v1\/users\/([^/]+)$/));
    if (post || put) {
      let rec;
      try { rec = JSON.parse(body); } catch { /* answered below */ }
      if (!rec || typeof rec !== 'object') return send(res, 400, { error: 'body is not a JSON object' });
      const id = put ? decodeURIComponent(m[1]) : String(rec.id ?? records.size + 1);
      return send(res, post ? 201 : 200, storeRecord(id, rec));
    }
    send(res, 404, { error: 'not found' });
  });
}).listen(API_PORT, HOST);

console.log(`game server (socket.io) on ${HOST}:${GAME_PORT}, HTTP API on ${HOST}:${API_PORT}`);
