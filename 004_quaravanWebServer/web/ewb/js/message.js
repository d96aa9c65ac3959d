/* Script of the EWB message page (message.js): the OK button opens the page the message names (div_next_op);
   a message with no OK button (the paused jobs being deleted) opens it after a few seconds. */
function onloadMessage() {
  var b = document.getElementById('btn_message_ok') || document.getElementById('btn_message_ok_300');
  if (b) b.onclick = function () { ewbGo(ewbNextOp()); };
  else window.setTimeout(function () { ewbGo(ewbNextOp()); }, 3000);
}
