// Stand-in for the game server: the HTTP form endpoints and socket.io events the ticket counter client uses, all state in memory.
// Payout rule (the stand-in's, not the client's): a winning bet pays its points times the game's
// number of choices, times the draw's multiplier (1 unless the game shows one).
//
// Data: users.json (PlayerModel fields; is_blocked "1" => authenticateUser answers "block",
// user_status other than "active" (e.g. "request", awaiting the office) => "request") and
// games.json (gm_id, roomId, flag = checkGamePlayInfo key, play = its "yes"/"no", choices,
// multipliers = possible ex values, empty = always ""). Files are read once at start.
// Env: PORT (3001), DRAW_SECONDS (60), USERS_FILE, GAMES_FILE (default: the files beside this one).
// Stand-in only (tests, manual runs): POST /stand-in/set with flag=<checkGamePlayInfo key>&play=yes|no sets a game's flag.
// Test switch: POST /stand-in/offline?on=1 makes the connectivity page (any other GET) answer 503 until ?on=0; &delay=MS answers it that late.
// Test switch: POST /stand-in/block?userid=U&on=1 sets that user's is_blocked to "1" ("0" with ?on=0).
'use strict';
const http = require('http');
const fs = require('fs');
const path = require('path');
const { Server } = require('socket.io');

const PORT = Number(process.env.PORT) || 3001;
const DRAW_SECONDS = Number(process.env.DRAW_SECONDS) || 60;
const USERS_FILE = process.env.USERS_FILE || path.join(__dirname, 'users.json');
const GAMES_FILE = process.env.GAMES_FILE || path.join(__dirname, 'games.json');
const BARCODE_LEN = 17;
const MULTIPLIER_CHANCE = 0.25; // share of draws that get a multiplier, when the game has any
const SEEDED_RESULTS = 10;
const LOBBY_MESSAGE = 'Welcome! Draws run all day. Good luck.';
const PRINT_GAMES = ['2', '8']; // getRewinRes: extaData carries the multiplier for these games

const users = JSON.parse(fs.readFileSync(USERS_FILE, 'utf8'));
const games = JSON.parse(fs.readFileSync(GAMES_FILE, 'utf8'));
const devices = {};   // ur_id -> device id of the latest login
const tickets = [];   // {bar_code, ur_id, gm_id, slote_id, bets, total, state, win, p_date, p_time, draw_date, draw_time}
let grstId = 0;
let btrId = 0;
let offline = false, offlineDelay = 0; // the test switch above

// ---- helpers ----
const pad = (n) => String(n).padStart(2, '0');
const dmy = (ms) => { const d = new Date(ms); return `${pad(d.getDate())}-${pad(d.getMonth() + 1)}-${d.getFullYear()}`; };
const ymd = (ms) => { const d = new Date(ms); return `${d.getFullYear()}-${pad(d.getMonth() + 1)}-${pad(d.getDate())}`; };
const hms = (ms) => { const d = new Date(ms); return `${pad(d.getHours())}:${pad(d.getMinutes())}:${pad(d.getSeconds())}`; };
const pick = (list) => list[Math.floor(Math.random() * list.length)];
const resp = (code, message = '', extaData = '', extraInfo = '') => ({ code: String(code), message: String(message), extaData: String(extaData), extraInfo: String(extraInfo) });
const gameById = (id) => games.find((g) => g.gm_id === String(id));
const userByUrId = (id) => users.find((u) => u.ur_id === String(id));
const ymdOfDmy = (s) => { const m = /^(\d{1,2})-(\d{1,2})-(\d{4})$/.exec(String(s || '').trim()); return m ? `${m[3]}-${pad(m[2])}-${pad(m[1])}` : ''; };

// ---- draws ----
const t0 = Date.now();
const D = DRAW_SECONDS * 1000;

function drawResult(g, slot, end) {
  const ex = g.multipliers.length && Math.random() < MULTIPLIER_CHANCE ? pick(g.multipliers) : '';
  return { grst_id: String(++grstId), gm_id: g.gm_id, slote_id: String(slot), result_no: pick(g.choices), result_color: '', ex, date_g: hms(end) };
}

for (const g of games) {
  g.results = [];   // newest first
  g.bySlot = {};    // slote_id -> result
  for (let k = SEEDED_RESULTS; k >= 1; k--) { // seeded history: slots 1..10, ending before start
    const r = drawResult(g, SEEDED_RESULTS - k + 1, t0 - (k - 1) * D);
    g.results.unshift(r);
    g.bySlot[r.slote_id] = r;
  }
  g.draw = { slot: SEEDED_RESULTS + 1, start: t0, end: t0 + D };
}

const drawInfo = (g) => ({ draw_date: dmy(g.draw.end), draw_time: hms(g.draw.end), slote_id: String(g.draw.slot) });
const isOpen = (g, slot) => String(g.draw.slot) === String(slot) && Date.now() < g.draw.end;

