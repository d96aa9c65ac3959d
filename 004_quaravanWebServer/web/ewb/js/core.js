/* Core script of the EWB panel pages (loaded first, as core.js, core_3.js or core_ewb2.js by device kind): posts
   to /ewb/ajax and opens the next page. */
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
function ewbUser() { var u = document.getElementById('div_bson_id_user'); return u ? u.textContent : ''; }
