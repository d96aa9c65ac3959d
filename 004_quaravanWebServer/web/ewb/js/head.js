/* Script of the EWB panel pages (every page loads /ewb/js/head.js): the onload hooks the pages call, and the
   buttons that post to /ewb/ajax or open the next page. */
function ewbAjax(query, params, done) {
  var body = 'query=' + encodeURIComponent(query);
  for (var k in (params || {})) body += '&' + encodeURIComponent(k) + '=' + encodeURIComponent(params[k]);
  var x = new XMLHttpRequest();
  x.open('POST', '/ewb/ajax', true);
  x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
  x.onload = function () { if (done) { var j = {}; try { j = JSON.parse(x.responseText); } catch (e) { } done(j); } };
  x.send(body);
}
function ewbGo(op) { location.href = '/ewb?op=' + op; }
function ewbNextOp() { var n = document.getElementById('div_next_op'); return n ? n.textContent : 'select'; }
function onloadHead() { }
function onloadMessage() {
  var b = document.getElementById('btn_message_ok') || document.getElementById('btn_message_ok_300');
  if (b) b.onclick = function () { ewbGo(ewbNextOp()); };
}
function onloadSelect() { }
function onloadPrintSelect() { }
function onloadProjectSelect() { }
function onloadCardAssign() { }
function onloadCardAssignAfterLogin() { }
function onloadKeyboard() { }
