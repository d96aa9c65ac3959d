/* Script of the EWB select page (select.js, select_3.js): print opens the job list, print all releases every
   job, the check boxes store the user's choices, the manual project box posts the typed project (EwbProjectManual), search opens
   the project page, none clears it. */
function onloadSelect() {
  function on(id, f) { var e = document.getElementById(id); if (e) e.onclick = f; }
  function reload() { ewbGo('select&back=true'); }
  on('btn_print', function () { ewbGo('print_select'); });
  on('btn_print_all', function () { ewbAjax('EwbPrintAllJobs', { userBsonId: ewbUser() }, reload); });
  var manual = document.getElementById('div_project_manual');
  if (manual) manual.style.display = 'none';
  on('btn_project_manual', function () { manual.style.display = 'block'; });
  on('btn_project_manual_cancel', function () { manual.style.display = 'none'; });
  on('btn_project_manual_ok', function () {
    var sub = document.getElementById('input_subproject_manual');
    ewbAjax('EwbProjectManual', { userBsonId: ewbUser(), project: document.getElementById('input_project_manual').value,
      subproject: sub ? sub.value : '' }, reload);
  });
  on('btn_project_search', function () { ewbGo('project_select'); });
  on('btn_project_none', function () { ewbAjax('EwbProjectNone', { userBsonId: ewbUser() }, reload); });
  on('chk_no_select', function () { ewbAjax('EwbNoSelect', { userBsonId: ewbUser(), noSelect: this.checked }); });
  on('chk_quick_print', function () { ewbAjax('EwbQuickPrint', { userBsonId: ewbUser(), quickPrint: this.checked }); });
}
