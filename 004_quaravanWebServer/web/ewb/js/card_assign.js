/* Script of the EWB card assign page (card_assign.js, card_assign_3.js): the unknown card's user signs in by
   name and password or by PIN; OK posts them (EwbAssignCard: p1 name, p2 password, p3 PIN, each through the
   page's toHex) and shows the answer. */
function onloadCardAssign() {
  function el(id) { return document.getElementById(id); }
  function pinMode(on) {
    el('tbl_card_assign').style.display = on ? 'none' : '';
    el('btn_card_assign_pin').style.display = on ? 'none' : '';
    el('tbl_card_assign_pin').style.display = on ? '' : 'none';
    el('btn_card_assign_username_password').style.display = on ? '' : 'none';
    if (el('div_card_assign_pin_help')) el('div_card_assign_pin_help').style.display = on ? '' : 'none';
  }
  el('btn_card_assign_pin').onclick = function () { pinMode(true); };
  el('btn_card_assign_username_password').onclick = function () { pinMode(false); };
  el('btn_card_assign_ok').onclick = function () {
    var params = el('tbl_card_assign_pin').style.display == 'none'
      ? { p1: toHex(el('input_username').value), p2: toHex(el('input_password').value) }
      : { p3: toHex(el('input_pin').value) };
    ewbAjax('EwbAssignCard', params, function (j) { el('div_line').innerHTML = j.error || j.message || '&nbsp;'; });
  };
}
