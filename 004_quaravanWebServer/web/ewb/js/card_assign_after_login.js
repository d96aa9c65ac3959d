/* Script of the EWB page asking the signed-in user to hold the card to the reader (card_assign_after_login.js):
   the server assigns the card read next; back cancels it (EwbAssignCardAfterLoginBack) and opens the select page. */
function onloadCardAssignAfterLogin() {
  var b = document.getElementById('btn_back');
  if (b) b.onclick = function () { ewbAjax('EwbAssignCardAfterLoginBack', { userBsonId: ewbUser() }, function () { ewbGo('select&back=true'); }); };
}