function winOf(t, r, g) {
  const mult = Number(r.ex) || 1;
  return t.bets.filter((b) => b.pred_game === r.result_no).reduce((s, b) => s + b.point * g.choices.length * mult, 0);
}

function endDraw(g) {
  const { slot, end } = g.draw;
  const r = drawResult(g, slot, end);
  g.results.unshift(r);
  g.results.length = Math.min(g.results.length, 200);
  g.bySlot[r.slote_id] = r;
  for (const t of tickets) {
    if (t.gm_id === g.gm_id && t.slote_id === r.slote_id && t.state !== 'cancelled') t.win = winOf(t, r, g);
  }
  const info = drawInfo(g);
  io.emit('GameEnd', { roomId: g.roomId, data: '', ...info, sec: '0' });
  io.emit('GameResult', { roomId: g.roomId, slote_id: r.slote_id, gm_id: g.gm_id, result_no: r.result_no, result_color: '', ex: r.ex, data: '' });
  g.draw = { slot: slot + 1, start: end, end: end + D };
  io.emit('GameStart', { roomId: g.roomId, data: '', ...drawInfo(g), sec: String(DRAW_SECONDS) });
  console.log(`draw gm_id=${g.gm_id} slot=${r.slote_id} result=${r.result_no} ex=${r.ex || '-'}`);
}

function advance() {
  for (const g of games) while (Date.now() >= g.draw.end) endDraw(g);
}

let lastSecond = -1;
function tick() {
  advance();
  const s = Math.floor((Date.now() - t0) / 1000);
  if (s === lastSecond) return;
  lastSecond = s;
  for (const g of games) {
    const sec = Math.max(0, Math.round((g.draw.end - Date.now()) / 1000));
    io.emit('Timer', { roomId: g.roomId, data: '', sec: String(sec), ...drawInfo(g) });
  }
}

// ---- tickets ----
function newBarcode() {
  let b;
  do {
    b = String(1 + Math.floor(Math.random() * 9));
    while (b.length < BARCODE_LEN) b += Math.floor(Math.random() * 10);
  } while (tickets.some((t) => t.bar_code === b));
  return b;
}

function betInfo(t) {
  const u = userByUrId(t.ur_id) || {};
  return t.bets.map((b) => ({
    btr_id: String(b.btr_id), ur_id: t.ur_id, bar_code: t.bar_code, agent_id: u.agent_id || '', stockage_id: u.stockage_id || '',
    distributer_id: u.distributer_id || '', admin_id: u.admin_id || '', crdr: 'dr', particuler: 'play', gp_id: '',
    gm_id: t.gm_id, slote_id: t.slote_id, draw_time: t.draw_time, pred_game: b.pred_game, point: String(b.point),
    balance: String(t.balance), agent_comm: '0', stockage_comm: '0', distributer_comm: '0', admin_comm: '0', super_admin_comm: '0',
    // p_date yyyy-MM-dd and p_time HH:mm:ss: both read by DateTime.Parse in any culture.
    p_date: t.p_date, p_time: t.p_time, p_date_time: `${t.draw_date} ${t.draw_time}`, // printed as "DRAW TIME"
    is_deleted: t.state === 'cancelled' ? '1' : '0', claim_status: t.state === 'claimed' ? '1' : '0',
  }));
}

const listRow = (t) => ({ bar_code: t.bar_code, draw_date: t.draw_date, draw_time: t.draw_time, point: String(t.total), printData: JSON.stringify(betInfo(t)) });
const settled = (t) => t.win !== null;

