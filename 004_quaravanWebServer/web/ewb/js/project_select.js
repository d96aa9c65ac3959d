/* Script of the EWB project page (project_select.js, project_select_3.js): fills the project (or subproject)
   buttons a page at a time (EwbGetProjectButtons, filtered by the keyboard's search text); a button opens the
   page again with its object id, which stores the choice or lists the project's subprojects. */
var prPage = 0, prIds = [];
function prText(id) { var e = document.getElementById(id); return e ? e.textContent : ''; }
function prLoad(page) {
  var search = prText('div_project_search_string');
  ewbAjax('EwbGetProjectButtons', { userBsonId: ewbUser(), searchMode: prText('div_searchmode'), search: search, page: page,
    projectCountTotal: prText('div_project_count_total'), projectObjectId: prText('div_project_object_id') }, function (j) {
    if (j.page === undefined) return;
    prPage = j.page;
    for (var i = 0; document.getElementById('btn_project' + i); i++) {
      prIds[i] = j['objectId' + i] || '';
      document.getElementById('div_project' + i).innerHTML = j['label' + i] || '';
      document.getElementById('btn_project' + i).style.visibility = prIds[i] ? 'visible' : 'hidden';
    }
    var up = document.getElementById('btn_scroll_up'), down = document.getElementById('btn_scroll_down');
    if (up) up.disabled = !j.scroll_up;
    if (down) down.disabled = !j.scroll_down;
  });
}
function onloadProjectSelect() {
  for (var i = 0; document.getElementById('btn_project' + i); i++) {
    document.getElementById('btn_project' + i).onclick = (function (n) {
      return function () {
        if (prIds[n]) ewbGo('project_select&searchMode=' + encodeURIComponent(prText('div_searchmode')) + '&objectId=' +
          encodeURIComponent(prIds[n]) + '&projectObjectId=' + encodeURIComponent(prText('div_project_object_id')));
      };
    })(i);
  }
  var up = document.getElementById('btn_scroll_up'), down = document.getElementById('btn_scroll_down');
  if (up) up.onclick = function () { prLoad(prPage - 1); };
  if (down) down.onclick = function () { prLoad(prPage + 1); };
  var back = document.getElementById('btn_back');
  if (back) back.onclick = function () { ewbGo('select&back=true'); };
  window.onKeyboardChange = function () { prLoad(0); };
  prLoad(0);
}
