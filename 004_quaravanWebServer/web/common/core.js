/* Shared script of the management console and the user portal: sign-in, lists and forms wired to /ajax. */
(function () {
  'use strict';
  function ajax(query, params) {
    var body = new URLSearchParams();
    body.append('query', query);
    Object.keys(params || {}).forEach(function (k) { body.append(k, params[k]); });
    return fetch('/ajax', { method: 'POST', credentials: 'same-origin', body: body })
      .then(function (r) { return r.json(); });
  }
  window.ajax = ajax;

  // DoLogin's auth: Base64 of one padding character, Base64("NN" + name + password), one padding character.
  function authOf(name, pass) {
    var len = ('0' + name.length).slice(-2);
    return btoa('x' + btoa(unescape(encodeURIComponent(len + name + pass))) + 'x');
  }

  function firstArray(json) {
    if (Array.isArray(json)) return json;
    for (var k in json) if (Array.isArray(json[k])) return json[k];
    for (var k2 in json) if (json[k2] && typeof json[k2] === 'object') { var a = firstArray(json[k2]); if (a && a.length) return a; }
    return [];
  }

  function show(el, json) {
    var out = el.querySelector('.result') || document.getElementById('result');
    if (out) out.textContent = json.msg_state === 'error' ? json.msg_text : JSON.stringify(json);
    if (out && json.file) out.innerHTML = '<a href="' + encodeURI(json.file) + '">' + String(json.file).replace(/</g, '&lt;') + '</a>';
  }

  function render(list, rows) {
    var cols = [];
    rows.slice(0, 20).forEach(function (r) {
      if (r && typeof r === 'object') Object.keys(r).forEach(function (k) {
        if (cols.indexOf(k) < 0 && (r[k] === null || typeof r[k] !== 'object')) cols.push(k);
      });
    });
    var html = '<table class="list"><thead><tr><th></th>' + cols.map(function (c) { return '<th>' + c + '</th>'; }).join('') + '</tr></thead><tbody>';
    rows.forEach(function (r) {
      var id = r && (r.oid || r.id || r.Oid || r.name) || '';
      html += '<tr><td><input type="checkbox" class="row" value="' + String(id).replace(/"/g, '&quot;') + '"></td>' +
        cols.map(function (c) { var v = r[c]; return '<td>' + (v === null || v === undefined ? '' : String(v).replace(/</g, '&lt;')) + '</td>'; }).join('') + '</tr>';
    });
    list.innerHTML = html + '</tbody></table>' + (rows.length ? '' : '<p class="empty">-</p>');
  }

  function params(el) {
    var p = {};
    (el.getAttribute('data-args') || '').split('&').forEach(function (kv) { if (kv) { var i = kv.indexOf('='); p[kv.slice(0, i)] = kv.slice(i + 1); } });
    return p;
  }

  function loadLists() {
    document.querySelectorAll('[data-list]').forEach(function (list) {
      var p = params(list); if (!('limit' in p)) { p.skip = 0; p.limit = 100; }
      ajax(list.getAttribute('data-list'), p).then(function (json) {
        if (json.siderr) { location.reload(); return; }
        render(list, firstArray(json));
      });
    });
  }
  window.loadLists = loadLists;

  function checked() {
    return Array.prototype.map.call(document.querySelectorAll('input.row:checked'), function (c) { return c.value; }).join(',');
  }

  function submitForm(form) {
    var p = params(form);
    Array.prototype.forEach.call(form.elements, function (e) {
      if (!e.name) return;
      if (e.type === 'checkbox') p[e.name] = e.checked ? 'true' : 'false'; else p[e.name] = e.value;
    });
    (form.getAttribute('data-base64') || '').split(',').forEach(function (k) { if (k && k in p) p[k] = btoa(unescape(encodeURIComponent(p[k]))); });
    if (form.hasAttribute('data-selected')) p[form.getAttribute('data-selected')] = checked();
    if (p.name && form.hasAttribute('data-tab')) p.name = form.getAttribute('data-tab') + '.' + p.name;
    return ajax(form.getAttribute('data-query'), p).then(function (json) { show(form, json); loadLists(); return json; });
  }

  // Every object with an oid in an answer, however deep (ReportGetAll's templates under their categories).
  function withOid(json, out) {
    out = out || [];
    if (json && typeof json === 'object') {
      if (json.oid) out.push(json);
      Object.keys(json).forEach(function (k) { withOid(json[k], out); });
    }
    return out;
  }

  // A value of an answer by its dotted path; a list gives its items' value (or name) joined by commas.
  function pick(json, path) {
    var v = path.split('.').reduce(function (o, k) { return o && o[k]; }, json);
    if (Array.isArray(v)) return v.map(function (i) { return i && typeof i === 'object' ? (i.value || i.name) : i; }).join(',');
    return v === undefined || v === null ? '' : v;
  }

  // A form with data-fill: its fields with data-from take the chosen oid's answer (e.g. a report template's selection).
  function fill(form) {
    ajax(form.getAttribute('data-fill'), { oid: form.elements.oid.value }).then(function (json) {
      form.querySelectorAll('[data-from]').forEach(function (e) { e.value = pick(json, e.getAttribute('data-from')); });
    });
  }

  function settings(box) {
    var tab = box.getAttribute('data-settings');
    ajax('SettingGetAll', { oid: tab }).then(function (json) {
      var html = '<table class="list">';
      (function walk(obj, prefix) {
        Object.keys(obj).forEach(function (k) {
          var v = obj[k];
          if (v !== null && typeof v === 'object') { if (!Array.isArray(v)) walk(v, prefix + k + '.'); return; }
          html += '<tr><td>' + prefix + k + '</td><td><input data-setting="' + tab + '.' + prefix + k + '" value="' + String(v === null ? '' : v).replace(/"/g, '&quot;') + '"></td></tr>';
        });
      })(json, '');
      box.innerHTML = html + '</table>';
      box.querySelectorAll('input[data-setting]').forEach(function (input) {
        input.addEventListener('change', function () {
          ajax('SettingDoChange', { name: input.getAttribute('data-setting'), value: input.value }).then(function (j) { show(document, j); });
        });
      });
    });
  }

  document.addEventListener('DOMContentLoaded', function () {
    var login = document.getElementById('login');
    if (login) login.addEventListener('submit', function (ev) {
      ev.preventDefault();
      ajax('DoLogin', { auth: authOf(login.user.value, login.pass.value) }).then(function (json) {
        if (json.sid) location.reload(); else show(login, json);
      });
    });
    var logout = document.getElementById('logout');
    if (logout) logout.addEventListener('click', function (ev) { ev.preventDefault(); ajax('DoLogout').then(function () { location.href = '/'; }); });
    document.querySelectorAll('form[data-query]').forEach(function (form) {
      form.addEventListener('submit', function (ev) { ev.preventDefault(); submitForm(form); });
    });
    document.querySelectorAll('form[data-fill]').forEach(function (form) {
      form.elements.oid.addEventListener('change', function () { fill(form); });
    });
    document.querySelectorAll('select[data-options]').forEach(function (select) {
      ajax(select.getAttribute('data-options')).then(function (json) {
        select.innerHTML = withOid(json).map(function (o) { return '<option value="' + o.oid + '">' + String(o.name).replace(/</g, '&lt;') + '</option>'; }).join('');
        if (select.form && select.form.hasAttribute('data-fill')) fill(select.form);
      });
    });
    document.querySelectorAll('[data-settings]').forEach(settings);
    loadLists();
  });
})();