// ---- endpoints: each takes the form (last value of each key) and returns a body ----
const api = {
  authenticateUser(f) {
    const u = users.find((x) => x.userid === f.userid);
    if (!u) return resp('not_found');
    if (u.password !== f.password) return resp('not_match');
    if (u.is_blocked === '1') return resp('block');
    if (u.user_status !== 'active') return resp('request');
    devices[u.ur_id] = f.device_id || '';
    io.emit('NewLogin', { roomId: 'STARWIN', message: JSON.stringify({ code: u.userid, message: devices[u.ur_id] }) });
    return resp('success');
  },
  getUserByUserid: (f) => users.find((x) => x.userid === f.userid) || {},
  getLobbyMessage: () => LOBBY_MESSAGE,
  checkGamePlayInfo: () => Object.fromEntries(games.map((g) => [g.flag, g.play])),
  checkUserInfo: (f) => resp(devices[f.ur_id] || ''),
  changePassword(f) {
    const u = userByUrId(f.ur_id);
    if (!u || !f.password) return resp('failed');
    u.password = f.password;
    return resp('success');
  },
  getAccountInfo(f) {
    const from = ymdOfDmy(f.date_from), to = ymdOfDmy(f.date_to);
    let play = 0, win = 0;
    for (const t of tickets) {
      if (t.ur_id !== f.ur_id || (f.gm_id && t.gm_id !== f.gm_id) || t.state === 'cancelled') continue;
      if ((from && t.p_date < from) || (to && t.p_date > to)) continue;
      play += t.total;
      win += t.win || 0;
    }
    return { total_play: String(play), total_win: String(win), commission: '0', net: String(play - win) };
  },
  getDrawTime(f) {
    const g = gameById(f.gm_id);
    if (!g) return { draw_time: 'not_start', start_time: '', remain_sec: '0', slote_id: '' };
    // Rounded up, so the client's countdown never ends before the draw does.
    return { draw_time: hms(g.draw.end), start_time: hms(g.draw.start), remain_sec: String(Math.ceil((g.draw.end - Date.now()) / 1000)), slote_id: String(g.draw.slot) };
  },
  getGameTimes: () => resp(DRAW_SECONDS),
  getResults(f) {
    const g = gameById(f.gm_id);
    return g ? g.results.slice(0, Number(f.record) || SEEDED_RESULTS) : [];
  },
  playGameNows(f) {
    let bets;
    try { bets = JSON.parse(f.playData || '[]'); } catch (e) { return resp('failed'); }
    if (!Array.isArray(bets) || !bets.length) return resp('failed');
    const g = gameById(bets[0].gm_id), u = userByUrId(bets[0].ur_id), slot = String(bets[0].slote_id);
    if (!g || !u || !isOpen(g, slot)) return resp('failed');
    const list = bets.map((b) => ({ pred_game: String(b.pred_game), point: parseInt(b.point, 10) || 0 }));
    const total = list.reduce((s, b) => s + b.point, 0);
    const balance = parseInt(u.point, 10) || 0;
    if (total <= 0 || list.some((b) => b.point < 0) || total > balance) return resp('failed');
    u.point = String(balance - total);
    const now = Date.now();
    const t = {
      bar_code: newBarcode(), ur_id: u.ur_id, gm_id: g.gm_id, slote_id: slot, bets: list.map((b) => ({ ...b, btr_id: ++btrId })),
      total, balance: u.point, state: 'open', win: null, p_date: ymd(now), p_time: hms(now), draw_date: dmy(g.draw.end), draw_time: hms(g.draw.end),
    };
    tickets.push(t);
    return resp('success', t.bar_code, t.slote_id, t.p_date);
  },
  getDrawRePrint(f) {
    const t = tickets.find((x) => x.bar_code === f.bar_code);
    return t ? betInfo(t) : [];
  },
  getBarcodeLen: () => resp(BARCODE_LEN),
  checkWin(f) {
    const win = tickets.filter((t) => t.ur_id === f.ur_id && t.gm_id === f.gm_id && t.slote_id === f.slote_id && t.state !== 'cancelled')
      .reduce((s, t) => s + (t.win || 0), 0);
    return resp(win);
  },
  getRewinRes(f) {
    const g = gameById(f.gm_id);
    if (!g) return resp('waiting');
    const r = g.bySlot[f.slote_id];
    // The client re-asks at once on "waiting"; a short pause (up to 300 ms) keeps that loop slow.
    if (!r && isOpen(g, f.slote_id)) {
      const wait = Math.min(300, g.draw.end - Date.now() + 20);
      return new Promise((ok) => setTimeout(() => { advance(); ok(g.bySlot[f.slote_id] ? api.getRewinRes(f) : resp('waiting')); }, wait));
    }
    const res = r || g.results[0]; // unknown slot (e.g. from before a restart): the latest result, no win
    const win = r ? api.checkWin(f).code : '0';
    return PRINT_GAMES.includes(g.gm_id) ? resp(res.result_no, '', res.ex) : resp(res.result_no, res.ex, win);
  },
  drawClaim(f) {
    const t = tickets.find((x) => x.bar_code === f.bar_code && (!f.ur_id || x.ur_id === f.ur_id));
    if (!t) return resp('invalid');
    if (t.state === 'cancelled') return resp('cancel');
    if (!settled(t)) return resp('waiting');
    if (t.state === 'claimed') return resp('exist');
    if (!t.win) return resp('loss');
    t.state = 'claimed';
    const u = userByUrId(t.ur_id);
    u.point = String((parseInt(u.point, 10) || 0) + t.win);
    return resp('success', t.win);
  },
  drawClaimAll(f) {
    let paid = 0;
    for (const t of tickets) {
      if (t.ur_id !== f.ur_id || t.gm_id !== f.gm_id || t.state !== 'open' || !t.win) continue;
      t.state = 'claimed';
      paid += t.win;
    }
    const u = userByUrId(f.ur_id);
    if (u) u.point = String((parseInt(u.point, 10) || 0) + paid);
    return resp('success', paid);
  },
  getReprintAndCancelInfo(f) {
    const g = gameById(f.gm_id);
    const mine = tickets.filter((t) => t.ur_id === f.ur_id && t.gm_id === f.gm_id && t.state !== 'cancelled');
    if (f.option === 'cancel') {
      return g && isOpen(g, f.slote_id) ? mine.filter((t) => t.slote_id === f.slote_id).reverse().map(listRow) : [];
    }
    return mine.slice().reverse().map(listRow);
  },
  drawCancel(f) {
    const t = tickets.find((x) => x.bar_code === f.bar_code && x.ur_id === f.ur_id && (!f.gm_id || x.gm_id === f.gm_id));
    if (!t || t.state !== 'open' || !isOpen(gameById(t.gm_id), t.slote_id)) return resp('failed');
    t.state = 'cancelled';
    const u = userByUrId(t.ur_id);
    u.point = String((parseInt(u.point, 10) || 0) + t.total);
    return resp('success');
  },
};

