/* Script of the EWB job list page (print_select.js, print_select_3.js): pages through the user's jobs
   (EwbGetJobList), selects rows, and prints (EwbPrintJobs), keeps, deletes (EwbDeleteJobs) or prints all
   (EwbPrintAllJobs) the selected jobs, sent as "[id][id]". */
var psPage = 0, psRows = 0, psSelected = '';
function psCell(row, cls) {
  var tds = row.getElementsByTagName('td');
  for (var i = 0; i < tds.length; i++) if (tds[i].className == cls) return tds[i];
  return null;
}
function psSet(row, cls, text) {
  var c = psCell(row, cls); if (!c) return;
  var d = c.getElementsByTagName('div'); (d.length ? d[0] : c).innerHTML = text;
}
function psStatus(text) { var s = document.getElementById('div_status_bar_text'); if (s) s.innerHTML = text || ''; }
function psLoad(page) {
  ewbAjax('EwbGetJobList', { userBsonId: ewbUser(), page: page, lines: psRows }, function (j) {
    if (j.page === undefined) return;
    psPage = Math.max(0, Math.min(page, j.maxpage - 1));
    for (var i = 0; i < psRows; i++) {
      var row = document.getElementById('tr_job_row' + i), job = j['job' + i];
      var id = job ? job.job_id : '0';
      psCell(row, 'job_id').innerHTML = id;
      var names = ['docname', 'date_time', 'username', 'pages', 'copies', 'calc_pages', 'cost', 'color'];
      for (var n = 0; n < names.length; n++) psSet(row, names[n], job && id != '0' ? job[names[n]] : '&nbsp;');
      row.style.visibility = id == '0' ? 'hidden' : 'visible';
      row.className = (i % 2 == 0 ? 'even' : 'odd') + (psSelected.indexOf('[' + id + ']') >= 0 ? ' selected' : '');
    }
    document.getElementById('txt_page_nr').innerHTML = psPage + 1;
    document.getElementById('txt_max_pages').innerHTML = j.maxpage;
  });
}
function psDone(j) { if (j.error) psStatus(j.error); else { psSelected = ''; psLoad(psPage); } }
function psPrint(keep) {
  if (psSelected) ewbAjax('EwbPrintJobs', { userBsonId: ewbUser(), jobs: psSelected, jobDetails: '{}', printAndKeep: keep }, psDone);
}
function onloadPrintSelect() {
  function on(id, f) { var e = document.getElementById(id); if (e) e.onclick = f; }
  while (document.getElementById('tr_job_row' + psRows)) {
    document.getElementById('tr_job_row' + psRows).onclick = function () {
      var id = '[' + psCell(this, 'job_id').innerHTML + ']';
      psSelected = psSelected.indexOf(id) >= 0 ? psSelected.replace(id, '') : psSelected + id;
      this.className = this.className.replace(' selected', '') + (psSelected.indexOf(id) >= 0 ? ' selected' : '');
    };
    psRows++;
  }
  on('btn_print', function () { psPrint(false); });
  on('btn_print_and_keep', function () { psPrint(true); });
  on('btn_print_all', function () { ewbAjax('EwbPrintAllJobs', { userBsonId: ewbUser(), keep: false, jobDetails: '{}' }, psDone); });
  on('btn_delete', function () { if (psSelected) ewbAjax('EwbDeleteJobs', { userBsonId: ewbUser(), jobs: psSelected }, psDone); });
  on('btn_select_all', function () {
    ewbAjax('EwbGetAllJobsForSelect', { userBsonId: ewbUser(), jobDetails: '{}' }, function (j) { psSelected = j.jobs || ''; psLoad(psPage); });
  });
  on('btn_unselect_all', function () { psSelected = ''; psLoad(psPage); });
  on('btn_scroll_up', function () { psLoad(psPage - 1); });
  on('btn_scroll_down', function () { psLoad(psPage + 1); });
  on('btn_back', function () { ewbGo('select&back=true'); });
  psLoad(0);
}
