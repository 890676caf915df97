// Trap Hub's additions to the game's HUD: a trap button in the tool column that opens the window,
// and in the Home Traps list each trap's status, a Check traps button with a Re-bait box, and on
// hover the hint of what the next check does. Words come from window.__sltraphubWords, data from
// __sltraphubCatalog and __sltraphubHud; the controls send chat lines through gameChat(line).
(function () {
  'use strict';
  if (window.__sltraphubHud) return;
  var S = { cat: null, hud: null, need: 0 };

  function w(key) { var words = window.__sltraphubWords || {}; return words[key] != null ? words[key] : key; }
  function f(key) { var args = arguments; return w(key).replace(/\{(\d)\}/g, function (m, i) { return args[+i + 1]; }); }
  function send(command) {
    var line = 'slmod|traphub|' + command;
    if (typeof window.gameChat === 'function') window.gameChat(line); else console.log(line);
  }
  function el(tag, cls, text) { var node = document.createElement(tag); if (cls) node.className = cls; if (text != null) node.textContent = text; return node; }
  function find(list, id) { for (var i = 0; list && i < list.length; i++) if (list[i].id === id) return list[i]; return null; }
  function itemName(id) { var item = S.cat && (find(S.cat.baits, id) || find(S.cat.prey, id)); return item ? item.name : '#' + id; }
  function typeName(id) { var type = S.cat && find(S.cat.types, id); return type ? type.name : '#' + id; }

  var style = el('style', null, '#sltraphub-button{position:relative}#sltraphub-button .n{position:absolute;top:-4px;right:-4px;background:#c8862e;' +
    'border-radius:8px;padding:0 4px;font-size:11px}.sltraphub-bar{margin-top:6px;position:relative}.sltraphub-bar button{padding:3px 8px}' +
    '.sltraphub-hint{display:none;position:absolute;right:100%;top:0;width:300px;margin-right:8px;padding:8px;background:#1a1b17;' +
    'border:1px solid #5a5d52;border-radius:6px;font-size:12px}.sltraphub-hint b{display:block;margin-top:4px}.sltraphub-status{color:#c9b77a;margin-left:6px}');
  document.head.appendChild(style);

  var button = el('button');
  button.id = 'sltraphub-button';
  button.onclick = function () { send('toggle'); };
  document.getElementById('tool-column').appendChild(button);

  var check = el('button'), box = el('input'), label = el('span'), hint = el('div', 'sltraphub-hint'), bar = el('div', 'sltraphub-bar');
  box.type = 'checkbox';
  check.onclick = function () { send('checkall'); };
  box.onchange = function () { send('checkrebait|' + (box.checked ? 1 : 0)); };
  check.onmouseenter = function () { hint.style.display = 'block'; };
  check.onmouseleave = function () { hint.style.display = 'none'; };
  var boxLabel = el('label');
  boxLabel.appendChild(box);
  boxLabel.appendChild(label);
  bar.appendChild(check);
  bar.appendChild(boxLabel);
  bar.appendChild(hint);
  var homeTraps = document.getElementById('home-traps');
  homeTraps.appendChild(bar);

  function status(trap) {
    if (trap.catches === 0) return w('hWornOut');
    if (trap.halted) return w('hFull');
    if (trap.store) return w('hStored') + ': ' + trap.store;
    if (!trap.bait && !trap.prey && 'next' in trap) return trap.next ? w('hEmpty') + ' ' + itemName(trap.next) : w('hNoBait');
    return [trap.prey ? itemName(trap.prey) : '', trap.catches != null ? f('hLeft', trap.catches) : ''].filter(Boolean).join(' · ');
  }

  function lines(hud) {
    var out = [['b', w('hNextCheck')]];
    var add = function (text) { out.push(['div', text]); };
    if (hud.touched) add([hud.preyCount ? f('hPrey', hud.preyCount) : '', hud.baitCount ? f('hToBait', hud.baitCount) : '',
      hud.worn ? f('hWorn', hud.worn) : ''].filter(Boolean).join(' · '));
    hud.take.forEach(function (g) { add(f('hCollect', g.prey ? itemName(g.prey) : w('hStored')) + ' ×' + g.n + ' · ' + g.room); });
    hud.bait.forEach(function (g) { add(f('hBaitWith', itemName(g.bait)) + ' ×' + g.n + ' · ' + g.room); });
    if (hud.rebait) {
      out.push(['b', w('hRebaitOn')]);
      add(w('hRefill'));
      hud.refill.forEach(function (g) { add(w('hRefillWith') + ' ' + itemName(g.bait) + ' ×' + g.n); });
    }
    hud.skips.forEach(function (s) { add(f(s.why === 'breaks' ? 'hSkipBreaks' : 'hSkipNoBait', typeName(s.type), s.room)); });
    if (hud.skipMore) add(f('hSkipMore', hud.skipMore));
    add(!hud.touched ? w('hIdle') : hud.touched === 1 ? w('hFootOne') : hud.floors === 1 ? f('hFootOneFloor', hud.touched) : f('hFoot', hud.touched, hud.floors));
    out.push(['b', w('hRebaitAll')]);
    hud.fill.forEach(function (g) { add(itemName(g.bait) + ' ×' + g.n + ' · ' + g.room); });
    add(hud.fillCount ? f('hFillFoot', hud.fillCount) : w('hFillIdle'));
    if (hud.fillNone) add(f('hFillNone', hud.fillNone));
    return out;
  }

  function render() {
    var hud = S.hud || { ready: false };
    button.textContent = w('tabTraps');
    button.title = w('tip');
    if (S.need) button.appendChild(el('span', 'n', String(S.need)));
    check.textContent = w('keyCheck') + (hud.key ? ' [' + hud.key + ']' : '');
    label.textContent = ' ' + w('rebait');
    box.checked = !!hud.rebait;
    check.disabled = box.disabled = !hud.ready;
    hint.textContent = '';
    if (hud.ready) lines(hud).forEach(function (line) { hint.appendChild(el(line[0], null, line[1])); });
    var rows = homeTraps.querySelectorAll('[data-trap-id]');
    for (var i = 0; i < rows.length; i++) {
      var trap = hud.ready && find(hud.traps, rows[i].getAttribute('data-trap-id'));
      var mark = rows[i].querySelector('.sltraphub-status') || rows[i].appendChild(el('span', 'sltraphub-status'));
      mark.textContent = trap ? status(trap) : '';
    }
  }

  window.__sltraphubCatalog = function (catalog) { S.cat = catalog; render(); };
  window.__sltraphubHud = function (hud, need) { S.hud = hud; S.need = need; render(); };
  render();
})();