// Stand-in only: POST /stand-in/set (see the top of this file).
function standInSet(f) {
  const g = games.find((x) => x.flag === f.flag);
  if (!g || !f.play) return resp('failed');
  g.play = f.play;
  return resp('success');
}

// ---- HTTP + socket.io on one port ----
const server = http.createServer();
const io = new Server(server, { cors: { origin: '*' } });

// Proxy-style requests carry an absolute URL; reduce it to path+query before anyone reads it
// (this listener runs before socket.io's own).
server.prependListener('request', (req) => {
  if (/^[a-z]+:\/\//i.test(req.url)) { const u = new URL(req.url); req.url = u.pathname + u.search; }
});

server.on('request', (req, res) => {
  const pathname = new URL(req.url, 'http://x').pathname;
  if (pathname.startsWith('/socket.io/')) return; // socket.io answers these
  if (req.method === 'POST' && pathname === '/stand-in/offline') {
    const q = new URL(req.url, 'http://x').searchParams;
    offline = q.get('on') === '1';
    offlineDelay = offline ? Number(q.get('delay')) || 0 : 0;
    res.writeHead(200, { 'Content-Type': 'text/plain' }); res.end(String(offline)); return;
  }
  if (req.method === 'POST' && pathname === '/stand-in/block') {
    const q = new URL(req.url, 'http://x').searchParams, u = users.find((x) => x.userid === q.get('userid'));
    if (u) u.is_blocked = q.get('on') === '1' ? '1' : '0';
    res.writeHead(200, { 'Content-Type': 'text/plain' }); res.end(String(!!u)); return;
  }
  const m = /^\/Api\/WebServiceModule\/([A-Za-z]+)\/?$/.exec(pathname) || /^\/stand-in\/(set)$/.exec(pathname);
  if (req.method !== 'POST' || !m) {
    if (req.method === 'GET') { setTimeout(() => { res.writeHead(offline ? 503 : 200, { 'Content-Type': 'text/html' }); res.end('<html><body>ok</body></html>'); }, offlineDelay); return; }
    res.writeHead(404, { 'Content-Type': 'text/plain' }); res.end('not found'); return;
  }
  const endpoint = m[1];
  let body = '';
  req.on('data', (c) => { body += c; });
  req.on('end', () => {
    const handler = pathname.startsWith('/stand-in/') ? standInSet : api[endpoint];
    if (!handler) { console.log(`${endpoint} -> 404`); res.writeHead(404, { 'Content-Type': 'text/plain' }); res.end('not found'); return; }
    advance();
    const form = Object.fromEntries(new URLSearchParams(body)); // a repeated key keeps its last value
    Promise.resolve(handler(form)).then((out) => {
      const text = typeof out === 'string' ? out : JSON.stringify(out);
      res.writeHead(200, { 'Content-Type': typeof out === 'string' ? 'text/plain; charset=utf-8' : 'application/json' });
      res.end(text);
      const code = Array.isArray(out) ? `[${out.length}]` : typeof out === 'string' ? 'text' : out.code || out.userid || out.slote_id || out.draw_time || 'ok';
      console.log(`${endpoint} -> ${code}`);
    });
  });
});

function roomOf(d) {
  if (typeof d === 'string') { try { d = JSON.parse(d); } catch (e) { return d; } }
  return d && d.roomId ? String(d.roomId) : '';
}

io.on('connection', (socket) => {
  socket.on('joinRoom', (d) => {
    const room = roomOf(d);
    if (room) socket.join(room);
    socket.emit('joinRoom', { roomId: room, message: 'joined' });
  });
  socket.on('leaveRoom', (d) => { const room = roomOf(d); if (room) socket.leave(room); });
});

setInterval(tick, 100);
server.listen(PORT, () => console.log(`game server stand-in on port ${PORT}, draws of ${DRAW_SECONDS} s`));
