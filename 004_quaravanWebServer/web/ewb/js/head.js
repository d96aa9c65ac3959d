/* Script of the EWB panel pages (every page loads /ewb/js/head.js after the core script): the onload hooks the
   pages call (the head's reload and back buttons); a page's own script (select.js, ...) replaces its hook. */
function onloadHead() {
  var r = document.getElementById('btn_reload'), b = document.getElementById('btn_back');
  if (r) r.onclick = function () { location.reload(true); };
  if (b) b.onclick = function () { ewbGo('select&back=true'); };
}
function onloadMessage() { }
function onloadSelect() { }
function onloadPrintSelect() { }
function onloadProjectSelect() { }
function onloadCardAssign() { }
function onloadCardAssignAfterLogin() { }
function onloadKeyboard() { }
