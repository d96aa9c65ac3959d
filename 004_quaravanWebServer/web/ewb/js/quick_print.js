/* Script loaded on the EWB2 select and job list pages when quick print is on (quick_print.js): the server
   prints the user's jobs at sign-in; the page shows how many are still printing (EwbRefreshEwbSinglePrintStatus). */
function quickPrintStatus() {
  ewbAjax('EwbRefreshEwbSinglePrintStatus', { userBsonId: ewbUser() }, function (j) {
    var s = document.getElementById('div_ewb_single_print_status') || document.getElementById('div_status_bar_text');
    if (s && j.status) s.innerHTML = j.status;
  });
}
window.setInterval(quickPrintStatus, 5000);
